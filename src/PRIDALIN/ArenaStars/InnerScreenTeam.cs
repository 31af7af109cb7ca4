/*
 * Runs the team screen inside the main management view: it shows the chosen team's fighters and
 * princess as scene props with roster slots and portraits, and moves the camera between an
 * overview, the fighters and the princess. Awake binds every component field by name, spawns one
 * portrait per troop slot, builds the princess slideout and wires the buttons. Init then spawns
 * the roster slots and draws the current team through RefreshTeamDisplay, which also fills the
 * camera bounds that RecenterCurrent, CenterOnEntire, EditTeamFighters and EditPrincess target.
 * Much state is static (instance, teamInst, centeredState, selections, the slideout coroutine), so
 * Awake must run before Init and before any static helper. Tick keeps the average mana label,
 * notification badges and pager current every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	public partial class InnerScreenTeam : UIInnerScreen
	{		
		/// <summary>
		/// Component references from here on are kept out of Unity serialization and are assigned
		/// only in Awake from the name-keyed lookup, so they stay null until Awake has run.
		/// </summary>
		[System.NonSerialized]
		public BoxCollider2D CurPrincessBG2_BoxCollider2D;
		[System.NonSerialized]
		public BoxCollider2D EditPrincessButton_BoxCollider2D;
		[System.NonSerialized]
		public BoxCollider2D CurPrincessUpgradeUpgradeButton_BoxCollider2D;
		[System.NonSerialized]
		public BoxCollider2D EditFightersButton_BoxCollider2D;
		[System.NonSerialized]
		public BoxCollider2D TroopGrid_BoxCollider2D;
		[System.NonSerialized]
		public InnerScreenTeam Team_InnerScreenTeam;
		[System.NonSerialized]
		public MeshFilter CurPrincess_MeshFilter;
		[System.NonSerialized]
		public MeshRenderer CurPrincess_MeshRenderer;
		[System.NonSerialized]
		public Spine.Unity.SkeletonAnimation CurPrincess_SkeletonAnimation;
		[System.NonSerialized]
		public TinyButton CurPrincessBG2_TinyButton;
		[System.NonSerialized]
		public TinyButton EditPrincessButton_TinyButton;
		[System.NonSerialized]
		public TinyButton CurPrincessUpgradeUpgradeButton_TinyButton;
		[System.NonSerialized]
		public TinyButton EditFightersButton_TinyButton;
		[System.NonSerialized]
		public TinyButton TroopGrid_TinyButton;
		[System.NonSerialized]
		public TinyCenterOnClick CurPrincessUpgradeUpgradeButton_TinyCenterOnClick;
		[System.NonSerialized]
		public TinyLabel CurPrincessFancyName_TinyLabel;
		[System.NonSerialized]
		public TinyLabel EditPrincessText_TinyLabel;
		[System.NonSerialized]
		public TinyLabel CurPrincessUpgradeUpgradeLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel presetsLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel EditFightersText_TinyLabel;
		[System.NonSerialized]
		public TinyLabel avgCostLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel avgCostVal_TinyLabel;
		[System.NonSerialized]
		public Transform Team_Transform;
		[System.NonSerialized]
		public Transform BG_Transform;
		[System.NonSerialized]
		public Transform CurPrincessSlideout_Transform;
		[System.NonSerialized]
		public Transform BGPanel_Transform;
		[System.NonSerialized]
		public Transform CurPrincessBG2_Transform;
		[System.NonSerialized]
		public Transform CurPrincessBG_Transform;
		[System.NonSerialized]
		public Transform MidPanel_Transform;
		[System.NonSerialized]
		public Transform CurPrincess_Transform;
		[System.NonSerialized]
		public Transform FGPanel_Transform;
		[System.NonSerialized]
		public Transform PrincessInfoBacking_Transform;
		[System.NonSerialized]
		public Transform CurPrincessFancyName_Transform;
		[System.NonSerialized]
		public Transform CurPrincessFancyNameBG_Transform;
		[System.NonSerialized]
		public Transform CurPrincessFancyCrown_Transform;
		[System.NonSerialized]
		public Transform CurPrincessProgressDock_Transform;
		[System.NonSerialized]
		public Transform EditPrincessButton_Transform;
		[System.NonSerialized]
		public Transform EditPrincessText_Transform;
		[System.NonSerialized]
		public Transform EditPrincessInnerInner_Transform;
		[System.NonSerialized]
		public Transform EditPrincessInner_Transform;
		[System.NonSerialized]
		public Transform EditPrincessNotif_Transform;
		[System.NonSerialized]
		public Transform CurPrincessUpgradeContainer_Transform;
		[System.NonSerialized]
		public Transform CurPrincessUpgradeArrow_Transform;
		[System.NonSerialized]
		public Transform CurPrincessUpgradeArrowInner_Transform;
		[System.NonSerialized]
		public Transform CurPrincessUpgradeUpgradeButton_Transform;
		[System.NonSerialized]
		public Transform CurPrincessUpgradeUpgradeLabel_Transform;
		[System.NonSerialized]
		public Transform CurPrincessUpgradeUpgradeBlack_Transform;
		[System.NonSerialized]
		public Transform SelectionsContainer_Transform;
		[System.NonSerialized]
		public Transform Backing_Transform;
		[System.NonSerialized]
		public Transform presetsLabel_Transform;
		[System.NonSerialized]
		public Transform pagerDock_Transform;
		[System.NonSerialized]
		public Transform EditFightersButton_Transform;
		[System.NonSerialized]
		public Transform EditFightersText_Transform;
		[System.NonSerialized]
		public Transform EditFightersInnerInner_Transform;
		[System.NonSerialized]
		public Transform EditFightersInner_Transform;
		[System.NonSerialized]
		public Transform EditFightersNotif_Transform;
		[System.NonSerialized]
		public Transform TroopGrid_Transform;
		[System.NonSerialized]
		public Transform TroopSlot1_Transform;
		[System.NonSerialized]
		public Transform TroopSlot2_Transform;
		[System.NonSerialized]
		public Transform TroopSlot3_Transform;
		[System.NonSerialized]
		public Transform TroopSlot4_Transform;
		[System.NonSerialized]
		public Transform TroopSlot5_Transform;
		[System.NonSerialized]
		public Transform TroopSlot6_Transform;
		[System.NonSerialized]
		public Transform avgCostLabel_Transform;
		[System.NonSerialized]
		public Transform avgCostVal_Transform;
		[System.NonSerialized]
		public Transform avgCostIcon_Transform;
		[System.NonSerialized]
		public UIDragScrollView TroopGrid_UIDragScrollView;
		[System.NonSerialized]
		public UIGrid TroopGrid_UIGrid;
		[System.NonSerialized]
		public UILabel CurPrincessFancyName_UILabel;
		[System.NonSerialized]
		public UILabel EditPrincessText_UILabel;
		[System.NonSerialized]
		public UILabel CurPrincessUpgradeUpgradeLabel_UILabel;
		[System.NonSerialized]
		public UILabel presetsLabel_UILabel;
		[System.NonSerialized]
		public UILabel EditFightersText_UILabel;
		[System.NonSerialized]
		public UILabel avgCostLabel_UILabel;
		[System.NonSerialized]
		public UILabel avgCostVal_UILabel;
		[System.NonSerialized]
		public UILiveEffect CurPrincessUpgradeArrow_UILiveEffect;
		[System.NonSerialized]
		public UILiveEffect CurPrincessUpgradeArrowInner_UILiveEffect;
		[System.NonSerialized]
		public UILiveEffect CurPrincessUpgradeUpgradeButton_UILiveEffect;
		[System.NonSerialized]
		public UIPanel Team_UIPanel;
		[System.NonSerialized]
		public UIPanel BGPanel_UIPanel;
		[System.NonSerialized]
		public UIPanel MidPanel_UIPanel;
		[System.NonSerialized]
		public UIPanel FGPanel_UIPanel;
		[System.NonSerialized]
		public UISprite CurPrincessBG2_UISprite;
		[System.NonSerialized]
		public UISprite CurPrincessBG_UISprite;
		[System.NonSerialized]
		public UISprite PrincessInfoBacking_UISprite;
		[System.NonSerialized]
		public UISprite CurPrincessFancyNameBG_UISprite;
		[System.NonSerialized]
		public UISprite CurPrincessFancyCrown_UISprite;
		[System.NonSerialized]
		public UISprite EditPrincessButton_UISprite;
		[System.NonSerialized]
		public UISprite EditPrincessInnerInner_UISprite;
		[System.NonSerialized]
		public UISprite EditPrincessInner_UISprite;
		[System.NonSerialized]
		public UISprite EditPrincessNotif_UISprite;
		[System.NonSerialized]
		public UISprite CurPrincessUpgradeContainer_UISprite;
		[System.NonSerialized]
		public UISprite CurPrincessUpgradeArrow_UISprite;
		[System.NonSerialized]
		public UISprite CurPrincessUpgradeArrowInner_UISprite;
		[System.NonSerialized]
		public UISprite CurPrincessUpgradeUpgradeButton_UISprite;
		[System.NonSerialized]
		public UISprite CurPrincessUpgradeUpgradeBlack_UISprite;
		[System.NonSerialized]
		public UISprite Backing_UISprite;
		[System.NonSerialized]
		public UISprite EditFightersButton_UISprite;
		[System.NonSerialized]
		public UISprite EditFightersInnerInner_UISprite;
		[System.NonSerialized]
		public UISprite EditFightersInner_UISprite;
		[System.NonSerialized]
		public UISprite EditFightersNotif_UISprite;
		[System.NonSerialized]
		public UISprite TroopGrid_UISprite;
		[System.NonSerialized]
		public UISprite avgCostIcon_UISprite;
		[System.NonSerialized]
		public UIWidget BG_UIWidget;
		[System.NonSerialized]
		public UIWidget CurPrincessSlideout_UIWidget;
		[System.NonSerialized]
		public UIWidget SelectionsContainer_UIWidget;
	
		/// <summary>
		/// Non-null while a slide-in or slide-out coroutine runs. ShowPrincessSlideout will not
		/// start another slide while it is set, and each slide coroutine clears it as its last
		/// step.
		/// </summary>
		public static Coroutine currentPrincessSlideoutCR;
		/// <summary>
		/// Spawned into the progress dock by InitPrincessSlideout during Awake, and Tick writes its
		/// fill rotation each frame.
		/// </summary>
		public static CmpUnitProgressBar currentPrincessProgress;

		/// <summary>
		/// Right-anchor offsets for the princess slideout; the slide coroutines tween
		/// rightAnchor.absolute between the hidden and showing values, and ShowPrincessSlideout
		/// compares against them to tell if a slide is needed.
		/// </summary>
		public const int PRINCESS_SLIDEOUT_HIDDEN_LEFT = -1421;
		public const int PRINCESS_SLIDEOUT_SHOWING_LEFT = 477;
		
		public int rosterWidth = 6;
		/// <summary>
		/// One roster slot per fighter index, respawned in Init with minTeamFighters entries.
		/// RefreshTeamDisplay indexes it with the display-unit index, so it needs at least as many
		/// entries as ScreenMain.currentDisplayUnits.
		/// </summary>
		public List<CmpUnitRosterSlot> displayUnitsUI = new List<CmpUnitRosterSlot>();
		/// <summary>
		/// Horizontal gap between fighter props; RefreshTeamDisplay spaces props by this amount so
		/// the row is centered on x = 0.
		/// </summary>
		public float displaySpacing;
		public CmpUnitRosterSlot princessUnitUI;
		/// <summary>
		/// The six troop slot transforms in slot order; Awake spawns one portrait under each, so
		/// portrait i belongs to fighter i.
		/// </summary>
		public Transform[] slotSpots;
		public List<CmpUnitRosterPortrait> rosterPortraits = new List<CmpUnitRosterPortrait>();
		public CmpPageDisplay pageDisplayer;
		
		/// <summary>
		/// Index of the selected fighter in the equipped list; ReplaceSelectedUnit writes the new
		/// card id at this position.
		/// </summary>
		public int selectedUnit;

		/// <summary>
		/// The team being shown, set by RefreshTeamDisplay, which creates and registers a starting
		/// team when none exists for the index.
		/// </summary>
		public static TeamInst teamInst;

		public static InnerScreenTeam instance;

		/// <summary>
		/// Which bounds the camera is on; RecenterCurrent uses it to restore the same view after a
		/// screen resize.
		/// </summary>
		public static TeamEditCenteredState centeredState;

		/// <summary>
		/// Wraps the selections container; shown in the overview and hidden when the princess or
		/// fighter editor opens.
		/// </summary>
		public static ToggleWidget selections;
		public const float SELECTIONS_Y = 300f;

		private TinySpineAnimationInst _princessAnimation;
		/// <summary>
		/// Built once on the first Init; Tick fades the foreground panel in or out to follow the
		/// main screen's focus.
		/// </summary>
		public TinyAlphaToggle fgAlphaToggle;

		/// <summary>
		/// Read only when the alpha toggle is built, so changing it after the first Init has no
		/// effect.
		/// </summary>
		public float alphaToggleSmoothTime = 10f;
				
		/// <summary>
		/// Stored so the Edit Fighters button callback can be put back after the back action clears
		/// it while the editor closes.
		/// </summary>
		public System.Action editFighterClick;

		/// <summary>
		/// Decides whether SetPrincessUpgradeButton shows the princess upgrade container and
		/// assigns its click action.
		/// </summary>
		[System.NonSerialized]
		public static bool canUpgradePrincess;
		
		/// <summary>
		/// Awake order matters: fields are bound first, instance is set before InitPrincessSlideout
		/// (which reads the static instance), and the button callbacks are assigned last because
		/// they use the bound buttons.
		/// </summary>
		void Awake()
		{
			Dictionary<string, Component> coll;
			// Gathers the components under this object into a dictionary keyed by name; each Set
			// call below takes the entry whose key matches the field name.
			InstaFinderUtils.Dic(this.gameObject, out coll);
			InstaFinderUtils.Set(ref this.CurPrincessBG2_BoxCollider2D, "CurPrincessBG2_BoxCollider2D", coll);
			InstaFinderUtils.Set(ref this.EditPrincessButton_BoxCollider2D, "EditPrincessButton_BoxCollider2D", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeUpgradeButton_BoxCollider2D, "CurPrincessUpgradeUpgradeButton_BoxCollider2D", coll);
			InstaFinderUtils.Set(ref this.EditFightersButton_BoxCollider2D, "EditFightersButton_BoxCollider2D", coll);
			InstaFinderUtils.Set(ref this.TroopGrid_BoxCollider2D, "TroopGrid_BoxCollider2D", coll);
			InstaFinderUtils.Set(ref this.Team_InnerScreenTeam, "Team_InnerScreenTeam", coll);
			InstaFinderUtils.Set(ref this.CurPrincess_MeshFilter, "CurPrincess_MeshFilter", coll);
			InstaFinderUtils.Set(ref this.CurPrincess_MeshRenderer, "CurPrincess_MeshRenderer", coll);
			InstaFinderUtils.Set(ref this.CurPrincess_SkeletonAnimation, "CurPrincess_SkeletonAnimation", coll);
			InstaFinderUtils.Set(ref this.CurPrincessBG2_TinyButton, "CurPrincessBG2_TinyButton", coll);
			InstaFinderUtils.Set(ref this.EditPrincessButton_TinyButton, "EditPrincessButton_TinyButton", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeUpgradeButton_TinyButton, "CurPrincessUpgradeUpgradeButton_TinyButton", coll);
			InstaFinderUtils.Set(ref this.EditFightersButton_TinyButton, "EditFightersButton_TinyButton", coll);
			InstaFinderUtils.Set(ref this.TroopGrid_TinyButton, "TroopGrid_TinyButton", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeUpgradeButton_TinyCenterOnClick, "CurPrincessUpgradeUpgradeButton_TinyCenterOnClick", coll);
			InstaFinderUtils.Set(ref this.CurPrincessFancyName_TinyLabel, "CurPrincessFancyName_TinyLabel", coll);
			InstaFinderUtils.Set(ref this.EditPrincessText_TinyLabel, "EditPrincessText_TinyLabel", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeUpgradeLabel_TinyLabel, "CurPrincessUpgradeUpgradeLabel_TinyLabel", coll);
			InstaFinderUtils.Set(ref this.presetsLabel_TinyLabel, "presetsLabel_TinyLabel", coll);
			InstaFinderUtils.Set(ref this.EditFightersText_TinyLabel, "EditFightersText_TinyLabel", coll);
			InstaFinderUtils.Set(ref this.avgCostLabel_TinyLabel, "avgCostLabel_TinyLabel", coll);
			InstaFinderUtils.Set(ref this.avgCostVal_TinyLabel, "avgCostVal_TinyLabel", coll);
			InstaFinderUtils.Set(ref this.Team_Transform, "Team_Transform", coll);
			InstaFinderUtils.Set(ref this.BG_Transform, "BG_Transform", coll);
			InstaFinderUtils.Set(ref this.CurPrincessSlideout_Transform, "CurPrincessSlideout_Transform", coll);
			InstaFinderUtils.Set(ref this.BGPanel_Transform, "BGPanel_Transform", coll);
			InstaFinderUtils.Set(ref this.CurPrincessBG2_Transform, "CurPrincessBG2_Transform", coll);
			InstaFinderUtils.Set(ref this.CurPrincessBG_Transform, "CurPrincessBG_Transform", coll);
			InstaFinderUtils.Set(ref this.MidPanel_Transform, "MidPanel_Transform", coll);
			InstaFinderUtils.Set(ref this.CurPrincess_Transform, "CurPrincess_Transform", coll);
			InstaFinderUtils.Set(ref this.FGPanel_Transform, "FGPanel_Transform", coll);
			InstaFinderUtils.Set(ref this.PrincessInfoBacking_Transform, "PrincessInfoBacking_Transform", coll);
			InstaFinderUtils.Set(ref this.CurPrincessFancyName_Transform, "CurPrincessFancyName_Transform", coll);
			InstaFinderUtils.Set(ref this.CurPrincessFancyNameBG_Transform, "CurPrincessFancyNameBG_Transform", coll);
			InstaFinderUtils.Set(ref this.CurPrincessFancyCrown_Transform, "CurPrincessFancyCrown_Transform", coll);
			InstaFinderUtils.Set(ref this.CurPrincessProgressDock_Transform, "CurPrincessProgressDock_Transform", coll);
			InstaFinderUtils.Set(ref this.EditPrincessButton_Transform, "EditPrincessButton_Transform", coll);
			InstaFinderUtils.Set(ref this.EditPrincessText_Transform, "EditPrincessText_Transform", coll);
			InstaFinderUtils.Set(ref this.EditPrincessInnerInner_Transform, "EditPrincessInnerInner_Transform", coll);
			InstaFinderUtils.Set(ref this.EditPrincessInner_Transform, "EditPrincessInner_Transform", coll);
			InstaFinderUtils.Set(ref this.EditPrincessNotif_Transform, "EditPrincessNotif_Transform", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeContainer_Transform, "CurPrincessUpgradeContainer_Transform", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeArrow_Transform, "CurPrincessUpgradeArrow_Transform", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeArrowInner_Transform, "CurPrincessUpgradeArrowInner_Transform", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeUpgradeButton_Transform, "CurPrincessUpgradeUpgradeButton_Transform", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeUpgradeLabel_Transform, "CurPrincessUpgradeUpgradeLabel_Transform", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeUpgradeBlack_Transform, "CurPrincessUpgradeUpgradeBlack_Transform", coll);
			InstaFinderUtils.Set(ref this.SelectionsContainer_Transform, "SelectionsContainer_Transform", coll);
			InstaFinderUtils.Set(ref this.Backing_Transform, "Backing_Transform", coll);
			InstaFinderUtils.Set(ref this.presetsLabel_Transform, "presetsLabel_Transform", coll);
			InstaFinderUtils.Set(ref this.pagerDock_Transform, "pagerDock_Transform", coll);
			InstaFinderUtils.Set(ref this.EditFightersButton_Transform, "EditFightersButton_Transform", coll);
			InstaFinderUtils.Set(ref this.EditFightersText_Transform, "EditFightersText_Transform", coll);
			InstaFinderUtils.Set(ref this.EditFightersInnerInner_Transform, "EditFightersInnerInner_Transform", coll);
			InstaFinderUtils.Set(ref this.EditFightersInner_Transform, "EditFightersInner_Transform", coll);
			InstaFinderUtils.Set(ref this.EditFightersNotif_Transform, "EditFightersNotif_Transform", coll);
			InstaFinderUtils.Set(ref this.TroopGrid_Transform, "TroopGrid_Transform", coll);
			InstaFinderUtils.Set(ref this.TroopSlot1_Transform, "TroopSlot1_Transform", coll);
			InstaFinderUtils.Set(ref this.TroopSlot2_Transform, "TroopSlot2_Transform", coll);
			InstaFinderUtils.Set(ref this.TroopSlot3_Transform, "TroopSlot3_Transform", coll);
			InstaFinderUtils.Set(ref this.TroopSlot4_Transform, "TroopSlot4_Transform", coll);
			InstaFinderUtils.Set(ref this.TroopSlot5_Transform, "TroopSlot5_Transform", coll);
			InstaFinderUtils.Set(ref this.TroopSlot6_Transform, "TroopSlot6_Transform", coll);
			InstaFinderUtils.Set(ref this.avgCostLabel_Transform, "avgCostLabel_Transform", coll);
			InstaFinderUtils.Set(ref this.avgCostVal_Transform, "avgCostVal_Transform", coll);
			InstaFinderUtils.Set(ref this.avgCostIcon_Transform, "avgCostIcon_Transform", coll);
			InstaFinderUtils.Set(ref this.TroopGrid_UIDragScrollView, "TroopGrid_UIDragScrollView", coll);
			InstaFinderUtils.Set(ref this.TroopGrid_UIGrid, "TroopGrid_UIGrid", coll);
			InstaFinderUtils.Set(ref this.CurPrincessFancyName_UILabel, "CurPrincessFancyName_UILabel", coll);
			InstaFinderUtils.Set(ref this.EditPrincessText_UILabel, "EditPrincessText_UILabel", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeUpgradeLabel_UILabel, "CurPrincessUpgradeUpgradeLabel_UILabel", coll);
			InstaFinderUtils.Set(ref this.presetsLabel_UILabel, "presetsLabel_UILabel", coll);
			InstaFinderUtils.Set(ref this.EditFightersText_UILabel, "EditFightersText_UILabel", coll);
			InstaFinderUtils.Set(ref this.avgCostLabel_UILabel, "avgCostLabel_UILabel", coll);
			InstaFinderUtils.Set(ref this.avgCostVal_UILabel, "avgCostVal_UILabel", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeArrow_UILiveEffect, "CurPrincessUpgradeArrow_UILiveEffect", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeArrowInner_UILiveEffect, "CurPrincessUpgradeArrowInner_UILiveEffect", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeUpgradeButton_UILiveEffect, "CurPrincessUpgradeUpgradeButton_UILiveEffect", coll);
			InstaFinderUtils.Set(ref this.Team_UIPanel, "Team_UIPanel", coll);
			InstaFinderUtils.Set(ref this.BGPanel_UIPanel, "BGPanel_UIPanel", coll);
			InstaFinderUtils.Set(ref this.MidPanel_UIPanel, "MidPanel_UIPanel", coll);
			InstaFinderUtils.Set(ref this.FGPanel_UIPanel, "FGPanel_UIPanel", coll);
			InstaFinderUtils.Set(ref this.CurPrincessBG2_UISprite, "CurPrincessBG2_UISprite", coll);
			InstaFinderUtils.Set(ref this.CurPrincessBG_UISprite, "CurPrincessBG_UISprite", coll);
			InstaFinderUtils.Set(ref this.PrincessInfoBacking_UISprite, "PrincessInfoBacking_UISprite", coll);
			InstaFinderUtils.Set(ref this.CurPrincessFancyNameBG_UISprite, "CurPrincessFancyNameBG_UISprite", coll);
			InstaFinderUtils.Set(ref this.CurPrincessFancyCrown_UISprite, "CurPrincessFancyCrown_UISprite", coll);
			InstaFinderUtils.Set(ref this.EditPrincessButton_UISprite, "EditPrincessButton_UISprite", coll);
			InstaFinderUtils.Set(ref this.EditPrincessInnerInner_UISprite, "EditPrincessInnerInner_UISprite", coll);
			InstaFinderUtils.Set(ref this.EditPrincessInner_UISprite, "EditPrincessInner_UISprite", coll);
			InstaFinderUtils.Set(ref this.EditPrincessNotif_UISprite, "EditPrincessNotif_UISprite", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeContainer_UISprite, "CurPrincessUpgradeContainer_UISprite", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeArrow_UISprite, "CurPrincessUpgradeArrow_UISprite", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeArrowInner_UISprite, "CurPrincessUpgradeArrowInner_UISprite", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeUpgradeButton_UISprite, "CurPrincessUpgradeUpgradeButton_UISprite", coll);
			InstaFinderUtils.Set(ref this.CurPrincessUpgradeUpgradeBlack_UISprite, "CurPrincessUpgradeUpgradeBlack_UISprite", coll);
			InstaFinderUtils.Set(ref this.Backing_UISprite, "Backing_UISprite", coll);
			InstaFinderUtils.Set(ref this.EditFightersButton_UISprite, "EditFightersButton_UISprite", coll);
			InstaFinderUtils.Set(ref this.EditFightersInnerInner_UISprite, "EditFightersInnerInner_UISprite", coll);
			InstaFinderUtils.Set(ref this.EditFightersInner_UISprite, "EditFightersInner_UISprite", coll);
			InstaFinderUtils.Set(ref this.EditFightersNotif_UISprite, "EditFightersNotif_UISprite", coll);
			InstaFinderUtils.Set(ref this.TroopGrid_UISprite, "TroopGrid_UISprite", coll);
			InstaFinderUtils.Set(ref this.avgCostIcon_UISprite, "avgCostIcon_UISprite", coll);
			InstaFinderUtils.Set(ref this.BG_UIWidget, "BG_UIWidget", coll);
			InstaFinderUtils.Set(ref this.CurPrincessSlideout_UIWidget, "CurPrincessSlideout_UIWidget", coll);
			InstaFinderUtils.Set(ref this.SelectionsContainer_UIWidget, "SelectionsContainer_UIWidget", coll);
			instance = this;
			// Starts with an empty list; Init fills it with roster slots.
			displayUnitsUI = new List<CmpUnitRosterSlot>();

			// On every screen resize the camera is recentered on the current bounds and the
			// background is stretched again.
			TinyUI.OnScreenResize += OnScreenResize;
			
			slotSpots = new Transform[]
			{ 
				TroopSlot1_Transform, 
				TroopSlot2_Transform, 
				TroopSlot3_Transform, 
				TroopSlot4_Transform, 
				TroopSlot5_Transform, 
				TroopSlot6_Transform 
			};

			// Spawns one portrait per slot spot in slot order, which lines portrait i up with
			// equipped card i in RefreshTeamDisplay.
			slotSpots.RunFuncOnAll(spot => 
			{
				rosterPortraits.Add(CmpUnitRosterPortrait.Spawn(spot));
			});

			InitPrincessSlideout();
			selections = new ToggleWidget(this.SelectionsContainer_UIWidget);
			EditPrincessButton_TinyButton.clickCallback = EditPrincess;
			// Opens the fighter editor, then clears any selection in it and sets the flag that
			// makes it snap to the far left with nothing selected. The null check covers the case
			// where the editor screen does not exist yet.
			editFighterClick = () =>
			{
				EditTeamFighters();
				
				if (ScreenTeamEdit.instance != null)
				{
					ScreenTeamEdit.instance.SelectNone();
				}
				
				ScreenTeamEdit.snapToFarLeftAndHaveNothingSelected = true;
			};
			EditFightersButton_TinyButton.clickCallback = editFighterClick;
			// Tapping the troop grid opens the editor without clearing its selection, unlike the
			// Edit Fighters button.
			TroopGrid_TinyButton.clickCallback = EditTeamFighters;
		}

		private void OnScreenResize()
		{
			RecenterCurrent();
			TinyUI.SetMaxDimensions(BG_UIWidget);
		}

		/// <summary>
		/// Runs every time the screen is set up: roster slots and the princess slot are rebuilt,
		/// the team is drawn, and the camera goes to the overview; the camera start position and
		/// the alpha toggle are set only on the first call.
		/// </summary>
		public override void Init()
		{
			base.Init();

			TinyUI.SetMaxDimensions(BG_UIWidget);
			
			// The currency and profile overlay is skipped during a scripted tutorial battle.
			if (!TutorialManager.InScriptedBattle)
				GAME.ShowOverlayBits(OverlayElementType.currencies | OverlayElementType.playerProfileTab);

			if (!initialized)
				ScreenMain.managementCamera.t.position = ScreenMain.instance.displayCamStartPosition;
			
			
			// Old slots are cleaned up before new ones are spawned so repeated Init calls do not
			// pile up slots; the count follows minTeamFighters.
			TinyCmp.CleanupTinyCmpList(displayUnitsUI);
			for (int i = 0; i < DefManager.teamFighterData.minTeamFighters; i++)
			{
				displayUnitsUI.Add(CmpUnitRosterSlot.Spawn(ScreenMain.instance.ScreenMain_Transform));
			}

			if (princessUnitUI != null)
			{
				princessUnitUI.Destroy();
			}
			princessUnitUI = CmpUnitRosterSlot.Spawn(ScreenMain.instance.ScreenMain_Transform);

			int teamIndex = PlayerManager.playerData.teamId;
			ResetPageDisplay();
			// force is true so the current team is redrawn even though its index has not changed.
			RefreshTeamDisplay(teamIndex, true);

			// Slot overlays start hidden; other code turns them on with SetTeamUIActive and
			// SetPrincessUIActive.
			SetTeamUIActive(false);
			SetPrincessUIActive(false);
			
			CenterOnEntire();

			if (!initialized)
			{
				fgAlphaToggle = new TinyAlphaToggle(this.FGPanel_UIPanel, alphaToggleSmoothTime);
			}

			initialized = true;
		}

		/// <summary>
		/// Shows the badge on each edit button while the device data reports new hero cards
		/// (princess) or troop cards (fighters); Tick calls this every frame.
		/// </summary>
		public void RefreshNotifFlags()
		{

			EditPrincessNotif_Transform.SetActive(PlayerManager.persistentDeviceData.HasNewCardsOfType(eCardType.Hero));
			EditFightersNotif_Transform.SetActive(PlayerManager.persistentDeviceData.HasNewCardsOfType(eCardType.Troop));
		}

		/// <summary>
		/// Destroys any pager and spawns a new one with one page per allowed team, starting on the
		/// current team; turning a page calls SetTeamDisplay.
		/// </summary>
		public void ResetPageDisplay()
		{
			int teamIndex = PlayerManager.playerData.teamId;

			if (pageDisplayer != null)
			{
				pageDisplayer.Destroy();
				pageDisplayer = null;
			}

			pageDisplayer = CmpPageDisplay.Spawn(pagerDock_Transform);
			pageDisplayer.SetContent(DefManager.globalGameDefs.maxTeams, SetTeamDisplay, teamIndex);
		}

		/// <summary>
		/// Pager callback. It passes no force flag, so picking the page of the team already shown
		/// changes nothing.
		/// </summary>
		public void SetTeamDisplay(int teamIndex)
		{
			RefreshTeamDisplay(teamIndex);
		}

		public void RefreshCurrentTeamDisplay()
		{
			RefreshTeamDisplay(PlayerManager.playerData.teamId, true);
		}

		/// <summary>
		/// Draws a team: wraps the index, saves a changed team choice, positions and fills every
		/// fighter prop, slot and portrait, then places the princess and rebuilds all three camera
		/// bounds. Nothing happens unless the index differs from the saved team or force is set.
		/// </summary>
		public void RefreshTeamDisplay(int teamIndex, bool force = false)
		{
			int numberOfTeams = DefManager.globalGameDefs.maxTeams;
			
			// Wraps one step past either end; with maxTeams 3, index 3 becomes 0 and index -1
			// becomes 2. Any index at or above maxTeams becomes 0.
			if (teamIndex >= numberOfTeams)
			{
				teamIndex = 0;
			}

			if (teamIndex < 0)
			{
				teamIndex = numberOfTeams - 1;
			}
			
			// Start x that centers the row on zero: with spacing 2 and 6 fighters, 2*6*-0.5 + 1 =
			// -5, so props sit at -5, -3, -1, 1, 3, 5.
			float xPos = (displaySpacing * DefManager.teamFighterData.minTeamFighters * -0.5f) + displaySpacing * 0.5f;

			if (teamIndex != PlayerManager.playerData.teamId || force)
			{
				// The new team choice is written to player data and also sent to the mediator only
				// when it really changed.
				if (PlayerManager.playerData.teamId != teamIndex) 
				{
					PlayerManager.playerData.teamId = teamIndex;
					PlayerDataMediator.SetCurrentTeam(teamIndex);
				}
				
				teamInst = PlayerManager.teams.GetInst(PlayerManager.playerData.teamId);
				
				// When no team exists for this index, one is made from the game's starting card
				// ids and registered, so later code always has a team to draw.
				if (teamInst == null)
				{
					teamInst = new TeamInst();
					teamInst.teamIndex = teamIndex;
					List<int> cards = new List<int>(DefManager.globalGameDefs.startingEquippedCardDefIds);
					teamInst.UpdateTeams(cards);
					PlayerManager.teams.AddInst(teamInst, true);
				}

				// Bounds are reset before the loop because the fighter bounds grow by Encapsulate
				// for each prop.
				ScreenMain.displayUnitsBounds = new Bounds();
				ScreenMain.totalDisplayBounds = new Bounds();
				ScreenMain.princessBounds = new Bounds();

				//display the current team
				var equippedCards = teamInst.EquippedCardsDefIds();
				// The loop runs over the scene props, indexing equippedCards and displayUnitsUI by
				// the same i, so both must hold at least as many entries as there are props.
				for (int i = 0; i < ScreenMain.currentDisplayUnits.Count; i++)
				{
					CardDef cardDef = TinyDefinition.LookupDefinition<CardDef>(equippedCards[i]);
					CardInst cardInst = PlayerManager.cards.GetInst(cardDef.id);

					SceneProp ch = ScreenMain.currentDisplayUnits[i];
					ch.transform.position = new Vector3(xPos + (i * displaySpacing), 0f, 0f);

					ch.SetContent(cardInst);

					//set up team UI
					CmpUnitRosterSlot teamUIUnit = displayUnitsUI[i];
					// The slot follows its prop on screen through the management camera, and a tap
					// calls ClickedTeamFighter with the slot's index.
					teamUIUnit.SetContent(i, cardInst, ch.gameObject, ClickedTeamFighter, ScreenMain.managementCamera.cam, ch);

					teamUIUnit.SetUpgradeButton(() =>
					{
						ScreenTeamEdit.instance.Show();
					});
					
					// Each prop's rendered bounds widen the fighter bounds that EditTeamFighters
					// centers on.
					ScreenMain.displayUnitsBounds.Encapsulate(ch.SpineRenderer_MeshRenderer.bounds);

					// The index is clamped into the portrait list, and a null result skips the
					// portrait.
					var portrait = rosterPortraits.GetValueClampedAt(i);
					if (portrait != null)
					{
						portrait.SetContent(cardDef, cardInst, ClickedTroopSlot, null, null, true, () => ScreenMain.instance.hasFocus, false, false);
						// After a portrait upgrade the current team is redrawn by force and the
						// camera returns to the overview.
						portrait.SetUpgradeButton(() =>
						{
							RefreshCurrentTeamDisplay();
							CenterOnEntire();
						}, null);

						// Portrait effects are staggered by 0.05 s per index, so portrait 3 starts
						// at 0.15 s.
						MonoBehaviorUtility.DelayedFunction(() =>
						{
							portrait.RunEffect();
						}, 0.05f * i);
					}
				}
				
				// Padding and a center offset from ScreenMain settings are added once all props
				// are included.
				ScreenMain.displayUnitsBounds = ScreenMain.displayUnitsBounds.AddPadding(ScreenMain.instance.displayUnitsBoundsPadding);
				ScreenMain.displayUnitsBounds = ScreenMain.displayUnitsBounds.AddCenterOffset(ScreenMain.instance.displayUnitsBoundsOffset);
				
				CardInst princessCardInst = PlayerManager.cards.GetInst(teamInst.princessCardDefId);
				ScreenMain.currentPrincessDisplayUnit.SetContent(princessCardInst);

				// The princess bounds come from the princess prop's position before the line after
				// next moves it to princessDisplayPosition.
				ScreenMain.princessBounds = new Bounds(ScreenMain.currentPrincessDisplayUnit.transform.position, ScreenMain.instance.princessBoundsSize);
				ScreenMain.princessBounds = ScreenMain.princessBounds.AddCenterOffset(ScreenMain.instance.princessBoundsOffset);
				
				ScreenMain.currentPrincessDisplayUnit.transform.position = ScreenMain.instance.princessDisplayPosition;
				princessUnitUI.SetContent(0, princessCardInst, ScreenMain.currentPrincessDisplayUnit.gameObject, ClickedPrincess, ScreenMain.managementCamera.cam);
					
				// The overview bounds are a fixed size and center taken from ScreenMain settings,
				// not from the props.
				ScreenMain.totalDisplayBounds.size = ScreenMain.instance.totalDisplayBoundsSize;
				ScreenMain.totalDisplayBounds.center = ScreenMain.instance.totalDisplayBoundsCenter;

				SetCurrentPrincess();
			}
		}

		/// <summary>
		/// Portrait tap: ignored during a screen transition, otherwise selects the slot holding
		/// this card and opens the fighter editor.
		/// </summary>
		public void ClickedTroopSlot(int cardDefId)
		{
			if (!ScreenMain.instance.NOT_IN_TRANSITION()) return;

			UpdateDisplayUnitSelectionByDefId(cardDefId);
			EditTeamFighters();
		}

		/// <summary>
		/// Tapping the princess opens her editor only when neither edit screen is already showing.
		/// </summary>
		private void ClickedPrincess(int index)
		{
			if (!TinyUI.IsShowingUI<ScreenTeamEdit>() && !TinyUI.IsShowingUI<ScreenPrincessEdit>()) EditPrincess();
		}

		/// <summary>
		/// Selects the tapped fighter. With no editor open it opens the fighter editor. With the
		/// fighter editor open it syncs that editor's roster selection, carries out a pending
		/// replacement (with camera shake and sound) or plays a plain sound, and centers the roster
		/// scroll on the selected portrait.
		/// </summary>
		public void ClickedTeamFighter(int index)
		{
			UpdateDisplayUnitSelection(index);
			bool showingTeamEdit = TinyUI.IsShowingUI<ScreenTeamEdit>();
			
			if (!showingTeamEdit && !TinyUI.IsShowingUI<ScreenPrincessEdit>())
			{
				EditTeamFighters();
			}
			else if (showingTeamEdit)
			{
				// ScreenTeamEdit.selection was just set by UpdateDisplayUnitSelection to the prop
				// whose index matches the tap.
				ScreenTeamEdit.instance.SelectRosterUnit(ScreenTeamEdit.selection.cardDefId);
				
				if (ScreenTeamEdit.replaceNextSelection)
				{
					ScreenTeamEdit.replaceNextSelection = false;
					// The pending replacement flag is cleared before the swap, so the swap runs
					// once per request.
					ScreenTeamEdit.instance.ReplaceSelectedUnit(ScreenTeamEdit.replaceNextSelectionDefId);
					ScreenTeamEdit.instance.SelectRosterUnit(ScreenTeamEdit.selection.cardDefId);
					GAME.MedDisplayCamShake();
					Game.PlaySound(eSoundFXType.UI_MenuTroopSelect);
				}
				else
				{
					Game.PlaySound(eSoundFXType.UI_SheathOnly);
				}

				if (ScreenTeamEdit.instance.selectedPortrait != null)
				{
					ScreenTeamEdit.instance.rosterScroll_TinyCenterOnChild.CenterOn(ScreenTeamEdit.instance.selectedPortrait.transform, 0);
				}
			}

			// Runs in every branch, including when the princess editor is the one showing.
			ScreenTeamEdit.instance.SelectAny(false);

			if (ScreenTeamEdit.noneSelectedMode)
			{
				ScreenTeamEdit.noneSelectedMode = false;
			}
		}

		/// <summary>
		/// The pager is rebuilt each time this screen becomes the centered one, so it shows the
		/// current team.
		/// </summary>
		public override void OnCentered()
		{
			base.OnCentered();
			ResetPageDisplay();
		}

		public void SetTeamUIActive(bool active)
		{
			displayUnitsUI.RunFuncOnAll(x => x.SetActive(active));
		}

		public void SetPrincessUIActive(bool active)
		{
			princessUnitUI.SetActive(active);
		}

		/// <summary>
		/// Returns false when the card id is already equipped in the current team and true
		/// otherwise, including for an empty team; with equipped ids [4, 7, 9], 7 gives false and 5
		/// gives true.
		/// </summary>
		public bool ValidSelection(int newSelection)
		{
			bool alreadyInTeam = false;
			for (int i = 0; i < teamInst.EquippedCardsDefIds().Count; i++)
			{
				if (teamInst.EquippedCardsDefIds()[i] == newSelection) 
				{ 
					alreadyInTeam = true;
					break;
				}
			}

			return !alreadyInTeam;
		}

		/// <summary>
		/// Writes the new id into the list returned by EquippedCardsDefIds at selectedUnit, redraws
		/// the team by force, then reselects the roster unit in the editor. selectedUnit must be a
		/// valid index into that list.
		/// </summary>
		public void ReplaceSelectedUnit(int newSelection)
		{
			teamInst.EquippedCardsDefIds()[selectedUnit] = newSelection;
			RefreshTeamDisplay(PlayerManager.playerData.teamId, true);

			ScreenTeamEdit.instance.SelectRosterUnit(ScreenTeamEdit.instance.rosterCardDefId);
		}

		/// <summary>
		/// Marks the slot whose rosterId matches and points ScreenTeamEdit.selection at the prop
		/// whose index matches. If no prop matches, the selection stays null.
		/// </summary>
		public void UpdateDisplayUnitSelection(int newSelection)
		{
			ScreenTeamEdit.selection = null;
			selectedUnit = newSelection;
			for (int i = 0; i < displayUnitsUI.Count; i++)
			{
				var displayUI = displayUnitsUI[i];
				displayUI.SetSelected(displayUI.rosterId == newSelection);
			}

			for (int i = 0; i < ScreenMain.currentDisplayUnits.Count; i++)
			{
				SceneProp ch = ScreenMain.currentDisplayUnits[i];
				bool justSelected = ch.index == newSelection;
				
				// Props are highlighted only while this screen is the main screen's selected inner
				// screen; otherwise every prop is drawn unselected, though the selection is still
				// recorded.
				if (ScreenMain.selectedInnerScreen == InnerScreenTeam.instance)
				{
					ch.SetSelected(justSelected);
				}
				else
				{
					ch.SetSelected(false);
				}
				
				if (justSelected)
					ScreenTeamEdit.selection = ch;
			}
		}

		/// <summary>
		/// Finds the slot holding this card def id and selects it by its position in the slot list;
		/// slots with a different or missing card are deselected. If several match, the last one is
		/// selected.
		/// </summary>
		public void UpdateDisplayUnitSelectionByDefId(int cardDefId)
		{
			for (int i = 0; i < displayUnitsUI.Count; i++)
			{
				CmpUnitRosterSlot displayUI = displayUnitsUI[i];

				if (displayUI.cardInst != null && displayUI.cardInst.cardDefId == cardDefId)
				{
					selectedUnit = i;
					UpdateDisplayUnitSelection(selectedUnit);
				}
				else
				{
					displayUI.SetSelected(false);
				}
			}
		}

		/// <summary>
		/// Moves the camera back to the bounds named by centeredState; a state not listed leaves
		/// the camera where it is.
		/// </summary>
		public void RecenterCurrent()
		{
			switch (centeredState)
			{
				case TeamEditCenteredState.Overview:
					ScreenMain.managementCamera.CenterOnBounds(ScreenMain.totalDisplayBounds);
					break;

				case TeamEditCenteredState.Fighters:
					ScreenMain.managementCamera.CenterOnBounds(ScreenMain.displayUnitsBounds);
					break;

				case TeamEditCenteredState.Princess:
					ScreenMain.managementCamera.CenterOnBounds(ScreenMain.princessBounds);
					break;
			}
		}

		/// <summary>
		/// Returns to the overview: shows the selections, allows scrolling and nav buttons, and
		/// centers on the fixed overview bounds. The princess info action is set to open the
		/// princess editor, and the fighter selection is reapplied so highlights match the new
		/// state.
		/// </summary>
		public void CenterOnEntire()
		{
			selections.Toggle(true);
			centeredState = TeamEditCenteredState.Overview;
			ScreenMain.instance.EnableScrolling(true);
			
			ScreenMain.managementCamera.CenterOnBounds(ScreenMain.totalDisplayBounds);
			ScreenMain.ShowNavButtons(true);
			princessUnitUI.ShowInfo(EditPrincess);
			UpdateDisplayUnitSelection(selectedUnit);
			ScreenMain.SetScenePropsStatus(false);
			if (!TutorialManager.InScriptedBattle) GAME.ShowOverlayBits(OverlayElementType.currencies | OverlayElementType.playerProfileTab);
		}
		
		/// <summary>
		/// The transition guard applies only when the princess editor is not already showing, so a
		/// repeat call while it is open still recenters the camera. Once the camera arrives, the
		/// princess plays her attack animation and returns to idle.
		/// </summary>
		public void EditPrincess()
		{
			if (!TinyUI.IsShowingUI<ScreenPrincessEdit>())
			{
				if (!ScreenMain.instance.NOT_IN_TRANSITION()) return;
			}
			
			ScreenMain.instance.EnableScrolling(false);
			ScreenMain.ShowNavButtons(false);
			selections.Toggle(false);
			centeredState = TeamEditCenteredState.Princess;

			ScreenMain.managementCamera.CenterOnBounds(ScreenMain.princessBounds, () =>
				{
					ScreenMain.currentPrincessDisplayUnit.PlayAnimationThenIdle(eSpineAnimationType.Attack);
				});
			
			if (!TinyUI.IsShowingUI<ScreenPrincessEdit>())
			{
				TinyUI.Show<ScreenPrincessEdit>();
			}
		}
		
		/// <summary>
		/// Raised after the camera has reached the fighter bounds when the fighter editor is opened
		/// fresh, not on a recenter while it is already open.
		/// </summary>
		public event System.Action OnCameraZoomFinished;
		/// <summary>
		/// Opens the fighter editor, or only recenters if it is already open. Transition, nav and
		/// selection handling match EditPrincess. The back action closes the editor.
		/// </summary>
		public void EditTeamFighters()
		{
			if (!TinyUI.IsShowingUI<ScreenTeamEdit>())
			{
				if (!ScreenMain.instance.NOT_IN_TRANSITION()) return;
			}
			
			ScreenMain.instance.EnableScrolling(false);
			ScreenMain.ShowNavButtons(false);
			selections.Toggle(false);
			centeredState = TeamEditCenteredState.Fighters;

			if (TinyUI.IsShowingUI<ScreenTeamEdit>())
			{
				ScreenMain.managementCamera.CenterOnBounds(ScreenMain.displayUnitsBounds);
			}
			else
			{
				// On a fresh open, after the camera arrives, each fighter attacks in turn with a
				// delay of 0.1 s times its index, so fighter 2 starts at 0.2 s.
				ScreenMain.managementCamera.CenterOnBounds(ScreenMain.displayUnitsBounds, () =>
				{
					ScreenMain.currentDisplayUnits.RunFuncOnAll(x =>
					{
						MonoBehaviorUtility.DelayedFunction(() => x.PlayAnimationThenIdle(eSpineAnimationType.Attack), x.index * 0.1f);
					});
					
					OnCameraZoomFinished.SafeInvoke();
				});
				
				TinyUI.Show<ScreenTeamEdit>();
			}

			UpdateDisplayUnitSelection(selectedUnit);
			ScreenMain.ShowFighters(true);
			ScreenMain.ShowPrincess(false);
			// The back action clears the Edit Fighters button's callback, closes the editor, and
			// restores the callback 0.5 s later, so a tap on that button during the close does
			// nothing.
			GAME.ShowOverlayBitsAndBack(OverlayElementType.currencies, TinyLoc.GetText("ui_main_tab_team_fighters"), () =>
			{
				EditFightersButton_TinyButton.clickCallback = null;
				ScreenTeamEdit.instance.Close();
				MonoBehaviorUtility.DelayedFunction(() =>
				{
					EditFightersButton_TinyButton.clickCallback = editFighterClick;
				}, 0.5f);
			});
		}

		/// <summary>
		/// Writes the average mana of the roster slots to the label with one decimal. The sum skips
		/// slots without a mana display, but the divisor is the full slot count: mana 3, 4 and 5 in
		/// three slots gives "4.0", while 3 and 5 with one empty slot gives "2.7". An empty list
		/// divides 0 by 0, which is NaN for float.
		/// </summary>
		public static void SetAvgManaCost(UILabel label)
		{
			float avgMana = 0;

			if (instance.displayUnitsUI != null)
			{
				int count = instance.displayUnitsUI.Count;
				for (int i = 0; i < count; i++)
				{
					var roster = instance.displayUnitsUI[i];
					if (roster != null && roster.manaDisplay != null)
					{
						avgMana += roster.manaDisplay.mana;
					}
				}

				avgMana /= count;
			}

			// The label pops only when its text changes, so calling this every frame from Tick
			// does not pop it every frame.
			var lastValue = label.text;
			label.text = avgMana.ToString("F1");
			if (label.text != lastValue)
			{
				TinyCR.Pop(label.transform);
			}
		}
		
		/// <summary>
		/// Spawns the princess progress bar and parks the slideout at the hidden offset; Awake
		/// calls it after instance is set.
		/// </summary>
		public static void InitPrincessSlideout()
		{
			currentPrincessProgress = CmpUnitProgressBar.Spawn(instance.CurPrincessProgressDock_Transform);
			instance.CurPrincessSlideout_UIWidget.rightAnchor.absolute = PRINCESS_SLIDEOUT_HIDDEN_LEFT;
		}


		/// <summary>
		/// Shows the upgrade container only when canUpgradePrincess is set. The click action is
		/// assigned only when upgrading is allowed and at least one fighter prop exists; otherwise
		/// the earlier action is left in place.
		/// </summary>
		private static void SetPrincessUpgradeButton(System.Action onLevelupCallback)
		{
			instance.CurPrincessUpgradeContainer_Transform.SetActive(canUpgradePrincess);

			if (canUpgradePrincess && ScreenMain.currentDisplayUnits.Count > 0)
			{
				// The click opens the princess editor and queues an onShown action that presses
				// the upgrade button on the roster entry for the current princess, but only if
				// that entry is ready to upgrade.
				instance.CurPrincessUpgradeUpgradeButton_TinyButton.clickCallback = () =>
				{
					instance.EditPrincess();
					
					if (ScreenPrincessEdit.instance != null)
					{
						ScreenPrincessEdit.instance.onShown = () =>
						{
							ScreenPrincessEdit.instance.cmpRosters.RunFuncOnAll(x =>
							{
								if (x.cardInst == PlayerManager.CurrentPrincessCardInst && x.upgradeReady)
								{
									x.upgradeButton_TinyButton.clickCallback.SafeInvoke();
								}
							});
						};
					}
				};
			}
		}

		/// <summary>
		/// Fades a white overlay on the princess renderer from alpha 1 to 0 over 0.5 s; at 0.25 s
		/// the alpha is 0.5. The values are set through a property block on the renderer.
		/// </summary>
		private IEnumerator FlashCurrentPrincessCR()
		{
			MaterialPropertyBlock mpb = new MaterialPropertyBlock();

			int overlayColorId = Shader.PropertyToID("_OverlayColor");

			float currentTime = 0;
			float fadeTime = 0.5f;
			// Time grows before t is computed and t is clamped, so the last pass writes alpha 0
			// even when a frame overshoots 0.5 s.
			while (currentTime <= fadeTime)
			{
				float dt = Time.deltaTime;
				currentTime += dt;
				float t = Mathf.Clamp01(currentTime / fadeTime);
				float newAlpha = Mathf.Lerp(1f, 0f, t);

				CurPrincess_MeshRenderer.GetPropertyBlock(mpb);
				mpb.SetColor(overlayColorId, new Color(1f, 1f, 1f, newAlpha));
				CurPrincess_MeshRenderer.SetPropertyBlock(mpb);

				yield return null;
			}

			yield return null;
		}

		/// <summary>
		/// Starts a slide in or out only when the slideout is not already at that end and no slide
		/// is running; a request made during a slide is dropped, not queued.
		/// </summary>
		public static void ShowPrincessSlideout(bool show)
		{
			if (show)
			{
				if (instance.CurPrincessSlideout_UIWidget.rightAnchor.absolute < PRINCESS_SLIDEOUT_SHOWING_LEFT && currentPrincessSlideoutCR == null)
				{
					currentPrincessSlideoutCR = GAME.RunCR(ShowPrincessSlideoutCR());
				}
			}
			else
			{
				if (instance.CurPrincessSlideout_UIWidget.rightAnchor.absolute > PRINCESS_SLIDEOUT_HIDDEN_LEFT && currentPrincessSlideoutCR == null)
				{
					currentPrincessSlideoutCR = GAME.RunCR(HidePrincessSlideoutCR());
				}
			}


		}
		/// <summary>
		/// Disables the princess panel click while sliding in over 0.65 s with an overshoot curve.
		/// It clears the running-slide marker and sets the click to open the princess editor only
		/// after the slide ends.
		/// </summary>
		public static IEnumerator ShowPrincessSlideoutCR()
		{
			instance.CurPrincessBG2_TinyButton.clickCallback = null;
			SetCurrentPrincess();
			// The tweened value is cut to int for the anchor offset.
			yield return TinyCR.FloatCounter( (newVal) => { instance.CurPrincessSlideout_UIWidget.rightAnchor.absolute = (int)newVal; },
			                                  PRINCESS_SLIDEOUT_HIDDEN_LEFT,
			                                  PRINCESS_SLIDEOUT_SHOWING_LEFT,
			                                  0.65f,
			                                  TinyUI.curves.hugeOverShoot);

			currentPrincessSlideoutCR = null;
			instance.CurPrincessBG2_TinyButton.clickCallback = instance.EditPrincess;
		}

		/// <summary>
		/// Slides out over 0.3 s with the click disabled, then empties and reinitializes the
		/// princess skeleton, so the next slide-in must set a princess again. The click stays unset
		/// after hiding.
		/// </summary>
		public static IEnumerator HidePrincessSlideoutCR()
		{
			instance.CurPrincessBG2_TinyButton.clickCallback = null;
			yield return TinyCR.FloatCounter( (newVal) => { instance.CurPrincessSlideout_UIWidget.rightAnchor.absolute = (int)newVal; },
			                                  PRINCESS_SLIDEOUT_SHOWING_LEFT,
			                                  PRINCESS_SLIDEOUT_HIDDEN_LEFT,
			                                  0.3f,
			                                  TinyUI.curves.transOut);
			instance.CurPrincess_SkeletonAnimation.skeletonDataAsset = null;
			instance.CurPrincess_SkeletonAnimation.Initialize(true);
			currentPrincessSlideoutCR = null;
		}
		
		/// <summary>
		/// Per-frame upkeep: the foreground alpha follows the main screen's focus, and the progress
		/// fill rotation is reset to zero. The average mana label and badges are refreshed, and the
		/// pager ticks if one exists.
		/// </summary>
		public override void Tick(float dt)
		{
			base.Tick(dt);

			fgAlphaToggle.SetActiveState(ScreenMain.instance.hasFocus);

			currentPrincessProgress.progressFilling_Transform.localEulerAngles = Vector3.zero;
			SetAvgManaCost(avgCostVal_UILabel);
			RefreshNotifFlags();

			if (pageDisplayer != null)
				pageDisplayer.Tick();
		}
	}
}
