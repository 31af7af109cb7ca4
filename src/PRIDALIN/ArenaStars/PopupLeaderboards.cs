/*
 * Shows a leaderboard popup that fetches ranked entries from the server and renders them in a
 * scrolling grid backed by a pool of ten reusable row components. Data is cached in currentData
 * and held until a realtime deadline passes: Init drops stale data, TransInCR fetches when nothing
 * is cached, and Tick shows a countdown and refetches once it reaches zero. SetData configures the
 * grid and pool for the entry count, and LateUpdate then places visible rows and fills each
 * through SetCmpPosAndContent. After each successful load, FlashInCurrentVisibleFromTopToBottomCR
 * reveals the rows in a top-to-bottom cascade. The close button and dim backdrop are wired only
 * after the popup has moved in, and are unwired on the way out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Request sent to the leaderboard endpoint with no fields of its own beyond what the
	/// authenticated base carries.
	/// </summary>
	[Serializable]
	public class GetLBRequest : AuthenticatedServerRequest
	{
	}

	/// <summary>
	/// JSON reply parsed with JsonUtility, which needs the Serializable attribute on this type and
	/// on LBEntry to fill nested fields.
	/// </summary>
	[Serializable]
	public class GetLBRResponse : BaseServerResponse
	{
		/// <summary>
		/// The caller's own row; may be null, in which case the rank label shows "?" and no row is
		/// highlighted.
		/// </summary>
		public LBEntry ourEntry;

		public LBEntry[] lbEntries;
	}

	[Serializable]
	public class LBEntry
	{
		public string name;

		public int rank;

		public int score;

		public int profileId;

		/// <summary>
		/// Row identity used to match ourEntry against the list, so highlighting does not depend on
		/// name, rank or score.
		/// </summary>
		public int rowId;

		public string ProfileIcon
		{
			get
			{
				// Resolves the icon definition by profileId and falls back to an empty sprite name
				// when the lookup yields nothing.
				PlayerProfileIconDef playerProfileIconDef = TinyDefinition.LookupDefinition<PlayerProfileIconDef>(this.profileId);
				return (!(playerProfileIconDef != null)) ? string.Empty : playerProfileIconDef.SpriteName;
			}
		}

		/// <summary>
		/// Parameterless constructor used when entries are built by deserialization rather than by
		/// the field-setting constructor below.
		/// </summary>
		public LBEntry()
		{
		}

		public LBEntry(string name, int rank, int score, int profileId)
		{
			this.name = name;
			this.rank = rank;
			this.score = score;
			this.profileId = profileId;
		}
	}

	public class PopupLeaderboards : UIBase
	{
		/// <summary>
		/// Overlay mask captured in TransInCR before all overlay elements are hidden, and restored
		/// in TransOutCR.
		/// </summary>
		public OverlayElementType prev;

		/// <summary>
		/// Cached server reply; null means no usable data, and SetData also nulls it when the reply
		/// has zero entries.
		/// </summary>
		public GetLBRResponse currentData;

		public TinyCmpStack<CmpLeaderEntry> cmpStack = new TinyCmpStack<CmpLeaderEntry>();

		public Bounds visibleBounds;

		public GameDef gameDef;

		/// <summary>
		/// Seconds between scheduled refreshes after a successful load.
		/// </summary>
		public const float REFETCH_TIME = 180f;

		/// <summary>
		/// Shorter retry delay in seconds, used after a failed request or an empty entry list.
		/// </summary>
		public const float EMPTY_REFETCH_TIME = 10f;

		/// <summary>
		/// Deadline in Time.realtimeSinceStartup seconds; since it starts at 0, the first Init
		/// after start-up finds it passed.
		/// </summary>
		private float _nextFetchTime;

		/// <summary>
		/// Set while a Tick-triggered request is in flight, so the zero countdown does not send a
		/// new request every frame.
		/// </summary>
		private bool _attemptedToRefetch;

		private bool waitingOnRequest;

		/// <summary>
		/// Pool of row components created in Awake and handed to cmpStack in SetData; its size caps
		/// how many rows exist at once.
		/// </summary>
		public List<CmpLeaderEntry> preMade = new List<CmpLeaderEntry>();

		public int scrollToIndex = 0;

		/// <summary>
		/// Each component field below is looked up by name in Awake; NonSerialized keeps Unity from
		/// saving these references.
		/// </summary>
		[NonSerialized]
		public BoxCollider2D Dim_BoxCollider2D;

		[NonSerialized]
		public BoxCollider2D Backing_BoxCollider2D;

		[NonSerialized]
		public BoxCollider2D closeButton_BoxCollider2D;

		[NonSerialized]
		public BoxCollider2D GlobalButtonOuter_BoxCollider2D;

		[NonSerialized]
		public BoxCollider2D LocalButtonOuter_BoxCollider2D;

		[NonSerialized]
		public BoxCollider2D ContentGrid_BoxCollider2D;

		[NonSerialized]
		public PopupLeaderboards PopupLeaderboards_PopupLeaderboards;

		[NonSerialized]
		public TinyButton Dim_TinyButton;

		[NonSerialized]
		public TinyButton closeButton_TinyButton;

		[NonSerialized]
		public TinyButton GlobalButtonOuter_TinyButton;

		[NonSerialized]
		public TinyButton LocalButtonOuter_TinyButton;

		[NonSerialized]
		public TinyCenterOnChild ContentGrid_TinyCenterOnChild;

		[NonSerialized]
		public TinyCmpInfiniteGrid ContentGrid_TinyCmpInfiniteGrid;

		[NonSerialized]
		public TinyLabel TitleLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel UpdatesIn_TinyLabel;

		[NonSerialized]
		public TinyLabel YourRankLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel GlobalLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel LocalLabel_TinyLabel;

		[NonSerialized]
		public Transform PopupLeaderboards_Transform;

		[NonSerialized]
		public Transform Dim_Transform;

		[NonSerialized]
		public Transform LeaderboardContainer_Transform;

		[NonSerialized]
		public Transform Backing_Transform;

		[NonSerialized]
		public Transform RushContainerBackingInnerLight_Transform;

		[NonSerialized]
		public Transform RushContainerBackingInner_Transform;

		[NonSerialized]
		public Transform InfoContainer_Transform;

		[NonSerialized]
		public Transform closeButton_Transform;

		[NonSerialized]
		public Transform closeButtonInner_Transform;

		[NonSerialized]
		public Transform exitIcon_Transform;

		[NonSerialized]
		public Transform TitleContainer_Transform;

		[NonSerialized]
		public Transform TitleBacking_Transform;

		[NonSerialized]
		public Transform TitleLabel_Transform;

		[NonSerialized]
		public Transform UpdatesIn_Transform;

		[NonSerialized]
		public Transform WhiteDetailLeft_Transform;

		[NonSerialized]
		public Transform WhiteDetailRight_Transform;

		[NonSerialized]
		public Transform WhiteDetailSideRight_Transform;

		[NonSerialized]
		public Transform WhiteDetailSideLeft_Transform;

		[NonSerialized]
		public Transform StarLeft_Transform;

		[NonSerialized]
		public Transform StarLeftTop_Transform;

		[NonSerialized]
		public Transform StarRight_Transform;

		[NonSerialized]
		public Transform StarRightTop_Transform;

		[NonSerialized]
		public Transform ButtonBacking_Transform;

		[NonSerialized]
		public Transform YourRankLabel_Transform;

		[NonSerialized]
		public Transform GlobalButton_Transform;

		[NonSerialized]
		public Transform GlobalButtonOuter_Transform;

		[NonSerialized]
		public Transform GlobalButtonInner_Transform;

		[NonSerialized]
		public Transform GlobalLabel_Transform;

		[NonSerialized]
		public Transform LocalButton_Transform;

		[NonSerialized]
		public Transform LocalButtonOuter_Transform;

		[NonSerialized]
		public Transform LocalButtonInner_Transform;

		[NonSerialized]
		public Transform LocalLabel_Transform;

		[NonSerialized]
		public Transform ContentScroll_Transform;

		[NonSerialized]
		public Transform ContentGrid_Transform;

		[NonSerialized]
		public UIDragScrollView ContentGrid_UIDragScrollView;

		[NonSerialized]
		public UILabel TitleLabel_UILabel;

		[NonSerialized]
		public UILabel UpdatesIn_UILabel;

		[NonSerialized]
		public UILabel YourRankLabel_UILabel;

		[NonSerialized]
		public UILabel GlobalLabel_UILabel;

		[NonSerialized]
		public UILabel LocalLabel_UILabel;

		[NonSerialized]
		public UIPanel PopupLeaderboards_UIPanel;

		[NonSerialized]
		public UIPanel ContentScroll_UIPanel;

		[NonSerialized]
		public UIScrollView ContentScroll_UIScrollView;

		[NonSerialized]
		public UISprite Dim_UISprite;

		[NonSerialized]
		public UISprite Backing_UISprite;

		[NonSerialized]
		public UISprite RushContainerBackingInnerLight_UISprite;

		[NonSerialized]
		public UISprite RushContainerBackingInner_UISprite;

		[NonSerialized]
		public UISprite closeButton_UISprite;

		[NonSerialized]
		public UISprite closeButtonInner_UISprite;

		[NonSerialized]
		public UISprite exitIcon_UISprite;

		[NonSerialized]
		public UISprite TitleBacking_UISprite;

		[NonSerialized]
		public UISprite WhiteDetailLeft_UISprite;

		[NonSerialized]
		public UISprite WhiteDetailRight_UISprite;

		[NonSerialized]
		public UISprite WhiteDetailSideRight_UISprite;

		[NonSerialized]
		public UISprite WhiteDetailSideLeft_UISprite;

		[NonSerialized]
		public UISprite StarLeft_UISprite;

		[NonSerialized]
		public UISprite StarLeftTop_UISprite;

		[NonSerialized]
		public UISprite StarRight_UISprite;

		[NonSerialized]
		public UISprite StarRightTop_UISprite;

		[NonSerialized]
		public UISprite ButtonBacking_UISprite;

		[NonSerialized]
		public UISprite GlobalButtonOuter_UISprite;

		[NonSerialized]
		public UISprite GlobalButtonInner_UISprite;

		[NonSerialized]
		public UISprite LocalButtonOuter_UISprite;

		[NonSerialized]
		public UISprite LocalButtonInner_UISprite;

		[NonSerialized]
		public UIWidget LeaderboardContainer_UIWidget;

		[NonSerialized]
		public UIWidget ContentGrid_UIWidget;

		public void Awake()
		{
			Dictionary<string, Component> componentsByName;
			// Builds one name-to-component map for the whole popup, which every Set call below
			// reads from.
			InstaFinderUtils.Dic(base.gameObject, out componentsByName);
			InstaFinderUtils.Set(ref this.Dim_BoxCollider2D, "Dim_BoxCollider2D", componentsByName);
			InstaFinderUtils.Set(ref this.Backing_BoxCollider2D, "Backing_BoxCollider2D", componentsByName);
			InstaFinderUtils.Set(ref this.closeButton_BoxCollider2D, "closeButton_BoxCollider2D", componentsByName);
			InstaFinderUtils.Set(ref this.GlobalButtonOuter_BoxCollider2D, "GlobalButtonOuter_BoxCollider2D", componentsByName);
			InstaFinderUtils.Set(ref this.LocalButtonOuter_BoxCollider2D, "LocalButtonOuter_BoxCollider2D", componentsByName);
			InstaFinderUtils.Set(ref this.ContentGrid_BoxCollider2D, "ContentGrid_BoxCollider2D", componentsByName);
			InstaFinderUtils.Set(ref this.PopupLeaderboards_PopupLeaderboards, "PopupLeaderboards_PopupLeaderboards", componentsByName);
			InstaFinderUtils.Set(ref this.Dim_TinyButton, "Dim_TinyButton", componentsByName);
			InstaFinderUtils.Set(ref this.closeButton_TinyButton, "closeButton_TinyButton", componentsByName);
			InstaFinderUtils.Set(ref this.GlobalButtonOuter_TinyButton, "GlobalButtonOuter_TinyButton", componentsByName);
			InstaFinderUtils.Set(ref this.LocalButtonOuter_TinyButton, "LocalButtonOuter_TinyButton", componentsByName);
			InstaFinderUtils.Set(ref this.ContentGrid_TinyCenterOnChild, "ContentGrid_TinyCenterOnChild", componentsByName);
			InstaFinderUtils.Set(ref this.ContentGrid_TinyCmpInfiniteGrid, "ContentGrid_TinyCmpInfiniteGrid", componentsByName);
			InstaFinderUtils.Set(ref this.TitleLabel_TinyLabel, "TitleLabel_TinyLabel", componentsByName);
			InstaFinderUtils.Set(ref this.UpdatesIn_TinyLabel, "UpdatesIn_TinyLabel", componentsByName);
			InstaFinderUtils.Set(ref this.YourRankLabel_TinyLabel, "YourRankLabel_TinyLabel", componentsByName);
			InstaFinderUtils.Set(ref this.GlobalLabel_TinyLabel, "GlobalLabel_TinyLabel", componentsByName);
			InstaFinderUtils.Set(ref this.LocalLabel_TinyLabel, "LocalLabel_TinyLabel", componentsByName);
			InstaFinderUtils.Set(ref this.PopupLeaderboards_Transform, "PopupLeaderboards_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.Dim_Transform, "Dim_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.LeaderboardContainer_Transform, "LeaderboardContainer_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.Backing_Transform, "Backing_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.RushContainerBackingInnerLight_Transform, "RushContainerBackingInnerLight_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.RushContainerBackingInner_Transform, "RushContainerBackingInner_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.InfoContainer_Transform, "InfoContainer_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.closeButton_Transform, "closeButton_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.closeButtonInner_Transform, "closeButtonInner_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.exitIcon_Transform, "exitIcon_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.TitleContainer_Transform, "TitleContainer_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.TitleBacking_Transform, "TitleBacking_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.TitleLabel_Transform, "TitleLabel_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.UpdatesIn_Transform, "UpdatesIn_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.WhiteDetailLeft_Transform, "WhiteDetailLeft_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.WhiteDetailRight_Transform, "WhiteDetailRight_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.WhiteDetailSideRight_Transform, "WhiteDetailSideRight_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.WhiteDetailSideLeft_Transform, "WhiteDetailSideLeft_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.StarLeft_Transform, "StarLeft_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.StarLeftTop_Transform, "StarLeftTop_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.StarRight_Transform, "StarRight_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.StarRightTop_Transform, "StarRightTop_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.ButtonBacking_Transform, "ButtonBacking_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.YourRankLabel_Transform, "YourRankLabel_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.GlobalButton_Transform, "GlobalButton_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.GlobalButtonOuter_Transform, "GlobalButtonOuter_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.GlobalButtonInner_Transform, "GlobalButtonInner_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.GlobalLabel_Transform, "GlobalLabel_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.LocalButton_Transform, "LocalButton_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.LocalButtonOuter_Transform, "LocalButtonOuter_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.LocalButtonInner_Transform, "LocalButtonInner_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.LocalLabel_Transform, "LocalLabel_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.ContentScroll_Transform, "ContentScroll_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.ContentGrid_Transform, "ContentGrid_Transform", componentsByName);
			InstaFinderUtils.Set(ref this.ContentGrid_UIDragScrollView, "ContentGrid_UIDragScrollView", componentsByName);
			InstaFinderUtils.Set(ref this.TitleLabel_UILabel, "TitleLabel_UILabel", componentsByName);
			InstaFinderUtils.Set(ref this.UpdatesIn_UILabel, "UpdatesIn_UILabel", componentsByName);
			InstaFinderUtils.Set(ref this.YourRankLabel_UILabel, "YourRankLabel_UILabel", componentsByName);
			InstaFinderUtils.Set(ref this.GlobalLabel_UILabel, "GlobalLabel_UILabel", componentsByName);
			InstaFinderUtils.Set(ref this.LocalLabel_UILabel, "LocalLabel_UILabel", componentsByName);
			InstaFinderUtils.Set(ref this.PopupLeaderboards_UIPanel, "PopupLeaderboards_UIPanel", componentsByName);
			InstaFinderUtils.Set(ref this.ContentScroll_UIPanel, "ContentScroll_UIPanel", componentsByName);
			InstaFinderUtils.Set(ref this.ContentScroll_UIScrollView, "ContentScroll_UIScrollView", componentsByName);
			InstaFinderUtils.Set(ref this.Dim_UISprite, "Dim_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.Backing_UISprite, "Backing_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.RushContainerBackingInnerLight_UISprite, "RushContainerBackingInnerLight_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.RushContainerBackingInner_UISprite, "RushContainerBackingInner_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.closeButton_UISprite, "closeButton_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.closeButtonInner_UISprite, "closeButtonInner_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.exitIcon_UISprite, "exitIcon_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.TitleBacking_UISprite, "TitleBacking_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.WhiteDetailLeft_UISprite, "WhiteDetailLeft_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.WhiteDetailRight_UISprite, "WhiteDetailRight_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.WhiteDetailSideRight_UISprite, "WhiteDetailSideRight_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.WhiteDetailSideLeft_UISprite, "WhiteDetailSideLeft_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.StarLeft_UISprite, "StarLeft_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.StarLeftTop_UISprite, "StarLeftTop_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.StarRight_UISprite, "StarRight_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.StarRightTop_UISprite, "StarRightTop_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.ButtonBacking_UISprite, "ButtonBacking_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.GlobalButtonOuter_UISprite, "GlobalButtonOuter_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.GlobalButtonInner_UISprite, "GlobalButtonInner_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.LocalButtonOuter_UISprite, "LocalButtonOuter_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.LocalButtonInner_UISprite, "LocalButtonInner_UISprite", componentsByName);
			InstaFinderUtils.Set(ref this.LeaderboardContainer_UIWidget, "LeaderboardContainer_UIWidget", componentsByName);
			InstaFinderUtils.Set(ref this.ContentGrid_UIWidget, "ContentGrid_UIWidget", componentsByName);
			// The dim backdrop doubles as a close button (see TransInCR) and is told to skip press
			// feedback.
			this.Dim_TinyButton.ignoreOnPressFeedback = true;
			// Spawns ten inactive rows under the grid up front, so later scrolling reuses them
			// instead of creating rows per entry.
			for (int i = 0; i < 10; i++)
			{
				CmpLeaderEntry cmpLeaderEntry = CmpLeaderEntry.Spawn(this.ContentGrid_Transform);
				cmpLeaderEntry.gameObject.SetActive(false);
				this.preMade.Add(cmpLeaderEntry);
			}
		}

		public override void Init()
		{
			base.Init();
			// Cached data is kept only while the deadline lies ahead; once it passes, clearing
			// currentData makes TransInCR fetch afresh, and the deadline moves 180 seconds ahead.
			if (Time.realtimeSinceStartup > this._nextFetchTime)
			{
				this._nextFetchTime = Time.realtimeSinceStartup + REFETCH_TIME;
				this.currentData = null;
			}
			this.scrollToIndex = 0;
			this.gameDef = ArenaStars.GameDefinition;
			// Hides every pooled row so nothing shows before the flash-in cascade runs.
			for (int i = 0; i < this.preMade.Count; i++)
			{
				this.preMade[i].CmpLeaderEntry_UIWidget.alpha = 0f;
			}
			// Cleared here and refilled by SetData once data is applied, so a stale rank is never
			// shown while loading.
			this.YourRankLabel_UILabel.text = string.Empty;
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);
			// Remaining time is clamped at zero so the label never counts negative; with a
			// deadline of 500 and a clock of 380, it shows 120 seconds.
			float secondsUntilRefetch = Mathf.Max(0f, this._nextFetchTime - Time.realtimeSinceStartup);
			TimeSpan timeSpan = TimeSpan.FromSeconds((double)secondsUntilRefetch);
			string text = TinyLoc.GetText("updates_in_time").Replace("{TIME}", timeSpan.ToHMSTimeLeftString());
			this.UpdatesIn_UILabel.text = text;
			// Fires once when the countdown hits zero while the popup ticks; the flag stays set
			// until the reply arrives.
			if (timeSpan.TotalSeconds <= 0.0 && !this._attemptedToRefetch)
			{
				this._attemptedToRefetch = true;
				this.waitingOnRequest = true;
				// The click shield blocks input until the callback removes it, on success or
				// failure alike.
				ScreenOverlay.instance.ShowPurchasingClickShield(true);
				GetLBRequest request = new GetLBRequest();
				TinyApiServer.SendRequest("leaderboard/getLeaderboardData", request, delegate(string jsonData)
				{
					GetLBRResponse getLBRResponse = JsonUtility.FromJson<GetLBRResponse>(jsonData);
					ScreenOverlay.instance.ShowPurchasingClickShield(false);
					this.waitingOnRequest = false;
					this._attemptedToRefetch = false;
					// On success the next refresh is scheduled before SetData; if the reply has no
					// entries, SetData overrides the 180-second delay with the 10-second one.
					if (getLBRResponse.success)
					{
						this._nextFetchTime = Time.realtimeSinceStartup + REFETCH_TIME;
						this.SetData(getLBRResponse);
						// Called directly so rows are positioned before the cascade orders them by
						// height; otherwise the flash would use positions from before the refresh.
						this.LateUpdate();
						base.StartCoroutine(this.FlashInCurrentVisibleFromTopToBottomCR());
					}
					else
					{
						this._nextFetchTime = Time.realtimeSinceStartup + EMPTY_REFETCH_TIME;
					}
				});
			}
		}

		/// <summary>
		/// Runs each frame as a Unity message and is also called directly after data loads; it does
		/// nothing until currentData is set.
		/// </summary>
		private void LateUpdate()
		{
			if (this.currentData != null)
			{
				this.ContentGrid_TinyCmpInfiniteGrid.UpdateDivisions();
				// Passes the grid's current visibility and cell divisions to the stack, which
				// calls SetCmpPosAndContent for the rows it places.
				this.cmpStack.UpdateVisibility(this.ContentGrid_TinyCmpInfiniteGrid.isVisible, this.ContentGrid_TinyCmpInfiniteGrid.finalDivisions, new Action<int, Bounds, CmpLeaderEntry>(this.SetCmpPosAndContent));
			}
		}

		/// <summary>
		/// Row callback from cmpStack.UpdateVisibility: index selects the entry and b is the grid
		/// cell the row should occupy.
		/// </summary>
		public void SetCmpPosAndContent(int index, Bounds b, CmpLeaderEntry cmp)
		{
			// The row is moved and filled only when the lookup returns an entry; otherwise it
			// keeps its last position and content.
			LBEntry entry = this.currentData.lbEntries.GetValueClampedAt(index);
			if (entry != null)
			{
				cmp.transform.position = b.center;
				// A row counts as ours only when ourEntry exists and its rowId equals this
				// entry's.
				bool isOurEntry = this.currentData.ourEntry != null && this.currentData.ourEntry.rowId == entry.rowId;
				cmp.SetContent(entry, isOurEntry);
			}
		}

		public override void Cleanup()
		{
			base.Cleanup();
		}

		public override void SetContent(object content = null)
		{
			base.SetContent(content);
		}

		/// <summary>
		/// Single entry point for applying a reply, used by both the Tick refresh and TransInCR; a
		/// null argument just clears currentData.
		/// </summary>
		public void SetData(GetLBRResponse data)
		{
			this.currentData = data;
			if (this.currentData != null)
			{
				int entryCount = this.currentData.lbEntries.Length;
				// An empty list is treated like a failure: the data is discarded and a retry is
				// scheduled after EMPTY_REFETCH_TIME.
				if (entryCount <= 0)
				{
					this.currentData = null;
					this._nextFetchTime = Time.realtimeSinceStartup + EMPTY_REFETCH_TIME;
				}
				else
				{
					// The grid gets the entry count and the popup's position, and the pool is
					// initialized for the same count, so grid cells and pooled rows agree on size.
					this.ContentGrid_TinyCmpInfiniteGrid.Config(entryCount, base.transform.position);
					this.cmpStack.Init(this.preMade, entryCount);
					// Fills the rank placeholder from ourEntry, or with "?" when the server did
					// not return one.
					this.YourRankLabel_UILabel.text = ((data.ourEntry != null) ? TinyLoc.GetText("ui_your_rank").Replace("{RANK}", data.ourEntry.rank.ToString()) : TinyLoc.GetText("ui_your_rank").Replace("{RANK}", "?"));
					// Scroll is returned to its start and clamped, so a reload does not leave the
					// view past the end of a shorter list.
					this.ContentScroll_UIScrollView.ResetPosition();
					this.ContentScroll_UIScrollView.RestrictWithinBounds(true);
				}
			}
		}

		public override IEnumerator TransInCR()
		{
			// Saved before the overlay is hidden so TransOutCR can restore exactly what was
			// showing.
			this.prev = ScreenOverlay.currentMask;
			GAME.ShowOverlayBits(OverlayElementType.None);
			// The dim fade runs alongside the move-in, while the coroutine waits only for the
			// container's move.
			base.StartCoroutine(this.FadeInCR(this.Dim_UISprite, 0.5f, 0f, null));
			yield return this.MoveInCR(this.LeaderboardContainer_Transform);
			// Close handlers are attached only after the move-in finishes, so clicks during the
			// entrance animation do not close the popup.
			this.closeButton_TinyButton.clickCallback = new Action(this.Close);
			this.Dim_TinyButton.clickCallback = new Action(this.Close);
			GetLBRequest request = new GetLBRequest();
			// With nothing cached (first open, or Init found the data stale), the popup fetches
			// and waits here; otherwise it reuses the cache.
			if (this.currentData == null)
			{
				// Local flag captured by the callback closure; the loop below polls it once per
				// frame until the reply arrives.
				bool waitingOnRequest = true;
				ScreenOverlay.instance.ShowPurchasingClickShield(true);
				TinyApiServer.SendRequest("leaderboard/getLeaderboardData", request, delegate(string jsonData)
				{
					GetLBRResponse getLBRResponse = JsonUtility.FromJson<GetLBRResponse>(jsonData);
					ScreenOverlay.instance.ShowPurchasingClickShield(false);
					waitingOnRequest = false;
					if (getLBRResponse.success)
					{
						this.SetData(getLBRResponse);
					}
					else
					{
						// On failure no data is set, so the LateUpdate below does nothing, and the
						// retry deadline makes Tick try again in 10 seconds.
						this._nextFetchTime = Time.realtimeSinceStartup + EMPTY_REFETCH_TIME;
					}
				});
				while (waitingOnRequest)
				{
					yield return null;
				}
			}
			else
			{
				// Cached data is reapplied because Init cleared the rank label and hid the rows;
				// SetData rebuilds the grid, pool and label.
				this.SetData(this.currentData);
			}
			// Rows must be placed before the cascade, which sorts them by their current height.
			this.LateUpdate();
			yield return this.FlashInCurrentVisibleFromTopToBottomCR();
		}

		/// <summary>
		/// Shared by the open transition and the Tick refresh, so each successful load ends with
		/// the same cascade.
		/// </summary>
		private IEnumerator FlashInCurrentVisibleFromTopToBottomCR()
		{
			for (int i = 0; i < this.preMade.Count; i++)
			{
				this.preMade[i].CmpLeaderEntry_UIWidget.alpha = 0f;
			}
			float fadeInTime = 0.1f;
			// Rows are ordered by world y, highest first, so the cascade runs down the screen
			// whatever their indices.
			List<CmpLeaderEntry> orderedItems = (from cmp in this.cmpStack.visible.Values
			orderby cmp.transform.position.y descending
			select cmp).ToList<CmpLeaderEntry>();
			for (int j = 0; j < orderedItems.Count; j++)
			{
				CmpLeaderEntry entry = orderedItems[j];
				entry.CmpLeaderEntry_UIWidget.alpha = 0f;
				// Each row fades in over 0.1 seconds while the loop waits only 0.05 seconds, so
				// neighbouring fades overlap; with 6 visible rows the last one starts at 0.25
				// seconds.
				base.StartCoroutine(this.FadeInCR(entry.CmpLeaderEntry_UIWidget, 1f, fadeInTime, null));
				this.FullFlash(entry.transform, this.gameDef.fullFlashHighlight);
				yield return new WaitForSeconds(fadeInTime / 2f);
			}
			// After the cascade, every pooled row is set fully opaque, including rows that were
			// not visible when the order was taken.
			for (int k = 0; k < this.preMade.Count; k++)
			{
				this.preMade[k].CmpLeaderEntry_UIWidget.alpha = 1f;
			}
			yield break;
		}

		public override IEnumerator TransOutCR()
		{
			// Restores the overlay mask saved on entry before the popup leaves.
			GAME.ShowOverlayBits(this.prev);
			// Callbacks are cleared first so further taps during the exit animation cannot call
			// Close again.
			this.closeButton_TinyButton.clickCallback = null;
			this.Dim_TinyButton.clickCallback = null;
			// The container moves out in parallel, and the transition ends when the dim fade
			// completes.
			base.StartCoroutine(this.MoveOutCR(this.LeaderboardContainer_Transform));
			yield return this.FadeOutCR(this.Dim_UISprite, 0f, null);
			yield break;
		}
	}
}
