/*
 * A pooled menu component that shows one player quest in one of three panels: in progress with a
 * fill bar, a prize to collect, or no reward. Spawn takes an instance from the prefab pool and, on
 * its first use only, binds the named child components with Instafind and then wires the button
 * and spinner with Initialize. SetContent stores the quest and picks the starting panel. Tick
 * refreshes text and colours, and starts CountUpCR when the quest's progress differs from the
 * progress on screen. CountUpCR animates the bar one level at a time and can switch to the end
 * state. CollectClicked asks the server for the prize and shows what came back. _currentProgress
 * and _currentLevel hold what is on screen, which can lag behind questInst until the animation
 * catches up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Menu Component for taking care of one of the Quest items
	/// </summary>
	public class CmpQuest : TinyCmp
	{
		/// <summary>
		/// Used both as the prefab name for ObjFromPrefab and as the pool key in Destroy.
		/// </summary>
		private const string CMP_NAME = "CmpQuest";
		/// <summary>
		/// Static, so every instance shares one prefab reference. It is passed by ref to
		/// ObjFromPrefab, which can assign it there.
		/// </summary>
		private static GameObject prefab;
		// instafind vars
		[System.NonSerialized]	public bool instafound;

		/// <summary>
		/// These fields are filled by Instafind, which looks each one up by its own name.
		/// NonSerialized keeps Unity from saving them with the object.
		/// </summary>
		[System.NonSerialized]	public BoxCollider2D QuestPrizeBackingDark_BoxCollider2D;
		[System.NonSerialized]	public TinyButton QuestPrizeBackingDark_TinyButton;
		[System.NonSerialized]	public TinyLabel NoRewardLabel_TinyLabel;
		[System.NonSerialized]	public TinyLabel InProgressFillLabel_TinyLabel;
		[System.NonSerialized]	public TinyLabel InProgressInfoLabel_TinyLabel;
		[System.NonSerialized]	public TinyLabel InProgressTimeLabel_TinyLabel;
		[System.NonSerialized]	public TinyLabel InProgressLevelLabel_TinyLabel;
		[System.NonSerialized]	public TinyLabel InProgressLevel_TinyLabel;
		[System.NonSerialized]	public TinyLabel QuestPrizeLabel_TinyLabel;
		[System.NonSerialized]	public TinyLabel PrizeCollectedLabel_TinyLabel;
		[System.NonSerialized]	public TinyLabel QuestTitleLabel_TinyLabel;
		[System.NonSerialized]	public Transform CmpQuest_Transform;
		[System.NonSerialized]	public Transform Backing_Transform;
		[System.NonSerialized]	public Transform NoRewardContainer_Transform;
		[System.NonSerialized]	public Transform NoRewardBackingDark_Transform;
		[System.NonSerialized]	public Transform NoRewardBackingLight_Transform;
		[System.NonSerialized]	public Transform NoRewardLabel_Transform;
		[System.NonSerialized]	public Transform InProgressContainer_Transform;
		[System.NonSerialized]	public Transform InProgressBackingLight_Transform;
		[System.NonSerialized]	public Transform InProgressBackingDark_Transform;
		[System.NonSerialized]	public Transform InProgressFillBacking_Transform;
		[System.NonSerialized]	public Transform InProgressFillBar_Transform;
		[System.NonSerialized]	public Transform InProgressFillLabel_Transform;
		[System.NonSerialized]	public Transform InProgressCrownBlackLine_Transform;
		[System.NonSerialized]	public Transform InProgressCrownHighlight_Transform;
		[System.NonSerialized]	public Transform InProgressCrown_Transform;
		[System.NonSerialized]	public Transform InProgressChestBlackLine_Transform;
		[System.NonSerialized]	public Transform InProgressChestHighlight_Transform;
		[System.NonSerialized]	public Transform InProgressChest_Transform;
		[System.NonSerialized]	public Transform InProgressInfoLabel_Transform;
		[System.NonSerialized]	public Transform InProgressTimeLabel_Transform;
		[System.NonSerialized]	public Transform InProgressLevelBacking_Transform;
		[System.NonSerialized]	public Transform InProgressLevelLabel_Transform;
		[System.NonSerialized]	public Transform InProgressLevel_Transform;
		[System.NonSerialized]	public Transform QuestPrizeContainer_Transform;
		[System.NonSerialized]	public Transform QuestPrizeBackingDark_Transform;
		[System.NonSerialized]	public Transform QuestPrizeBackingLight_Transform;
		[System.NonSerialized]	public Transform QuestPrizeChestBlackLine_Transform;
		[System.NonSerialized]	public Transform QuestPrizeChestHighlight_Transform;
		[System.NonSerialized]	public Transform QuestPrizeChest_Transform;
		[System.NonSerialized]	public Transform QuestPrizeLabel_Transform;
		[System.NonSerialized]	public Transform QuestPrizeCollectSpinnerContainer_Transform;
		[System.NonSerialized]	public Transform PrizeCollectedContainer_Transform;
		[System.NonSerialized]	public Transform PrizeCollectedBackingDark_Transform;
		[System.NonSerialized]	public Transform PrizeCollectedBackingLight_Transform;
		[System.NonSerialized]	public Transform PrizeCollectedLabel_Transform;
		[System.NonSerialized]	public Transform QuestTitleBacking_Transform;
		[System.NonSerialized]	public Transform QuestTitleLabel_Transform;
		[System.NonSerialized]	public UILabel NoRewardLabel_UILabel;
		[System.NonSerialized]	public UILabel InProgressFillLabel_UILabel;
		[System.NonSerialized]	public UILabel InProgressInfoLabel_UILabel;
		[System.NonSerialized]	public UILabel InProgressTimeLabel_UILabel;
		[System.NonSerialized]	public UILabel InProgressLevelLabel_UILabel;
		[System.NonSerialized]	public UILabel InProgressLevel_UILabel;
		[System.NonSerialized]	public UILabel QuestPrizeLabel_UILabel;
		[System.NonSerialized]	public UILabel PrizeCollectedLabel_UILabel;
		[System.NonSerialized]	public UILabel QuestTitleLabel_UILabel;
		[System.NonSerialized]	public UISprite Backing_UISprite;
		[System.NonSerialized]	public UISprite NoRewardBackingDark_UISprite;
		[System.NonSerialized]	public UISprite NoRewardBackingLight_UISprite;
		[System.NonSerialized]	public UISprite InProgressBackingLight_UISprite;
		[System.NonSerialized]	public UISprite InProgressBackingDark_UISprite;
		[System.NonSerialized]	public UISprite InProgressFillBacking_UISprite;
		[System.NonSerialized]	public UISprite InProgressFillBar_UISprite;
		[System.NonSerialized]	public UISprite InProgressCrownBlackLine_UISprite;
		[System.NonSerialized]	public UISprite InProgressCrownHighlight_UISprite;
		[System.NonSerialized]	public UISprite InProgressCrown_UISprite;
		[System.NonSerialized]	public UISprite InProgressChestBlackLine_UISprite;
		[System.NonSerialized]	public UISprite InProgressChestHighlight_UISprite;
		[System.NonSerialized]	public UISprite InProgressChest_UISprite;
		[System.NonSerialized]	public UISprite InProgressLevelBacking_UISprite;
		[System.NonSerialized]	public UISprite QuestPrizeBackingDark_UISprite;
		[System.NonSerialized]	public UISprite QuestPrizeBackingLight_UISprite;
		[System.NonSerialized]	public UISprite QuestPrizeChestBlackLine_UISprite;
		[System.NonSerialized]	public UISprite QuestPrizeChestHighlight_UISprite;
		[System.NonSerialized]	public UISprite QuestPrizeChest_UISprite;
		[System.NonSerialized]	public UISprite PrizeCollectedBackingDark_UISprite;
		[System.NonSerialized]	public UISprite PrizeCollectedBackingLight_UISprite;
		[System.NonSerialized]	public UISprite QuestTitleBacking_UISprite;

		/// <summary>
		/// Null when the slot holds no quest. SetContent and Tick both return early in that case.
		/// </summary>
		public PlayerQuestInst questInst;

		/// <summary>
		/// The progress value shown on the bar. It trails questInst.progress while CountUpCR runs.
		/// After a level completes it is reduced by that level's goal, so any overflow carries into
		/// the next level.
		/// </summary>
		private int _currentProgress;
		/// <summary>
		/// The reward level shown on screen and the index into questInst.rewards. While the end
		/// state is not shown, it stays below rewards.Length.
		/// </summary>
		private int _currentLevel;
		/// <summary>
		/// Non-null while a count-up is running. Tick uses it so that only one count-up runs at a
		/// time, and it delays the end state until the animation finishes.
		/// </summary>
		private Coroutine _countUpCR;
		/// <summary>
		/// Wraps only the in-progress chest sprite, so highlighting it flashes the icon and nothing
		/// else.
		/// </summary>
		private TinySprite _rewardSprite;
		private TinySprite _crownSprite;
		private CmpSpinner _collectSpinner;
		/// <summary>
		/// Once true, Tick stops changing panels or starting animations for this quest. SetContent
		/// resets it for the next quest.
		/// </summary>
		private bool _shownEndState;
		/// <summary>
		/// Blocks repeat collect clicks until the server reply arrives.
		/// </summary>
		private bool _waitingForServerCall;

		/// <summary>
		/// Binds every public component field by looking up its exact name string. Spawn calls it
		/// only once per pooled object, guarded by instafound.
		/// </summary>
		private void Instafind()
		{
			// Gathers the named components under this object into a name-keyed dictionary. Each
			// Set call below reads one entry from it.
			System.Collections.Generic.Dictionary<string, Component> instaTransDict;	InstaFinderUtils.Dic( gameObject, out instaTransDict ); // Collect all named transforms into the dict

			// Set before binding so that later Spawn calls of this pooled object skip both
			// Instafind and Initialize.
			instafound = true;
			InstaFinderUtils.Set<BoxCollider2D>( ref QuestPrizeBackingDark_BoxCollider2D, "QuestPrizeBackingDark_BoxCollider2D", instaTransDict );
			InstaFinderUtils.Set<TinyButton>( ref QuestPrizeBackingDark_TinyButton, "QuestPrizeBackingDark_TinyButton", instaTransDict );
			InstaFinderUtils.Set<TinyLabel>( ref NoRewardLabel_TinyLabel, "NoRewardLabel_TinyLabel", instaTransDict );
			InstaFinderUtils.Set<TinyLabel>( ref InProgressFillLabel_TinyLabel, "InProgressFillLabel_TinyLabel", instaTransDict );
			InstaFinderUtils.Set<TinyLabel>( ref InProgressInfoLabel_TinyLabel, "InProgressInfoLabel_TinyLabel", instaTransDict );
			InstaFinderUtils.Set<TinyLabel>( ref InProgressTimeLabel_TinyLabel, "InProgressTimeLabel_TinyLabel", instaTransDict );
			InstaFinderUtils.Set<TinyLabel>( ref InProgressLevelLabel_TinyLabel, "InProgressLevelLabel_TinyLabel", instaTransDict );
			InstaFinderUtils.Set<TinyLabel>( ref InProgressLevel_TinyLabel, "InProgressLevel_TinyLabel", instaTransDict );
			InstaFinderUtils.Set<TinyLabel>( ref QuestPrizeLabel_TinyLabel, "QuestPrizeLabel_TinyLabel", instaTransDict );
			InstaFinderUtils.Set<TinyLabel>( ref PrizeCollectedLabel_TinyLabel, "PrizeCollectedLabel_TinyLabel", instaTransDict );
			InstaFinderUtils.Set<TinyLabel>( ref QuestTitleLabel_TinyLabel, "QuestTitleLabel_TinyLabel", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref CmpQuest_Transform, "CmpQuest_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref Backing_Transform, "Backing_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref NoRewardContainer_Transform, "NoRewardContainer_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref NoRewardBackingDark_Transform, "NoRewardBackingDark_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref NoRewardBackingLight_Transform, "NoRewardBackingLight_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref NoRewardLabel_Transform, "NoRewardLabel_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressContainer_Transform, "InProgressContainer_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressBackingLight_Transform, "InProgressBackingLight_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressBackingDark_Transform, "InProgressBackingDark_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressFillBacking_Transform, "InProgressFillBacking_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressFillBar_Transform, "InProgressFillBar_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressFillLabel_Transform, "InProgressFillLabel_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressCrownBlackLine_Transform, "InProgressCrownBlackLine_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressCrownHighlight_Transform, "InProgressCrownHighlight_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressCrown_Transform, "InProgressCrown_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressChestBlackLine_Transform, "InProgressChestBlackLine_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressChestHighlight_Transform, "InProgressChestHighlight_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressChest_Transform, "InProgressChest_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressInfoLabel_Transform, "InProgressInfoLabel_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressTimeLabel_Transform, "InProgressTimeLabel_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressLevelBacking_Transform, "InProgressLevelBacking_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressLevelLabel_Transform, "InProgressLevelLabel_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref InProgressLevel_Transform, "InProgressLevel_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref QuestPrizeContainer_Transform, "QuestPrizeContainer_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref QuestPrizeBackingDark_Transform, "QuestPrizeBackingDark_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref QuestPrizeBackingLight_Transform, "QuestPrizeBackingLight_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref QuestPrizeChestBlackLine_Transform, "QuestPrizeChestBlackLine_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref QuestPrizeChestHighlight_Transform, "QuestPrizeChestHighlight_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref QuestPrizeChest_Transform, "QuestPrizeChest_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref QuestPrizeLabel_Transform, "QuestPrizeLabel_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref QuestPrizeCollectSpinnerContainer_Transform, "QuestPrizeCollectSpinnerContainer_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref PrizeCollectedContainer_Transform, "PrizeCollectedContainer_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref PrizeCollectedBackingDark_Transform, "PrizeCollectedBackingDark_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref PrizeCollectedBackingLight_Transform, "PrizeCollectedBackingLight_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref PrizeCollectedLabel_Transform, "PrizeCollectedLabel_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref QuestTitleBacking_Transform, "QuestTitleBacking_Transform", instaTransDict );
			InstaFinderUtils.Set<Transform>( ref QuestTitleLabel_Transform, "QuestTitleLabel_Transform", instaTransDict );
			InstaFinderUtils.Set<UILabel>( ref NoRewardLabel_UILabel, "NoRewardLabel_UILabel", instaTransDict );
			InstaFinderUtils.Set<UILabel>( ref InProgressFillLabel_UILabel, "InProgressFillLabel_UILabel", instaTransDict );
			InstaFinderUtils.Set<UILabel>( ref InProgressInfoLabel_UILabel, "InProgressInfoLabel_UILabel", instaTransDict );
			InstaFinderUtils.Set<UILabel>( ref InProgressTimeLabel_UILabel, "InProgressTimeLabel_UILabel", instaTransDict );
			InstaFinderUtils.Set<UILabel>( ref InProgressLevelLabel_UILabel, "InProgressLevelLabel_UILabel", instaTransDict );
			InstaFinderUtils.Set<UILabel>( ref InProgressLevel_UILabel, "InProgressLevel_UILabel", instaTransDict );
			InstaFinderUtils.Set<UILabel>( ref QuestPrizeLabel_UILabel, "QuestPrizeLabel_UILabel", instaTransDict );
			InstaFinderUtils.Set<UILabel>( ref PrizeCollectedLabel_UILabel, "PrizeCollectedLabel_UILabel", instaTransDict );
			InstaFinderUtils.Set<UILabel>( ref QuestTitleLabel_UILabel, "QuestTitleLabel_UILabel", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref Backing_UISprite, "Backing_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref NoRewardBackingDark_UISprite, "NoRewardBackingDark_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref NoRewardBackingLight_UISprite, "NoRewardBackingLight_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref InProgressBackingLight_UISprite, "InProgressBackingLight_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref InProgressBackingDark_UISprite, "InProgressBackingDark_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref InProgressFillBacking_UISprite, "InProgressFillBacking_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref InProgressFillBar_UISprite, "InProgressFillBar_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref InProgressCrownBlackLine_UISprite, "InProgressCrownBlackLine_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref InProgressCrownHighlight_UISprite, "InProgressCrownHighlight_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref InProgressCrown_UISprite, "InProgressCrown_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref InProgressChestBlackLine_UISprite, "InProgressChestBlackLine_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref InProgressChestHighlight_UISprite, "InProgressChestHighlight_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref InProgressChest_UISprite, "InProgressChest_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref InProgressLevelBacking_UISprite, "InProgressLevelBacking_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref QuestPrizeBackingDark_UISprite, "QuestPrizeBackingDark_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref QuestPrizeBackingLight_UISprite, "QuestPrizeBackingLight_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref QuestPrizeChestBlackLine_UISprite, "QuestPrizeChestBlackLine_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref QuestPrizeChestHighlight_UISprite, "QuestPrizeChestHighlight_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref QuestPrizeChest_UISprite, "QuestPrizeChest_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref PrizeCollectedBackingDark_UISprite, "PrizeCollectedBackingDark_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref PrizeCollectedBackingLight_UISprite, "PrizeCollectedBackingLight_UISprite", instaTransDict );
			InstaFinderUtils.Set<UISprite>( ref QuestTitleBacking_UISprite, "QuestTitleBacking_UISprite", instaTransDict );

			// Records the starting depth of every widget under the root, keyed by widget, in
			// _initialDepths.
			UIWidget[] widgets = CmpQuest_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach( w => {
				_initialDepths.Add( w, w.depth );
			});
		}

		// prefab getter for trivial pooling that dispatches correctly
		public static CmpQuest Spawn( Transform parent ) 
		{
			// Pooled instances keep their bound fields and spinner. Binding and initialisation
			// therefore run only the first time an object is created. Initialize must follow
			// Instafind because it uses the bound fields.
			var cmp = TinyCmp.ObjFromPrefab<CmpQuest>( ref prefab, CMP_NAME, parent );

			if (!cmp.instafound) 
			{
				cmp.Instafind();
				cmp.Initialize();
			}

			return cmp;
		}

		/// <summary>
		/// One-time setup of the highlight wrappers, the collect button callback and the spinner.
		/// Per-quest state is set in SetContent instead, because this does not run again when the
		/// object is reused.
		/// </summary>
		private void Initialize()
		{
			_rewardSprite = new TinySprite();
			_rewardSprite.Init( InProgressChest_UISprite ); // just the sprite, no highlight
			_crownSprite = new TinySprite();
			_crownSprite.Init( InProgressCrown_UISprite );

			QuestPrizeBackingDark_TinyButton.clickCallback = CollectClicked;
			// The spinner is spawned into its own container and hidden with it, until
			// CollectClicked shows it during a server call.
			_collectSpinner = CmpSpinner.Spawn( QuestPrizeCollectSpinnerContainer_Transform );
			QuestPrizeCollectSpinnerContainer_Transform.SetActive( false );
		}

		/// <summary>
		/// Runs the base teardown first, then returns this object to the pool under CMP_NAME so a
		/// later Spawn can reuse it.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn( this, CMP_NAME );
		}

		/// <summary>
		/// Shows a new quest, or nothing if qi is null. Call it before Tick has anything to show.
		/// </summary>
		public void SetContent( PlayerQuestInst qi )
		{
			questInst = qi;
			if (questInst == null)
				return; // null here means there was no more slots to spawn quests into

			// Starting the shown values equal to the quest's values means Tick starts no count-up
			// until the quest's progress changes later.
			_currentProgress = questInst.progress;
			_currentLevel = questInst.level;
			_shownEndState = false;
			
			// For now, hide all the things, then progressively show
			NoRewardContainer_Transform.SetActive( false );
			// Every panel is hidden first, so panels left active from a previously pooled quest do
			// not show through.
			InProgressContainer_Transform.SetActive( false );
			QuestPrizeContainer_Transform.SetActive( false );
			PrizeCollectedContainer_Transform.SetActive( false );
			// The level badge appears only when the quest has more than one reward.
			InProgressLevelBacking_Transform.SetActive( qi.rewards.Length > 1 );

			// These 3 states should be mutually exclusive
			System.TimeSpan remainingTime = TinyApiServer.GetTimeSpanUntil( questInst.endTime );
			// Example with 3 rewards. Level 3 means the end state right away. Level 1 with time
			// left shows the in-progress panel. Level 1 after the end time shows the prize panel.
			// Level 0 after the end time shows nothing here, then Tick(0) below calls
			// ShowEndOfQuestState, which shows the no-reward panel.
			if (qi.level >= qi.rewards.Length) // no more rewards means we made it through the quest (they could be below 0)
				ShowEndOfQuestState();
			else if (remainingTime.TotalSeconds >= 0) // only show quests if they've started
				InProgressContainer_Transform.SetActive( true );
			else if (questInst.level > 0) // show the quest reward box if they could have actually earned it
				QuestPrizeContainer_Transform.SetActive( true );

			// The index is checked against the reward count, so a finished quest skips the bar
			// setup.
			QuestRewardDef currentReward = questInst.level < qi.rewards.Length ? qi.rewards[qi.level] : null;
			if (currentReward != null)
			{
				// Example: progress 30 toward a goal of 120 gives a fill of 0.25 and the label
				// "30/120".
				float fillAmt = (float)qi.progress / (float)currentReward.goal;
				UpdateProgressBar( qi.progress, currentReward.goal, fillAmt );
				UpdateLevelRewardLabel( qi.level );
				string spriteName = GetRewardSpriteName( currentReward.reward );
				InProgressChest_UISprite.spriteName = spriteName;
			}

			// Fills the title, description, colours and time straight away instead of waiting for
			// the next tick. It also moves an ended quest into its end state.
			Tick(0);
		}

		/// <summary>
		/// Can be called with no quest set. It updates the spinner, texts and colours on every
		/// call, then decides whether to animate or end.
		/// </summary>
		public void Tick( float dt )
		{
			if (questInst == null)
				return; // tick can still be called on these components if they are empty

			if (_collectSpinner != null)
				_collectSpinner.Tick( dt );

			QuestTitleLabel_UILabel.text = TinyLoc.GetText( questInst.nameToken );

			InProgressInfoLabel_UILabel.text = TinyLoc.GetText( questInst.descToken );

			// Colours come from the quest's style definition and are applied again on every call.
			QuestColorStyleDef colorDef = TinyDefinition.LookupDefinition<QuestColorStyleDef>( questInst.styleDefId );
			InProgressBackingLight_UISprite.color = colorDef.backingLightColor;
			InProgressBackingDark_UISprite.color = colorDef.backingDarkColor;
			InProgressFillBacking_UISprite.color = colorDef.progressBarBg;
			InProgressFillBar_UISprite.color = colorDef.progressBarFill;

			System.TimeSpan remainingTime = TinyApiServer.GetTimeSpanUntil( questInst.endTime );
			// The countdown text is blank once the end time has passed.
			InProgressTimeLabel_UILabel.text =
				(remainingTime.TotalSeconds >= 0) ?
				TinyLoc.GetText( "quest_ends_in" ).Replace( "{TIMESPAN}", remainingTime.ToHMSTimeLeftString() ) :
				string.Empty;

			// After the end state is shown, the panels and progress stay frozen.
			if (!_shownEndState) // don't change these once we are showing end of quest state
			{
				if (remainingTime.TotalSeconds >= 0f)
				{
					// A count-up starts only when none is already running, the shown progress
					// differs from the quest, and no screen transition or camera centering is
					// under way. While those are busy, a later tick tries again.
					if (_countUpCR == null && _currentProgress != questInst.progress &&
						!ScreenOverlay.instance.inScreenTransition && !ScreenMain.managementCamera.centeringToBounds)
					{
						// If time has run out while a count-up is still running, the end state
						// waits. A later tick, after _countUpCR is cleared, shows it.
						_countUpCR = MonoBehaviorUtility.StartCR( CountUpCR() );
					}
				}
				else if (_countUpCR == null)
					ShowEndOfQuestState();
			}
		}

		/// <summary>
		/// Switches to the prize or no-reward panel. The flag makes repeat calls do nothing.
		/// </summary>
		private void ShowEndOfQuestState()
		{
			if (_shownEndState)
				return;

			_shownEndState = true;
			InProgressContainer_Transform.SetActive( false );

			// The prize belongs to the last level completed, at index level - 1. Example: 3
			// rewards and level 3 gives rewards[2]. Level 0 gives no prize, so the no-reward panel
			// shows.
			QuestRewardDef prize = questInst.level > 0 ? questInst.rewards.ClampedElement( questInst.level - 1 ) : null;
			NoRewardContainer_Transform.SetActive( prize == null );
			QuestPrizeContainer_Transform.SetActive( prize != null );
			if (prize != null)
			{
				RewardInst reward = prize.reward;
				string rewardStr = GetRewardSpriteName( reward );
				QuestPrizeChest_UISprite.spriteName = rewardStr;
			}

			GameDef gd = ArenaStars.GameDefinition;
			// Flashes every widget in the component to mark the change of state.
			var sprites = TinySprite.Init( CmpQuest_Transform.GetComponentsInChildren<UIWidget>() );
			sprites.Foreach( c => c.Highlight( gd.fullFlashHighlight ) );
		}

		/// <summary>
		/// Animates the bar from the shown progress up to the quest's progress, one level at a
		/// time. Each completed level swaps in the next reward and drains the bar. Ends by clearing
		/// _countUpCR.
		/// </summary>
		private IEnumerator CountUpCR()
		{
			GameDef gd = ArenaStars.GameDefinition;

			// _currentLevel is below rewards.Length here, because reaching that count sets the end
			// state, and after that Tick starts no count-up.
			QuestRewardDef currentReward = questInst.rewards[_currentLevel];

			bool shouldAnimate = true;
			while (shouldAnimate)
			{
				int start = _currentProgress;
				// If the quest has moved past the shown level, fill to that level's goal first.
				// Example: shown level 0 at 80 with a goal of 100, quest now at level 1 with 20.
				// The first pass counts 80 to 100. Then level becomes 1 and progress 100-100=0,
				// and the next pass counts 0 to 20.
				int target = _currentLevel != questInst.level ? currentReward.goal : questInst.progress;

				// Steps a value from start to target over 0.5 seconds on a fast-to-slow curve, and
				// calls this callback with each value.
				yield return TinyCR.FloatCounter( ( val ) => {
					// do a satisfying crown bounce on full value changes
					if (_currentProgress != (int)val)
					{
						// The comparison runs before _currentProgress is updated, so the crown
						// pops and flashes each time the whole number changes.
						TinyCR.Pop( InProgressCrown_Transform, 0.1f, 0.25f );
						_crownSprite.Highlight( gd.fullFlashHighlight );
					}

					_currentProgress = Mathf.FloorToInt( val );

					// The fill uses the fractional value, so the bar moves smoothly while the
					// label shows whole numbers.
					float fillAmt = val / currentReward.goal;
					UpdateProgressBar( _currentProgress, currentReward.goal, fillAmt );
				}, start, target, 0.5f, TinyUI.CurrentSettings.curves.fastToSlow );

				// If quest is complete
				if (_currentLevel != questInst.level)
				{
					// punch the highlighted icon and nothing else
					yield return _rewardSprite.Highlight( Color.white, 1f, 0.2f );

					// Moves to the next level and carries any progress above the goal into it.
					_currentLevel++;
					_currentProgress -= currentReward.goal;

					// All rewards are passed, so the end state is shown and the loop stops,
					// whatever the quest's own level says.
					if (_currentLevel >= questInst.rewards.Length)
					{
						ShowEndOfQuestState();
						shouldAnimate = false; // can jump out early, maybe needed cause a state change arrived we didn't see
					}
					else
					{
						// The in-progress chest icon is swapped to the next reward before the
						// explosion effect and pop play on it.
						QuestRewardDef nextReward = questInst.rewards[_currentLevel];
						string rewardStr = GetRewardSpriteName( nextReward.reward );
						InProgressChest_UISprite.spriteName = rewardStr;

						CmpParticleEffect.Spawn( gd.epicChestExplosion, InProgressChest_Transform.position );
						TinyCR.Pop( InProgressChest_Transform, 0.1f, 0.1f );
						TinyCR.Pop( InProgressLevelBacking_Transform, 0.1f, 0.1f );

						// Clears the flash that was applied to the previous reward's icon.
						_rewardSprite.ClearHighlight(); // don't want this chest to stay highlighted now

						UpdateLevelRewardLabel( _currentLevel );

						yield return new WaitForSeconds( 0.5f );

						// Drains the bar from full to empty against the old goal. The label counts
						// down from that goal to 0.
						yield return TinyCR.FloatCounter( ( val ) => {
							int max = currentReward.goal;
							int currentVal = Mathf.FloorToInt( val * max );
							float fillAmt = val;
							UpdateProgressBar( currentVal, max, fillAmt );
						}, 1f, 0f, 0.5f );

						// Resets the bar to zero against the next level's goal before that level's
						// count-up.
						UpdateProgressBar( 0, nextReward.goal, 0f );

						// The loop runs again toward the quest's progress, or toward the next goal
						// if the quest skipped more than one level.
						currentReward = nextReward; // start the count up of the next chest
					}
				}
				else
					shouldAnimate = false; // the main count up is done and no new reward
			}

			// Cleared so Tick can start another count-up, or show the end state that was waiting.
			_countUpCR = null;
		}

		private void UpdateLevelRewardLabel( int level ) 
		{
			// Levels start at zero but are shown starting at one. Level 0 shows "1".
			InProgressLevelLabel_UILabel.text = (level +1).ToString();
		}

		private void UpdateProgressBar( int currentVal, int maxVal, float fillAmount )
		{
			// The label shows whole numbers with separators, such as "1,200/5,000". The fill bar
			// takes a fraction from 0 to 1.
			InProgressFillLabel_UILabel.text = currentVal.ToCommaString() + "/" + maxVal.ToCommaString();
			InProgressFillBar_UISprite.fillAmount = fillAmount;
		}

		/// <summary>
		/// Chest rewards use their chest definition's icon, and currency rewards use fixed icon
		/// names. Any other reward type gives an empty name.
		/// </summary>
		private string GetRewardSpriteName( RewardInst reward )
		{
			switch (reward.rewardType)
			{
				case eRewardType.Chest: {
					ChestDef chestDef = TinyDefinition.LookupDefinition<ChestDef>( reward.defId );
					return chestDef.icon;
				}
				case eRewardType.SoftCurrency: {
					return "Icon_Reward_Coins";
				}
				case eRewardType.HardCurrency: {
					return "Icon_Reward_Gems";
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// The wait flag ignores repeat clicks while a request is pending. The spinner replaces the
		/// collect text until the reply arrives.
		/// </summary>
		private void CollectClicked()
		{
			if (_waitingForServerCall)
				return; 

			_waitingForServerCall = true;
			QuestPrizeCollectSpinnerContainer_Transform.SetActive( true );
			QuestPrizeLabel_Transform.SetActive( false ); // hide the collect text

			// On success, the quest is marked collected and the home screen is told. If the reply
			// holds any chest rewards, only the first one is shown through the overlay. Otherwise
			// the reward data is processed locally and visual rewards spawn with a flash.
			PlayerDataMediator.CollectQuestReward( questInst.id, response => {
				if (response.success)
				{
					_waitingForServerCall = false;
					QuestPrizeCollectSpinnerContainer_Transform.SetActive( false ); // hide the chest spinner container
					QuestPrizeLabel_Transform.SetActive( true ); // restore collect text
					questInst.collected = true; // set to collected so other interactions no-op
					
					// since this only visible when we are at home and unseen, hide the entire component
					InnerScreenHome.instance.PossiblyHideQuestComponent(); 
					
					// chest rewards in the quest should always have a reason and an id, no need to calculate or show a reason
					if (response.rewardData.chestRewards.Length > 0)
					{
						var chestReward = response.rewardData.chestRewards[0];
						ScreenOverlay.instance.ShowRewards( chestReward.rewardData, chestReward.defId, eMainSelectionType.Home, null );
					}
					else
					{
						PlayerManager.ProcessRewardData( new RewardData[]{ response.rewardData } ); // transient processing of what we expect to be there soon
						ArenaStars.SpawnVisualRewards( response.rewardData, transform, -1 );
						ScreenMain.instance.FullFlash( CmpQuest_Transform, ArenaStars.GameDefinition.fullFlashHighlight );
					}
				}
				else
				{
					// On failure, the spinner hides, the collect text returns and the flag clears,
					// so the player can click again.
					_waitingForServerCall = false;
					QuestPrizeCollectSpinnerContainer_Transform.SetActive( false );
					QuestPrizeLabel_Transform.SetActive( true );
				}
			});
		}
	}
}
