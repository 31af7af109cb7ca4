/*
 * Drives the home tab of the main screen. It binds its UI components by name on Awake, fills a
 * fixed number of chest slots from player data, picks a quest to feature beside the play button,
 * and starts matchmaking when play is pressed. Awake must run first, because Init, Tick and every
 * show or hide method read the fields and container positions it records. Init rebuilds the tab
 * each time it is entered and may queue a popup about surplus chests, and Tick advances every
 * chest slot and the quest panel each frame. Chest and help containers slide between a recorded
 * showing position and a hidden position past the screen edge, and the hidden position is
 * recalculated on every resize.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Reachable through the static instance field. Each Awake overwrites that field, so the most
	/// recently awakened home screen is the one other code sees.
	/// </summary>
	public class InnerScreenHome : UIInnerScreen
	{
		/// <summary>
		/// Kinds of chest action stored in curChestServerAction. This class itself only ever writes
		/// None, resetting the value when ChestActionFailed or ChestActionComplete runs.
		/// </summary>
		public enum eChestServerAction
		{
			/// <summary>
			/// Resting value, meaning no chest action is recorded.
			/// </summary>
			None,
			Unlock,
			Abandon,
			Rush,
			Open
		}
		
		public static InnerScreenHome instance = null;

		/// <summary>
		/// One slot view per chest slot index. UpdateChests grows it lazily up to
		/// PlayerManager.MAX_CHEST_SLOTS and nothing here removes entries, so Tick and
		/// RefreshChests always walk every slot that has been spawned.
		/// </summary>
		public List<CmpChestSlot> chestSlots = new List<CmpChestSlot>();
		/// <summary>
		/// Static, so the value is shared by every instance and survives this screen being
		/// re-entered.
		/// </summary>
		public static eChestServerAction curChestServerAction = eChestServerAction.None;

		/// <summary>
		/// Local Y of the play container while no quest panel is shown. When a quest is shown, Tick
		/// moves the container to PLAY_BUTTON_QUEST_SHOWING_Y_POS (0) instead, 220 units lower.
		/// </summary>
		const float PLAY_BUTTON_NO_QUEST_SHOWING_Y_POS = 220f;
		const float PLAY_BUTTON_QUEST_SHOWING_Y_POS = 0f;

		Vector2 localPosForChests;

		/// <summary>
		/// Set while the too-many-chests popup is queued, so repeated Init calls do not queue it
		/// again. Both popup callbacks clear it.
		/// </summary>
		bool _showingExtraChests = false;

		/// <summary>
		/// Handles to the running slide coroutines. ShowChestSlots uses them to stop a slide still
		/// in progress before it starts the opposite one, so two moves never drive the same
		/// transform at once.
		/// </summary>
		Coroutine _chestSlotsCR = null;
		Coroutine _helpSlotsCR = null;

		/// <summary>
		/// Extra distance past the screen edge for the hidden positions: the chest container goes
		/// 200 right of the local mid-right point, and the help container goes 280 left of the
		/// local mid-left point.
		/// </summary>
		const float CHEST_CONTAINER_HIDDEN_X_OFFSET = 200f;
		const float HELP_CONTAINER_HIDDEN_X_OFFSET = 280f;
		/// <summary>
		/// Showing positions are captured once in Awake from the layout as authored. Hidden
		/// positions are rebuilt in OnScreenResize, because the screen edges move when the
		/// resolution changes.
		/// </summary>
		Vector3 _chestShowingPosition;
		Vector3 _chestHiddenPosition;
		Vector3 _helpShowingPosition;
		Vector3 _helpHiddenPosition;

		/// <summary>
		/// Static, so the full-chest-slots warning is offered at most once while the static field
		/// lives, even if several home screens are created.
		/// </summary>
		static bool _shownFullChestWarning = false;

		/// <summary>
		/// Quest panel spawned in Awake. Tick, ShowLogoAndPlayButton and PossiblyHideQuestComponent
		/// check it for null before use.
		/// </summary>
		CmpQuest _questComponent;

		#region Components
		/// <summary>
		/// Every field in this region is filled at runtime by Awake through a name lookup.
		/// NonSerialized keeps Unity from serializing them, so anything set in the inspector is not
		/// kept.
		/// </summary>
		[System.NonSerialized] public BoxCollider2D PlayButton_BoxCollider2D;
		[System.NonSerialized] public BoxCollider2D DiscordButton_BoxCollider2D;
		[System.NonSerialized] public BoxCollider2D RedditButton_BoxCollider2D;
		[System.NonSerialized] public BoxCollider2D MailButton_BoxCollider2D;
		[System.NonSerialized] public BoxCollider2D NotifButton_BoxCollider2D;
		[System.NonSerialized] public InnerScreenHome Home_InnerScreenHome;
		[System.NonSerialized] public TinyButton PlayButton_TinyButton;
		[System.NonSerialized] public TinyButton DiscordButton_TinyButton;
		[System.NonSerialized] public TinyButton RedditButton_TinyButton;
		[System.NonSerialized] public TinyButton MailButton_TinyButton;
		[System.NonSerialized] public TinyButton NotifButton_TinyButton;
		[System.NonSerialized] public TinyLabel PlayButtonLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel MessageLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel DiscordButtonLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel RedditButtonLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel MailButtonLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel TitleLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel HelpLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel NotifTimeLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel NotifButtonLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel NotifTitleLabel_TinyLabel;
		[System.NonSerialized] public Transform Home_Transform;
		[System.NonSerialized] public Transform MainTabPage_Transform;
		[System.NonSerialized] public Transform PrincessLogo_Transform;
		[System.NonSerialized] public Transform PlayContainer_Transform;
		[System.NonSerialized] public Transform PlayButton_Transform;
		[System.NonSerialized] public Transform PlayButtonLabel_Transform;
		[System.NonSerialized] public Transform Colour_Transform;
		[System.NonSerialized] public Transform ColourTwo_Transform;
		[System.NonSerialized] public Transform BlackCorner_Transform;
		[System.NonSerialized] public Transform BlackCorner2_Transform;
		[System.NonSerialized] public Transform BlueCorner_Transform;
		[System.NonSerialized] public Transform BlueCorner2_Transform;
		[System.NonSerialized] public Transform BlackCorner3_Transform;
		[System.NonSerialized] public Transform BlackCorner4_Transform;
		[System.NonSerialized] public Transform BlackCorner5_Transform;
		[System.NonSerialized] public Transform MessageLabel_Transform;
		[System.NonSerialized] public Transform ChestContainer_Transform;
		[System.NonSerialized] public Transform HelpContainer_Transform;
		[System.NonSerialized] public Transform HelpBacking_Transform;
		[System.NonSerialized] public Transform DiscordButtonContainer_Transform;
		[System.NonSerialized] public Transform DiscordButtonLabel_Transform;
		[System.NonSerialized] public Transform DiscordIcon_Transform;
		[System.NonSerialized] public Transform DiscordButton_Transform;
		[System.NonSerialized] public Transform DiscordButtonOn_Transform;
		[System.NonSerialized] public Transform DiscordButtonOnInner_Transform;
		[System.NonSerialized] public Transform RedditButtonContainer_Transform;
		[System.NonSerialized] public Transform RedditButtonLabel_Transform;
		[System.NonSerialized] public Transform RedditIcon_Transform;
		[System.NonSerialized] public Transform RedditButton_Transform;
		[System.NonSerialized] public Transform RedditButtonOn_Transform;
		[System.NonSerialized] public Transform RedditButtonOnInner_Transform;
		[System.NonSerialized] public Transform MailButtonContainer_Transform;
		[System.NonSerialized] public Transform MailButtonSizeContainer_Transform;
		[System.NonSerialized] public Transform MailIcon_Transform;
		[System.NonSerialized] public Transform MailButtonLabel_Transform;
		[System.NonSerialized] public Transform MailButtonOn_Transform;
		[System.NonSerialized] public Transform MailButtonOnInner_Transform;
		[System.NonSerialized] public Transform MailButton_Transform;
		[System.NonSerialized] public Transform TitleLabel_Transform;
		[System.NonSerialized] public Transform HelpLabel_Transform;
		[System.NonSerialized] public Transform HelpBacking1_Transform;
		[System.NonSerialized] public Transform NotifContainer_Transform;
		[System.NonSerialized] public Transform NotifPages_Transform;
		[System.NonSerialized] public Transform PageGrid_Transform;
		[System.NonSerialized] public Transform CmpPageDot_Transform;
		[System.NonSerialized] public Transform CmpPageDot1_Transform;
		[System.NonSerialized] public Transform CmpPageDot2_Transform;
		[System.NonSerialized] public Transform NotifBacking_Transform;
		[System.NonSerialized] public Transform NotifImage_Transform;
		[System.NonSerialized] public Transform NotifTimeLabel_Transform;
		[System.NonSerialized] public Transform NotifInfoButton_Transform;
		[System.NonSerialized] public Transform NotifButton_Transform;
		[System.NonSerialized] public Transform NotifButtonOn_Transform;
		[System.NonSerialized] public Transform NotifButtonOnInner_Transform;
		[System.NonSerialized] public Transform NotifButtonLabel_Transform;
		[System.NonSerialized] public Transform NotifTitleBacking_Transform;
		[System.NonSerialized] public Transform NotifTitleBackingLower_Transform;
		[System.NonSerialized] public Transform NotifTitleLabel_Transform;
		[System.NonSerialized] public Transform QuestContainer_Transform;
		[System.NonSerialized] public UIGrid ChestContainer_UIGrid;
		[System.NonSerialized] public UIGrid PageGrid_UIGrid;
		[System.NonSerialized] public UILabel PlayButtonLabel_UILabel;
		[System.NonSerialized] public UILabel MessageLabel_UILabel;
		[System.NonSerialized] public UILabel DiscordButtonLabel_UILabel;
		[System.NonSerialized] public UILabel RedditButtonLabel_UILabel;
		[System.NonSerialized] public UILabel MailButtonLabel_UILabel;
		[System.NonSerialized] public UILabel TitleLabel_UILabel;
		[System.NonSerialized] public UILabel HelpLabel_UILabel;
		[System.NonSerialized] public UILabel NotifTimeLabel_UILabel;
		[System.NonSerialized] public UILabel NotifButtonLabel_UILabel;
		[System.NonSerialized] public UILabel NotifTitleLabel_UILabel;
		[System.NonSerialized] public UILiveEffect PlayButton_UILiveEffect;
		[System.NonSerialized] public UIPanel Home_UIPanel;
		[System.NonSerialized] public UISprite PrincessLogo_UISprite;
		[System.NonSerialized] public UISprite PlayButton_UISprite;
		[System.NonSerialized] public UISprite Colour_UISprite;
		[System.NonSerialized] public UISprite ColourTwo_UISprite;
		[System.NonSerialized] public UISprite BlackCorner_UISprite;
		[System.NonSerialized] public UISprite BlackCorner2_UISprite;
		[System.NonSerialized] public UISprite BlueCorner_UISprite;
		[System.NonSerialized] public UISprite BlueCorner2_UISprite;
		[System.NonSerialized] public UISprite BlackCorner3_UISprite;
		[System.NonSerialized] public UISprite BlackCorner4_UISprite;
		[System.NonSerialized] public UISprite BlackCorner5_UISprite;
		[System.NonSerialized] public UISprite HelpBacking_UISprite;
		[System.NonSerialized] public UISprite DiscordIcon_UISprite;
		[System.NonSerialized] public UISprite DiscordButton_UISprite;
		[System.NonSerialized] public UISprite DiscordButtonOn_UISprite;
		[System.NonSerialized] public UISprite DiscordButtonOnInner_UISprite;
		[System.NonSerialized] public UISprite RedditIcon_UISprite;
		[System.NonSerialized] public UISprite RedditButton_UISprite;
		[System.NonSerialized] public UISprite RedditButtonOn_UISprite;
		[System.NonSerialized] public UISprite RedditButtonOnInner_UISprite;
		[System.NonSerialized] public UISprite MailButtonContainer_UISprite;
		[System.NonSerialized] public UISprite MailIcon_UISprite;
		[System.NonSerialized] public UISprite MailButtonOn_UISprite;
		[System.NonSerialized] public UISprite MailButtonOnInner_UISprite;
		[System.NonSerialized] public UISprite MailButton_UISprite;
		[System.NonSerialized] public UISprite HelpBacking1_UISprite;
		[System.NonSerialized] public UISprite CmpPageDot_UISprite;
		[System.NonSerialized] public UISprite CmpPageDot1_UISprite;
		[System.NonSerialized] public UISprite CmpPageDot2_UISprite;
		[System.NonSerialized] public UISprite NotifBacking_UISprite;
		[System.NonSerialized] public UISprite NotifImage_UISprite;
		[System.NonSerialized] public UISprite NotifButton_UISprite;
		[System.NonSerialized] public UISprite NotifButtonOn_UISprite;
		[System.NonSerialized] public UISprite NotifButtonOnInner_UISprite;
		[System.NonSerialized] public UISprite NotifTitleBacking_UISprite;
		[System.NonSerialized] public UISprite NotifTitleBackingLower_UISprite;
		[System.NonSerialized] public UIWidget ChestContainer_UIWidget;

		void Awake()
		{
			// Maps each key of the form object name, underscore, component type to a component
			// found under this game object.
			Dictionary<string, Component> TinyUIObjects;
			InstaFinderUtils.Dic(gameObject,out TinyUIObjects);
			// Each Set call copies one entry into the matching field. The string key must match
			// the hierarchy exactly, so renaming an object in the prefab means changing its key
			// here too.
			InstaFinderUtils.Set(ref PlayButton_BoxCollider2D, "PlayButton_BoxCollider2D",TinyUIObjects);
			InstaFinderUtils.Set(ref DiscordButton_BoxCollider2D, "DiscordButton_BoxCollider2D",TinyUIObjects);
			InstaFinderUtils.Set(ref RedditButton_BoxCollider2D, "RedditButton_BoxCollider2D",TinyUIObjects);
			InstaFinderUtils.Set(ref MailButton_BoxCollider2D, "MailButton_BoxCollider2D",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifButton_BoxCollider2D, "NotifButton_BoxCollider2D",TinyUIObjects);
			InstaFinderUtils.Set(ref Home_InnerScreenHome, "Home_InnerScreenHome",TinyUIObjects);
			InstaFinderUtils.Set(ref PlayButton_TinyButton, "PlayButton_TinyButton",TinyUIObjects);
			InstaFinderUtils.Set(ref DiscordButton_TinyButton, "DiscordButton_TinyButton",TinyUIObjects);
			InstaFinderUtils.Set(ref RedditButton_TinyButton, "RedditButton_TinyButton",TinyUIObjects);
			InstaFinderUtils.Set(ref MailButton_TinyButton, "MailButton_TinyButton",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifButton_TinyButton, "NotifButton_TinyButton",TinyUIObjects);
			InstaFinderUtils.Set(ref PlayButtonLabel_TinyLabel, "PlayButtonLabel_TinyLabel",TinyUIObjects);
			InstaFinderUtils.Set(ref MessageLabel_TinyLabel, "MessageLabel_TinyLabel",TinyUIObjects);
			InstaFinderUtils.Set(ref DiscordButtonLabel_TinyLabel, "DiscordButtonLabel_TinyLabel",TinyUIObjects);
			InstaFinderUtils.Set(ref RedditButtonLabel_TinyLabel, "RedditButtonLabel_TinyLabel",TinyUIObjects);
			InstaFinderUtils.Set(ref MailButtonLabel_TinyLabel, "MailButtonLabel_TinyLabel",TinyUIObjects);
			InstaFinderUtils.Set(ref TitleLabel_TinyLabel, "TitleLabel_TinyLabel",TinyUIObjects);
			InstaFinderUtils.Set(ref HelpLabel_TinyLabel, "HelpLabel_TinyLabel",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifTimeLabel_TinyLabel, "NotifTimeLabel_TinyLabel",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifButtonLabel_TinyLabel, "NotifButtonLabel_TinyLabel",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifTitleLabel_TinyLabel, "NotifTitleLabel_TinyLabel",TinyUIObjects);
			InstaFinderUtils.Set(ref Home_Transform, "Home_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref MainTabPage_Transform, "MainTabPage_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref PrincessLogo_Transform, "PrincessLogo_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref PlayContainer_Transform, "PlayContainer_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref PlayButton_Transform, "PlayButton_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref PlayButtonLabel_Transform, "PlayButtonLabel_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref Colour_Transform, "Colour_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref ColourTwo_Transform, "ColourTwo_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref BlackCorner_Transform, "BlackCorner_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref BlackCorner2_Transform, "BlackCorner2_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref BlueCorner_Transform, "BlueCorner_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref BlueCorner2_Transform, "BlueCorner2_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref BlackCorner3_Transform, "BlackCorner3_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref BlackCorner4_Transform, "BlackCorner4_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref BlackCorner5_Transform, "BlackCorner5_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref MessageLabel_Transform, "MessageLabel_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref ChestContainer_Transform, "ChestContainer_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref HelpContainer_Transform, "HelpContainer_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref HelpBacking_Transform, "HelpBacking_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref DiscordButtonContainer_Transform, "DiscordButtonContainer_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref DiscordButtonLabel_Transform, "DiscordButtonLabel_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref DiscordIcon_Transform, "DiscordIcon_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref DiscordButton_Transform, "DiscordButton_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref DiscordButtonOn_Transform, "DiscordButtonOn_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref DiscordButtonOnInner_Transform, "DiscordButtonOnInner_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref RedditButtonContainer_Transform, "RedditButtonContainer_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref RedditButtonLabel_Transform, "RedditButtonLabel_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref RedditIcon_Transform, "RedditIcon_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref RedditButton_Transform, "RedditButton_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref RedditButtonOn_Transform, "RedditButtonOn_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref RedditButtonOnInner_Transform, "RedditButtonOnInner_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref MailButtonContainer_Transform, "MailButtonContainer_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref MailButtonSizeContainer_Transform, "MailButtonSizeContainer_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref MailIcon_Transform, "MailIcon_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref MailButtonLabel_Transform, "MailButtonLabel_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref MailButtonOn_Transform, "MailButtonOn_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref MailButtonOnInner_Transform, "MailButtonOnInner_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref MailButton_Transform, "MailButton_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref TitleLabel_Transform, "TitleLabel_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref HelpLabel_Transform, "HelpLabel_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref HelpBacking1_Transform, "HelpBacking1_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifContainer_Transform, "NotifContainer_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifPages_Transform, "NotifPages_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref PageGrid_Transform, "PageGrid_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref CmpPageDot_Transform, "CmpPageDot_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref CmpPageDot1_Transform, "CmpPageDot1_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref CmpPageDot2_Transform, "CmpPageDot2_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifBacking_Transform, "NotifBacking_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifImage_Transform, "NotifImage_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifTimeLabel_Transform, "NotifTimeLabel_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifInfoButton_Transform, "NotifInfoButton_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifButton_Transform, "NotifButton_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifButtonOn_Transform, "NotifButtonOn_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifButtonOnInner_Transform, "NotifButtonOnInner_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifButtonLabel_Transform, "NotifButtonLabel_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifTitleBacking_Transform, "NotifTitleBacking_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifTitleBackingLower_Transform, "NotifTitleBackingLower_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifTitleLabel_Transform, "NotifTitleLabel_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref QuestContainer_Transform, "QuestContainer_Transform",TinyUIObjects);
			InstaFinderUtils.Set(ref ChestContainer_UIGrid, "ChestContainer_UIGrid",TinyUIObjects);
			InstaFinderUtils.Set(ref PageGrid_UIGrid, "PageGrid_UIGrid",TinyUIObjects);
			InstaFinderUtils.Set(ref PlayButtonLabel_UILabel, "PlayButtonLabel_UILabel",TinyUIObjects);
			InstaFinderUtils.Set(ref MessageLabel_UILabel, "MessageLabel_UILabel",TinyUIObjects);
			InstaFinderUtils.Set(ref DiscordButtonLabel_UILabel, "DiscordButtonLabel_UILabel",TinyUIObjects);
			InstaFinderUtils.Set(ref RedditButtonLabel_UILabel, "RedditButtonLabel_UILabel",TinyUIObjects);
			InstaFinderUtils.Set(ref MailButtonLabel_UILabel, "MailButtonLabel_UILabel",TinyUIObjects);
			InstaFinderUtils.Set(ref TitleLabel_UILabel, "TitleLabel_UILabel",TinyUIObjects);
			InstaFinderUtils.Set(ref HelpLabel_UILabel, "HelpLabel_UILabel",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifTimeLabel_UILabel, "NotifTimeLabel_UILabel",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifButtonLabel_UILabel, "NotifButtonLabel_UILabel",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifTitleLabel_UILabel, "NotifTitleLabel_UILabel",TinyUIObjects);
			InstaFinderUtils.Set(ref PlayButton_UILiveEffect, "PlayButton_UILiveEffect",TinyUIObjects);
			InstaFinderUtils.Set(ref Home_UIPanel, "Home_UIPanel",TinyUIObjects);
			InstaFinderUtils.Set(ref PrincessLogo_UISprite, "PrincessLogo_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref PlayButton_UISprite, "PlayButton_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref Colour_UISprite, "Colour_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref ColourTwo_UISprite, "ColourTwo_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref BlackCorner_UISprite, "BlackCorner_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref BlackCorner2_UISprite, "BlackCorner2_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref BlueCorner_UISprite, "BlueCorner_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref BlueCorner2_UISprite, "BlueCorner2_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref BlackCorner3_UISprite, "BlackCorner3_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref BlackCorner4_UISprite, "BlackCorner4_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref BlackCorner5_UISprite, "BlackCorner5_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref HelpBacking_UISprite, "HelpBacking_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref DiscordIcon_UISprite, "DiscordIcon_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref DiscordButton_UISprite, "DiscordButton_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref DiscordButtonOn_UISprite, "DiscordButtonOn_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref DiscordButtonOnInner_UISprite, "DiscordButtonOnInner_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref RedditIcon_UISprite, "RedditIcon_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref RedditButton_UISprite, "RedditButton_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref RedditButtonOn_UISprite, "RedditButtonOn_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref RedditButtonOnInner_UISprite, "RedditButtonOnInner_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref MailButtonContainer_UISprite, "MailButtonContainer_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref MailIcon_UISprite, "MailIcon_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref MailButtonOn_UISprite, "MailButtonOn_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref MailButtonOnInner_UISprite, "MailButtonOnInner_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref MailButton_UISprite, "MailButton_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref HelpBacking1_UISprite, "HelpBacking1_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref CmpPageDot_UISprite, "CmpPageDot_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref CmpPageDot1_UISprite, "CmpPageDot1_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref CmpPageDot2_UISprite, "CmpPageDot2_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifBacking_UISprite, "NotifBacking_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifImage_UISprite, "NotifImage_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifButton_UISprite, "NotifButton_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifButtonOn_UISprite, "NotifButtonOn_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifButtonOnInner_UISprite, "NotifButtonOnInner_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifTitleBacking_UISprite, "NotifTitleBacking_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref NotifTitleBackingLower_UISprite, "NotifTitleBackingLower_UISprite",TinyUIObjects);
			InstaFinderUtils.Set(ref ChestContainer_UIWidget, "ChestContainer_UIWidget",TinyUIObjects);



			// Captured before anything moves the containers. These become the fixed shown endpoint
			// for every slide and for the snap-back in OnScreenResize.
			_chestShowingPosition = ChestContainer_Transform.localPosition;
			_helpShowingPosition = HelpContainer_Transform.localPosition;

			// Spawned under QuestContainer_Transform. Its first content is chosen later, by Tick.
			_questComponent = CmpQuest.Spawn(QuestContainer_Transform);

			// Set before OnScreenResize and HookupPlayButton run, so anything they reach through
			// the static instance already sees this screen.
			InnerScreenHome.instance = this;
			this.localPosForChests = ChestContainer_Transform.localPosition;
			// Keeps the hidden positions in step with the screen size for the lifetime of this
			// object.
			TinyUI.OnScreenResize += OnScreenResize;
			HookupPlayButton();
			// Called once now so the hidden positions exist before any slide. Until then they hold
			// zero vectors, and a hide would move the containers toward their parent's origin.
			OnScreenResize();
		}		
		#endregion

		void OnScreenResize()
		{
			// The chest container is snapped back only while the app is on the main screen.
			// Elsewhere it may be slid out of view, and moving it would make it visible again.
			if (ArenaStars.State == ApplicationState.MainScreen)
			{
				ChestContainer_Transform.localPosition = _chestShowingPosition;
			}
			
			// For example, if the mid-right point is at x 540 and the showing y is -300, the
			// hidden position comes out at (740, -300). The help container mirrors this from the
			// left edge with a -280 offset.
			_chestHiddenPosition = TinyUI.LocalMidRight().SetY(_chestShowingPosition.y).AddX(CHEST_CONTAINER_HIDDEN_X_OFFSET);
			_helpHiddenPosition = TinyUI.LocalMidLeft().SetY(_helpShowingPosition.y).AddX(-HELP_CONTAINER_HIDDEN_X_OFFSET);
		}

		/// <summary>
		/// Runs on each entry to the tab. It restores the HUD, logo and play button, rebinds the
		/// play click, refreshes every chest slot, and only then checks for surplus chests, so the
		/// slots are current while the popup is up.
		/// </summary>
		public override void Init()
		{
			base.Init();
			ScreenMain.ShowMainHudElements();

			ShowLogoAndPlayButton(true);
			HookupPlayButton();
			UpdateChests();

         ChestInst chestForExtra = null;
			// The popup is queued only when PlayerManager reports too many chests and none is
			// already pending. chestForExtra is captured by the yes callback below.
			if (PlayerManager.TooManyChests(out chestForExtra) && !_showingExtraChests)
			{
				_showingExtraChests = true;

				// Shows only the currency part of the overlay while the choice is made, presumably
				// so the gem balance is visible.
				GAME.ShowOverlayBits(OverlayElementType.currencies);
				ArenaStars.QueuePopupConfirm(new YesNoContent()
				{
					title = TinyLoc.GetText("ui_too_many_chests_title"),
					message = TinyLoc.GetText("ui_too_many_chests_message"),
					yes = TinyLoc.GetText("ui_too_many_chests_yes"),
					no = TinyLoc.GetText("ui_too_many_chests_no"),
					noCallback = () =>
					{
						// The pending flag is cleared first, so the next Init can ask again if
						// surplus chests are still there.
						_showingExtraChests = false;
                  // Choosing no abandons the surplus chests through PlayerDataMediator, then
                  // restores the main HUD that the currency overlay replaced.
                  PlayerDataMediator.AbandonExtraChests();
						ScreenMain.ShowMainHudElements();
					},
					

					yesCallback = () =>
					{
						// Cleared first for the same reason as in the no branch.
						_showingExtraChests = false;
                  // The chest's immediate-open gem cost goes to the spend check. The chest is
                  // opened only from inside the callback, so it stays unopened if the spend does
                  // not go through.
                  ArenaStars.HardCurrencySpendInterrupt(chestForExtra.OpenImmediatelyGemCost, () =>
                  {
                     PlayerDataMediator.OpenChest(chestForExtra);
                  });
						// The HUD is restored right away and does not wait for the spend or the
						// open to finish.
						ScreenMain.ShowMainHudElements();
					}
				});
			}

			// These support links are bound on every Init. Assigning replaces the previous
			// callback, so binding them again never stacks handlers.
			MailButton_TinyButton.clickCallback = PopupHelp.SupportEmail;
			RedditButton_TinyButton.clickCallback = PopupHelp.ClickedReddit;
			DiscordButton_TinyButton.clickCallback = PopupHelp.ClickedDiscord;

			// Marks the screen as set up for the base class and any code that checks it.
			initialized = true;
		}

		/// <summary>
		/// Play button handler. The first time the chest slots are full, it asks the player to
		/// confirm before searching. On every later press, or when slots are free, it searches
		/// straight away.
		/// </summary>
		void OnPlayButtonClicked()
		{
			if (PlayerManager.AreChestSlotsFull() && !_shownFullChestWarning)
			{
				// The flag is set before the popup is queued, so a second press while the popup is
				// open takes the else branch and searches at once.
				_shownFullChestWarning = true;
				ArenaStars.QueuePopupConfirm(new YesNoContent()
				{
					title = TinyLoc.GetText("ui_popup_chest_slots_full_title"),
					message = TinyLoc.GetText("ui_popup_chest_slots_full_message"),
					yes = TinyLoc.GetText("generic_yes"),

					yesCallback = () =>
					{
						// Hides the overlay and brings it back 0.5 s later through a delayed call,
						// while StartSearching runs straight away and sets the overlay mask.
						TinyTransformExtensions.SetActive(ScreenOverlay.instance.transform, false);
						MonoBehaviorUtility.DelayedFunction(()=>
						{
							TinyTransformExtensions.SetActive(ScreenOverlay.instance.transform, true);
						}, 0.5f);
						// Only the yes choice starts a search. No callback is set for no, so
						// declining just closes the popup, and because the warning flag is already
						// set, the next press searches without asking.
						StartSearching();
					},

					no = TinyLoc.GetText("generic_no"),
					showExitButton = false,
					tapDimToClose = false
				});
			}
			else
			{
				StartSearching();
			}
		}

		void StartSearching()
		{
			// With no matchmaking servers known, the tab stays as it is and only a dialogue is
			// shown.
			if (ArenaStars.instance.matchMakingServers.IsNullOrEmpty())
			{
				// The current overlay mask is saved before clearing it, so the OK button can
				// restore exactly what was shown before.
				var prevMask = ScreenOverlay.currentMask;
				GAME.ShowOverlayBits(OverlayElementType.None);

				ArenaStars.QueuePopupDialogue(new PopupDialogueContent()
				{
					title = TinyLoc.GetText("ui_no_match_making_servers_title"),
					message = TinyLoc.GetText("ui_no_match_making_servers_body"),
					buttonText = TinyLoc.GetText("ui_common_ok"),
					buttonCallback = () => 
					{
						GAME.ShowOverlayBits(prevMask);
					}
				});
			}
			else
			{
				// Clears the overlay, navigation and scrolling so nothing competes with the versus
				// popup queued at the end.
				GAME.ShowOverlayBits(OverlayElementType.None);
				ScreenMain.ShowNavButtons(false);
				ScreenMain.instance.EnableScrolling(false);
				// Slides the chest and help containers out. They come back only when
				// ShowChestSlots(true) is called.
				ShowChestSlots(false);
				ShowLogoAndPlayButton(false);
				TinyUI.Queue<PopupVersus>();
			}
		}

		/// <summary>
		/// Toggles the logo, the play container and, if it has been spawned, the quest panel's
		/// transform together. The quest container itself is toggled separately by Tick and
		/// HideQuestContainer.
		/// </summary>
		public void ShowLogoAndPlayButton(bool show)
		{
			PrincessLogo_Transform.SetActive(show);
			PlayContainer_Transform.SetActive(show);

			if (_questComponent != null)
				_questComponent.CmpQuest_Transform.SetActive(show);
		}

		/// <summary>
		/// Called from both Awake and Init, so the label and click handler are restored whenever
		/// the tab is shown. Reassigning clickCallback replaces the handler and never adds a second
		/// one.
		/// </summary>
		void HookupPlayButton()
		{
			SetButtonLabel(TinyLoc.GetText("ui_common_play"));
			// Clears the message label, so no status text is left over from an earlier visit.
			SetConnectionStatusLabel(string.Empty);
            PlayButton_TinyButton.clickCallback = OnPlayButtonClicked;
		}

		/// <summary>
		/// The play label is set from code, so OnLanguageChanged has to set it again when the
		/// language changes.
		/// </summary>
		void SetButtonLabel(string text)
		{
			PlayButtonLabel_UILabel.text = text;
		}

		void SetConnectionStatusLabel(string text)
		{
			MessageLabel_UILabel.text = text;
		}


		/// <summary>
		/// Each frame, every spawned chest slot is advanced first. Then, while the quest panel has
		/// no quest, one is chosen if the player has any, and otherwise the panel is hidden.
		/// </summary>
		public override void Tick(float dt)
		{
			for (int ii = 0; ii < chestSlots.Count; ++ii)
			{
				chestSlots[ii].Tick(dt);
			}


			if (_questComponent != null)
			{
				// Decide if we should show anything
				if (_questComponent.questInst == null)
				{
					// This check runs every frame while questInst is null. When the player has no
					// quests, HideQuestContainer is repeated each frame, which keeps the play
					// container at the no-quest height.
					if (PlayerManager.GetNumQuests() > 0)
					{
						var questForContainer = GetQuestToShow();
						_questComponent.SetContent(questForContainer);
						QuestContainer_Transform.SetActive(true);
						// Moves the play container down to 0 to make room for the quest panel.
						// HideQuestContainer moves it back to 220.
						PlayContainer_Transform.SetLocalY(PLAY_BUTTON_QUEST_SHOWING_Y_POS);
					}
					else
					{
						HideQuestContainer();
					}
				}

				// The quest panel is ticked even when empty, after any content change this frame.
				_questComponent.Tick(dt);
			}

			base.Tick(dt);
		}

		/// <summary>
		/// Picks the quest to feature. It first returns any quest matching the condition below.
		/// Failing that, it returns the quest with the earliest end time, or null when the filtered
		/// list is empty.
		/// </summary>
		PlayerQuestInst GetQuestToShow()
		{
			var quests = PlayerManager.FilterAndGetQuests();
			// Unix seconds, compared directly with each quest's endTime.
			int now = TinyApiServer.CurrentUnixTime;

			// First just prioritize ones we already started, that isn't collected
			for (int ii = 0 ; ii < quests.Count; ++ii)
			{
				var quest = quests[ii];
				// Matches a quest whose end time has passed, whose level is above zero and which
				// is not collected. For example, endTime 1000 with now 1200, level 2 and not
				// collected is returned at once, and later quests are not checked.
				if (quest.endTime < now && quest.level > 0 && quest.collected == false)
				{
					return quest;
				}
			}

			// Reached only when nothing matched. An empty list returns null here, and Tick then
			// passes that to SetContent.
			if (quests.Count == 0)
				return null;

			// Prioritize quests that are about to expire next
			quests.Sort((a,b) => 
			{
				// The comparator orders by ascending end time. If a ends in 60 s and b in 300 s,
				// it returns -240, so a sorts first. Quests that have already ended give negative
				// values and sort ahead of the rest.
				int aSecondsLeft = a.endTime - now;
				int bSecondsLeft = b.endTime - now;

				return aSecondsLeft - bSecondsLeft;
			});


			// The list is non-empty here because of the Count check above.
			return quests[0];
		}

		/// <summary>
		/// Clears the quest panel when its quest either ended without ever being started (level 0)
		/// or has been collected. Any other state, including an ended but started quest, is kept.
		/// </summary>
		public void PossiblyHideQuestComponent()
		{
			if (_questComponent != null && _questComponent.questInst != null)
			{
				// The time span is negative once the end time has passed, which is what the
				// expired test reads.
				var timeLeft = TinyApiServer.GetTimeSpanUntil(_questComponent.questInst.endTime);
				bool expired = timeLeft.TotalSeconds < 0;
				bool notStarted = _questComponent.questInst.level == 0;
				bool collected = _questComponent.questInst.collected;

				// The condition groups as (expired and not started) or collected, so a collected
				// quest is hidden even before its end time.
				if ((expired && notStarted) || collected)
				{
					HideQuestContainer();
				}
			}
		}


		/// <summary>
		/// Empties the quest panel, hides its container and puts the play container back at the
		/// no-quest height. If questInst then reads null, the next Tick picks a replacement quest.
		/// </summary>
		void HideQuestContainer()
		{
			_questComponent.SetContent(null);
			QuestContainer_Transform.SetActive(false);
			PlayContainer_Transform.SetLocalY(PLAY_BUTTON_NO_QUEST_SHOWING_Y_POS);
		}


		/// <summary>
		/// The base class handles the rest of the screen, and this override only re-applies the
		/// play label that HookupPlayButton set from code.
		/// </summary>
		public override void OnLanguageChanged()
		{
			base.OnLanguageChanged();
			SetButtonLabel(TinyLoc.GetText("ui_common_play"));
		}

		/// <summary>
		/// Walks every slot index from 0 up to MAX_CHEST_SLOTS. It spawns any missing slot view and
		/// hands each one the chest PlayerManager reports for that index. Calling it repeatedly
		/// reuses the existing views.
		/// </summary>
		public void UpdateChests()
		{
			const int maxSlots = PlayerManager.MAX_CHEST_SLOTS;

			for (int ii = 0; ii < maxSlots; ++ii)
			{
				if (ii >= chestSlots.Count)
				{
					// Slots are appended in index order, so chestSlots[ii] always matches slot
					// index ii.
					chestSlots.Add(CmpChestSlot.Spawn(ChestContainer_Transform));
				}

				var chest = PlayerManager.GetChestBySlotIndex(ii);

				chestSlots[ii].SetContent(chest);
			}

			// The grid is repositioned once, after all slots exist, so newly spawned views are
			// laid out.
			ChestContainer_UIGrid.Reposition();
		}

		/// <summary>
		/// Slides the chest and help containers in or out together over 0.2 s. Any running slide is
		/// stopped first, so a quick show then hide cannot leave two moves fighting over the same
		/// transform.
		/// </summary>
		public void ShowChestSlots(bool show)
		{
			if (_chestSlotsCR != null)
			{
				// StopCR is given the field by ref, so the handle can be cleared along with
				// stopping the coroutine.
				MonoBehaviorUtility.StopCR(ref _chestSlotsCR);
			}

			if (_helpSlotsCR != null)
			{
				MonoBehaviorUtility.StopCR(ref _helpSlotsCR);
			}

			// Each slide starts from its fixed endpoint, not from the current position. A slide
			// interrupted halfway therefore jumps to the far end before moving back.
			if (show)
			{
				_chestSlotsCR = MonoBehaviorUtility.StartCR(ShowChestSlotsCR());
				_helpSlotsCR = MonoBehaviorUtility.StartCR(ShowHelpSlotsCR());
			}
			else
			{
				_chestSlotsCR = MonoBehaviorUtility.StartCR(HideChestSlotsCR());
				_helpSlotsCR = MonoBehaviorUtility.StartCR(HideHelpSlotsCR());
			}
		}

		/// <summary>
		/// Moves the chest container from its hidden position to its showing position over 0.2 s,
		/// using the UI settings' ease-in curve.
		/// </summary>
		IEnumerator<object> ShowChestSlotsCR()
		{
			yield return TinyCR.Move(ChestContainer_Transform, _chestHiddenPosition, _chestShowingPosition, 0.2f, animCurve: TinyUI.CurrentSettings.curves.transIn);
		}


		/// <summary>
		/// Mirror of ShowChestSlotsCR, using the ease-out curve.
		/// </summary>
		IEnumerator<object> HideChestSlotsCR()
		{
			yield return TinyCR.Move(ChestContainer_Transform, _chestShowingPosition, _chestHiddenPosition, 0.2f, animCurve: TinyUI.CurrentSettings.curves.transOut);
		}

		/// <summary>
		/// Same 0.2 s slide for the help container, moving in from its hidden position past the
		/// left edge.
		/// </summary>
		IEnumerator<object> ShowHelpSlotsCR()
		{
			yield return TinyCR.Move(HelpContainer_Transform, _helpHiddenPosition, _helpShowingPosition, 0.2f, animCurve: TinyUI.CurrentSettings.curves.transIn);
		}

		/// <summary>
		/// Mirror of ShowHelpSlotsCR, moving out past the left edge.
		/// </summary>
		IEnumerator<object> HideHelpSlotsCR()
		{
			yield return TinyCR.Move(HelpContainer_Transform, _helpShowingPosition, _helpHiddenPosition, 0.2f, animCurve: TinyUI.CurrentSettings.curves.transOut);
		}


		/// <summary>
		/// Only resets the shared action to None. The slots are not refreshed, so they keep
		/// whatever state they last showed.
		/// </summary>
		public void ChestActionFailed()
		{
			curChestServerAction = eChestServerAction.None;
		}

		/// <summary>
		/// Resets the shared action, then asks every slot view to refresh itself. Nothing is
		/// fetched here, and each slot redraws from its own chest.
		/// </summary>
		public void ChestActionComplete()
		{
			curChestServerAction = eChestServerAction.None;
			RefreshChests();
		}

		public void RefreshChests()
		{
			// Touches only slots already spawned. UpdateChests is what assigns chests to slot
			// indices.
			chestSlots.RunFuncOnAll(chest=>chest.Refresh());
		}

		/// <summary>
		/// Linear scan that returns the first slot whose chest id is -1, skipping empty slots, or
		/// null if none matches.
		/// </summary>
		public CmpChestSlot GetFakeTutorialChestSlot()
		{
			for (int ii = 0; ii < chestSlots.Count; ++ii)
			{
                CmpChestSlot chestSlot = chestSlots[ii];
                if( chestSlot.chest != null && chestSlot.chest.id == -1 )
                    return chestSlot;
			}
            return null;
        }

        /// <summary>
        /// Returns the first slot, in index order, holding a chest built from the tutorial chest
        /// definition, or null when no slot holds one.
        /// </summary>
        public CmpChestSlot GetFirstTutorialChestSlot()
        {
            // -- Tutorial Chest
            const int kTutorialChestDefId = ChestDef.ID_TUTORIAL_CHEST;
            for (int ii = 0; ii < chestSlots.Count; ++ii)
            {
                CmpChestSlot chestSlot = chestSlots[ii];
                if ( chestSlot.chest != null && chestSlot.chest.chestDefId == kTutorialChestDefId )
                    return chestSlot;
            }
            return null;
        }
    }
}
