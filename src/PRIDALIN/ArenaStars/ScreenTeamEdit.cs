/*
 * Runs the team-editing screen: a scrollable, sortable roster of every enabled troop card, owned
 * cards first, plus a spotlight that follows the selected unit in the team scene. Awake binds the
 * component fields from a name lookup and records the roster panel's resting anchor. Init wires
 * the sort button and builds the roster, and TransInCR and TransOutCR slide the panel in and out
 * while fading it. Selection state lives partly in static flags (selectAnyMode, noneSelectedMode,
 * replaceNextSelection, selection) and partly in selectedPortrait and rosterCardDefId.
 * SelectRosterUnit, SelectAny, SelectNone and ReplaceSelectedUnit keep the roster portraits, the
 * scene units and InnerScreenTeam's slot UI in step, and Tick eases the spotlight toward targets
 * chosen from those flags each frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class ScreenTeamEdit : UIBase
	{
		//
		// AUTOGEN: START (manual code below)
		//
		// IDE-generated
		/// Instafied component.
		[System.NonSerialized]
		public BoxCollider2D SortButton_BoxCollider2D;
		/// Instafied component.
		[System.NonSerialized]
		public BoxCollider2D InfoButton_BoxCollider2D;
		/// Instafied component.
		[System.NonSerialized]
		public BoxCollider2D UseButton_BoxCollider2D;
		/// Instafied component.
		[System.NonSerialized]
		public BoxCollider2D scrollCollider_BoxCollider2D;
		/// Instafied component.
		[System.NonSerialized]
		public BoxCollider2D leftButton_BoxCollider2D;
		/// Instafied component.
		[System.NonSerialized]
		public BoxCollider2D rightButton_BoxCollider2D;
		/// Instafied component.
		[System.NonSerialized]
		public ScreenTeamEdit ScreenTeamEdit_ScreenTeamEdit;
		/// Instafied component.
		[System.NonSerialized]
		public TinyButton SortButton_TinyButton;
		/// Instafied component.
		[System.NonSerialized]
		public TinyButton InfoButton_TinyButton;
		/// Instafied component.
		[System.NonSerialized]
		public TinyButton UseButton_TinyButton;
		/// Instafied component.
		[System.NonSerialized]
		public TinyButton leftButton_TinyButton;
		/// Instafied component.
		[System.NonSerialized]
		public TinyButton rightButton_TinyButton;
		/// Instafied component.
		[System.NonSerialized]
		public TinyCenterOnChild rosterScroll_TinyCenterOnChild;
		/// Instafied component.
		[System.NonSerialized]
		public TinyLabel chooseSlot_TinyLabel;
		/// Instafied component.
		[System.NonSerialized]
		public TinyLabel avgCostLabel_TinyLabel;
		/// Instafied component.
		[System.NonSerialized]
		public TinyLabel avgCostVal_TinyLabel;
		/// Instafied component.
		[System.NonSerialized]
		public TinyLabel rosterlabel_TinyLabel;
		/// Instafied component.
		[System.NonSerialized]
		public TinyLabel totalLabel_TinyLabel;
		/// Instafied component.
		[System.NonSerialized]
		public TinyLabel sortByLabel_TinyLabel;
		/// Instafied component.
		[System.NonSerialized]
		public TinyLabel sortlabel_TinyLabel;
		/// Instafied component.
		[System.NonSerialized]
		public TinyLabel Infolabel_TinyLabel;
		/// Instafied component.
		[System.NonSerialized]
		public TinyLabel Uselabel_TinyLabel;
		/// Instafied component.
		[System.NonSerialized]
		public Transform ScreenTeamEdit_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform chooseSlot_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform CenterLight_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform DimLeft_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform DimRight_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform CenterLightHoriz_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform DimTop_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform DimBot_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform AvgCostContainer_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform avgCostLabel_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform avgCostVal_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform avgCostIcon_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform avgBacking_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform rosterBottomPanel_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform rosterContainer_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform rosterlabel_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform totalLabel_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform sortByLabel_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform SortPanel_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform SortButton_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform sortButtonInner_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform sortlabel_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform InfoButton_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform InfoButtonInner_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform Infolabel_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform UseButton_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform UseButtonInner_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform Uselabel_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform blackBackingBar_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform whiteTopBorder_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform DarkPurple_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform rosterScroll_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform scrollCollider_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform rosterGrid_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform leftButton_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public Transform rightButton_Transform;
		/// Instafied component.
		[System.NonSerialized]
		public UIDragScrollView scrollCollider_UIDragScrollView;
		/// Instafied component.
		[System.NonSerialized]
		public UIGrid rosterGrid_UIGrid;
		/// Instafied component.
		[System.NonSerialized]
		public UILabel chooseSlot_UILabel;
		/// Instafied component.
		[System.NonSerialized]
		public UILabel avgCostLabel_UILabel;
		/// Instafied component.
		[System.NonSerialized]
		public UILabel avgCostVal_UILabel;
		/// Instafied component.
		[System.NonSerialized]
		public UILabel rosterlabel_UILabel;
		/// Instafied component.
		[System.NonSerialized]
		public UILabel totalLabel_UILabel;
		/// Instafied component.
		[System.NonSerialized]
		public UILabel sortByLabel_UILabel;
		/// Instafied component.
		[System.NonSerialized]
		public UILabel sortlabel_UILabel;
		/// Instafied component.
		[System.NonSerialized]
		public UILabel Infolabel_UILabel;
		/// Instafied component.
		[System.NonSerialized]
		public UILabel Uselabel_UILabel;
		/// Instafied component.
		[System.NonSerialized]
		public UILiveEffect chooseSlot_UILiveEffect;
		/// Instafied component.
		[System.NonSerialized]
		public UIPanel ScreenTeamEdit_UIPanel;
		/// Instafied component.
		[System.NonSerialized]
		public UIPanel SortPanel_UIPanel;
		/// Instafied component.
		[System.NonSerialized]
		public UIPanel rosterScroll_UIPanel;
		/// Instafied component.
		[System.NonSerialized]
		public UIScrollView rosterScroll_UIScrollView;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite DimLeft_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite DimRight_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite DimTop_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite DimBot_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite avgCostIcon_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite avgBacking_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite rosterBottomPanel_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite SortButton_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite sortButtonInner_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite InfoButton_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite InfoButtonInner_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite UseButton_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite UseButtonInner_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite blackBackingBar_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite whiteTopBorder_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite DarkPurple_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite leftButton_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UISprite rightButton_UISprite;
		/// Instafied component.
		[System.NonSerialized]
		public UIWidget CenterLight_UIWidget;
		/// Instafied component.
		[System.NonSerialized]
		public UIWidget CenterLightHoriz_UIWidget;
		/// Instafied component.
		[System.NonSerialized]
		public UIWidget AvgCostContainer_UIWidget;
		/// Instafied component.
		[System.NonSerialized]
		public UIWidget rosterContainer_UIWidget;
		/// Instafied component.
		[System.NonSerialized]
		public UIWidget scrollCollider_UIWidget;
		/// Instafied component.
		[System.NonSerialized]
		public UIWidget rosterGrid_UIWidget;
		/// Instafied in "Awake".
		public void Awake()
		{
			// Dic fills the lookup from this.gameObject, and each Set below assigns one field from
			// the entry whose key string matches, so renaming a child object or a field also means
			// changing its key string here.
			var instafiedDic = new Dictionary<string, Component>();
			InstaFinderUtils.Dic(this.gameObject, out instafiedDic);
			InstaFinderUtils.Set(ref this.SortButton_BoxCollider2D, "SortButton_BoxCollider2D", instafiedDic);
			InstaFinderUtils.Set(ref this.InfoButton_BoxCollider2D, "InfoButton_BoxCollider2D", instafiedDic);
			InstaFinderUtils.Set(ref this.UseButton_BoxCollider2D, "UseButton_BoxCollider2D", instafiedDic);
			InstaFinderUtils.Set(ref this.scrollCollider_BoxCollider2D, "scrollCollider_BoxCollider2D", instafiedDic);
			InstaFinderUtils.Set(ref this.leftButton_BoxCollider2D, "leftButton_BoxCollider2D", instafiedDic);
			InstaFinderUtils.Set(ref this.rightButton_BoxCollider2D, "rightButton_BoxCollider2D", instafiedDic);
			InstaFinderUtils.Set(ref this.ScreenTeamEdit_ScreenTeamEdit, "ScreenTeamEdit_ScreenTeamEdit", instafiedDic);
			InstaFinderUtils.Set(ref this.SortButton_TinyButton, "SortButton_TinyButton", instafiedDic);
			InstaFinderUtils.Set(ref this.InfoButton_TinyButton, "InfoButton_TinyButton", instafiedDic);
			InstaFinderUtils.Set(ref this.UseButton_TinyButton, "UseButton_TinyButton", instafiedDic);
			InstaFinderUtils.Set(ref this.leftButton_TinyButton, "leftButton_TinyButton", instafiedDic);
			InstaFinderUtils.Set(ref this.rightButton_TinyButton, "rightButton_TinyButton", instafiedDic);
			InstaFinderUtils.Set(ref this.rosterScroll_TinyCenterOnChild, "rosterScroll_TinyCenterOnChild", instafiedDic);
			InstaFinderUtils.Set(ref this.chooseSlot_TinyLabel, "chooseSlot_TinyLabel", instafiedDic);
			InstaFinderUtils.Set(ref this.avgCostLabel_TinyLabel, "avgCostLabel_TinyLabel", instafiedDic);
			InstaFinderUtils.Set(ref this.avgCostVal_TinyLabel, "avgCostVal_TinyLabel", instafiedDic);
			InstaFinderUtils.Set(ref this.rosterlabel_TinyLabel, "rosterlabel_TinyLabel", instafiedDic);
			InstaFinderUtils.Set(ref this.totalLabel_TinyLabel, "totalLabel_TinyLabel", instafiedDic);
			InstaFinderUtils.Set(ref this.sortByLabel_TinyLabel, "sortByLabel_TinyLabel", instafiedDic);
			InstaFinderUtils.Set(ref this.sortlabel_TinyLabel, "sortlabel_TinyLabel", instafiedDic);
			InstaFinderUtils.Set(ref this.Infolabel_TinyLabel, "Infolabel_TinyLabel", instafiedDic);
			InstaFinderUtils.Set(ref this.Uselabel_TinyLabel, "Uselabel_TinyLabel", instafiedDic);
			InstaFinderUtils.Set(ref this.ScreenTeamEdit_Transform, "ScreenTeamEdit_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.chooseSlot_Transform, "chooseSlot_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.CenterLight_Transform, "CenterLight_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.DimLeft_Transform, "DimLeft_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.DimRight_Transform, "DimRight_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.CenterLightHoriz_Transform, "CenterLightHoriz_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.DimTop_Transform, "DimTop_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.DimBot_Transform, "DimBot_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.AvgCostContainer_Transform, "AvgCostContainer_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.avgCostLabel_Transform, "avgCostLabel_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.avgCostVal_Transform, "avgCostVal_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.avgCostIcon_Transform, "avgCostIcon_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.avgBacking_Transform, "avgBacking_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.rosterBottomPanel_Transform, "rosterBottomPanel_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.rosterContainer_Transform, "rosterContainer_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.rosterlabel_Transform, "rosterlabel_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.totalLabel_Transform, "totalLabel_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.sortByLabel_Transform, "sortByLabel_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.SortPanel_Transform, "SortPanel_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.SortButton_Transform, "SortButton_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.sortButtonInner_Transform, "sortButtonInner_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.sortlabel_Transform, "sortlabel_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.InfoButton_Transform, "InfoButton_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.InfoButtonInner_Transform, "InfoButtonInner_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.Infolabel_Transform, "Infolabel_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.UseButton_Transform, "UseButton_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.UseButtonInner_Transform, "UseButtonInner_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.Uselabel_Transform, "Uselabel_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.blackBackingBar_Transform, "blackBackingBar_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.whiteTopBorder_Transform, "whiteTopBorder_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.DarkPurple_Transform, "DarkPurple_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.rosterScroll_Transform, "rosterScroll_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.scrollCollider_Transform, "scrollCollider_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.rosterGrid_Transform, "rosterGrid_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.leftButton_Transform, "leftButton_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.rightButton_Transform, "rightButton_Transform", instafiedDic);
			InstaFinderUtils.Set(ref this.scrollCollider_UIDragScrollView, "scrollCollider_UIDragScrollView", instafiedDic);
			InstaFinderUtils.Set(ref this.rosterGrid_UIGrid, "rosterGrid_UIGrid", instafiedDic);
			InstaFinderUtils.Set(ref this.chooseSlot_UILabel, "chooseSlot_UILabel", instafiedDic);
			InstaFinderUtils.Set(ref this.avgCostLabel_UILabel, "avgCostLabel_UILabel", instafiedDic);
			InstaFinderUtils.Set(ref this.avgCostVal_UILabel, "avgCostVal_UILabel", instafiedDic);
			InstaFinderUtils.Set(ref this.rosterlabel_UILabel, "rosterlabel_UILabel", instafiedDic);
			InstaFinderUtils.Set(ref this.totalLabel_UILabel, "totalLabel_UILabel", instafiedDic);
			InstaFinderUtils.Set(ref this.sortByLabel_UILabel, "sortByLabel_UILabel", instafiedDic);
			InstaFinderUtils.Set(ref this.sortlabel_UILabel, "sortlabel_UILabel", instafiedDic);
			InstaFinderUtils.Set(ref this.Infolabel_UILabel, "Infolabel_UILabel", instafiedDic);
			InstaFinderUtils.Set(ref this.Uselabel_UILabel, "Uselabel_UILabel", instafiedDic);
			InstaFinderUtils.Set(ref this.chooseSlot_UILiveEffect, "chooseSlot_UILiveEffect", instafiedDic);
			InstaFinderUtils.Set(ref this.ScreenTeamEdit_UIPanel, "ScreenTeamEdit_UIPanel", instafiedDic);
			InstaFinderUtils.Set(ref this.SortPanel_UIPanel, "SortPanel_UIPanel", instafiedDic);
			InstaFinderUtils.Set(ref this.rosterScroll_UIPanel, "rosterScroll_UIPanel", instafiedDic);
			InstaFinderUtils.Set(ref this.rosterScroll_UIScrollView, "rosterScroll_UIScrollView", instafiedDic);
			InstaFinderUtils.Set(ref this.DimLeft_UISprite, "DimLeft_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.DimRight_UISprite, "DimRight_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.DimTop_UISprite, "DimTop_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.DimBot_UISprite, "DimBot_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.avgCostIcon_UISprite, "avgCostIcon_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.avgBacking_UISprite, "avgBacking_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.rosterBottomPanel_UISprite, "rosterBottomPanel_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.SortButton_UISprite, "SortButton_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.sortButtonInner_UISprite, "sortButtonInner_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.InfoButton_UISprite, "InfoButton_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.InfoButtonInner_UISprite, "InfoButtonInner_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.UseButton_UISprite, "UseButton_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.UseButtonInner_UISprite, "UseButtonInner_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.blackBackingBar_UISprite, "blackBackingBar_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.whiteTopBorder_UISprite, "whiteTopBorder_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.DarkPurple_UISprite, "DarkPurple_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.leftButton_UISprite, "leftButton_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.rightButton_UISprite, "rightButton_UISprite", instafiedDic);
			InstaFinderUtils.Set(ref this.CenterLight_UIWidget, "CenterLight_UIWidget", instafiedDic);
			InstaFinderUtils.Set(ref this.CenterLightHoriz_UIWidget, "CenterLightHoriz_UIWidget", instafiedDic);
			InstaFinderUtils.Set(ref this.AvgCostContainer_UIWidget, "AvgCostContainer_UIWidget", instafiedDic);
			InstaFinderUtils.Set(ref this.rosterContainer_UIWidget, "rosterContainer_UIWidget", instafiedDic);
			InstaFinderUtils.Set(ref this.scrollCollider_UIWidget, "scrollCollider_UIWidget", instafiedDic);
			InstaFinderUtils.Set(ref this.rosterGrid_UIWidget, "rosterGrid_UIWidget", instafiedDic);
			// Static handle to this screen; if more than one instance wakes, the last one to run
			// Awake is the one stored.
			instance = this;
			// This must come after the Set calls, because rosterBottomPanel_UISprite is only
			// assigned there. It records the panel's authored top anchor as the resting value that
			// TransInCR slides to and TransOutCR slides back from.
			finalAnchor = rosterBottomPanel_UISprite.topAnchor.absolute;
		}
		//
		// AUTOGEN: END (manual code below)
		//

		public static bool snapToFarLeftAndHaveNothingSelected = false;
		/// <summary>
		/// True while the player is picking any team slot, either after pressing Use on a portrait
		/// or otherwise; Tick then widens the spotlight and shows the choose-slot prompt.
		/// </summary>
		public static bool selectAnyMode = false;
		/// <summary>
		/// True after SelectNone. Tick then centres the spotlight on this screen instead of on a
		/// scene unit. SelectAny(true) and TransInCR clear it again.
		/// </summary>
		public static bool noneSelectedMode = false;
		/// <summary>
		/// Set by OnUseClick after SelectAny(true), because SelectAny resets this flag on every
		/// call; the two statics carry the card waiting to be placed.
		/// </summary>
		public static bool replaceNextSelection = false;
		public static int replaceNextSelectionDefId = 0;

		/// <summary>
		/// Anchor value the roster bottom panel starts from when sliding in and returns to when
		/// sliding out.
		/// </summary>
		public float startAnchor = 10;
		/// <summary>
		/// Duration handed to TinyCR.FloatCounter for both the slide-in and slide-out of the bottom
		/// panel.
		/// </summary>
		public float rosterSlideoutTime = 0.5f;
		/// <summary>
		/// Smoothing parameter passed to every SmoothTo call in Tick for the spotlight's position,
		/// width and height.
		/// </summary>
		public float selectionSmoothingTime = 5;
		public float selectionRaiseAmount = 40;
		public float selectionWidthAll;
		public float selectionWidthAllPad = 40;
		public int rosterWidth = 6;
		public float displaySpacing = 1.85f;
		/// <summary>
		/// Current roster order. ChangeSortMethod cycles it, and SetCurrentRoster reads it to
		/// choose the ordering and the sort label text.
		/// </summary>
		private eRosterSorting _rosterSortMethod = eRosterSorting.Mana;
		/// <summary>
		/// Portraits currently spawned under rosterGrid_Transform, in the same order as
		/// finalCardDefs. SetCurrentRoster cleans them up and rebuilds them, while
		/// RefreshCurrentRoster updates them in place by index.
		/// </summary>
		private List<CmpUnitRosterPortrait> _rosterPortraits = new List<CmpUnitRosterPortrait>();
		/// <summary>
		/// Overwritten in Awake with the panel's authored anchor, so the value set here is only a
		/// placeholder until then.
		/// </summary>
		public float finalAnchor = 0;
		/// <summary>
		/// Scene unit the spotlight follows when neither select-any nor none-selected mode is on.
		/// It is set in SetCurrentSceneSelectedUnit and is static, so it outlives this screen
		/// instance.
		/// </summary>
		public static SceneProp selection;

		//Select Any
		public const float SELECTION_WIDTH_ONE = 200f;
		/// <summary>
		/// Height of the horizontal spotlight band in select-any mode; in every other mode the band
		/// spans the full screen height.
		/// </summary>
		public const float SELECT_ANY_HEIGHT = 200f;
		/// <summary>
		/// Velocity states for the three SmoothTo calls in Tick. They are fields so each frame
		/// carries on from the last frame's motion.
		/// </summary>
		[System.NonSerialized]
		public float selectionXV = 0;
		[System.NonSerialized]
		public float widthV = 0;
		[System.NonSerialized]
		public float heightV = 0;
		/// <summary>
		/// Spotlight values as of the last Tick. Init seeds the X value from this screen's position
		/// so the first frame does not sweep in from zero.
		/// </summary>
		[System.NonSerialized]
		private float _currentSelectionX;
		[System.NonSerialized]
		private float _currentLightWidth;
		[System.NonSerialized]
		private float _currentLightHeight;
		public CmpUnitRosterPortrait selectedPortrait = null;
		/// <summary>
		/// Def ids of owned cards, rebuilt in SetCurrentRoster and used by the sorts so owned cards
		/// are listed before unowned ones.
		/// </summary>
		private HashSet<int> _ownedCards = new HashSet<int>();
		/// <summary>
		/// Level per card def id, with 0 for cards the player does not own, read by the Level sort.
		/// </summary>
		private Dictionary<int, int> _cardLevels = new Dictionary<int, int>();

		/// <summary>
		/// Enabled troop cards in the current sort order; index i here matches _rosterPortraits[i].
		/// </summary>
		public List<CardDef> finalCardDefs;
		/// <summary>
		/// Card def id last passed to SelectRosterUnit; Show and ReplaceSelectedUnit reselect it
		/// after they refresh the roster.
		/// </summary>
		public int rosterCardDefId;

		public static ScreenTeamEdit instance;

		public OverlayElementType prevMask;

		/// <summary>
		/// Closing with escape is turned off here and turned back on only at the end of TransInCR,
		/// so the screen can't be closed halfway through its entrance.
		/// </summary>
		public override void Init()
		{
			base.Init();
			SortButton_TinyButton.clickCallback = ChangeSortMethod;
			SetCurrentRoster(_rosterSortMethod);
			// Full screen width minus the padding; for example, a 1280-wide UI with the default
			// pad of 40 gives 1240.
			selectionWidthAll = TinyUI.cachedSize.x - selectionWidthAllPad;
			chooseSlot_Transform.SetActive(false);
			closeWithEscape = false;

			_currentSelectionX = transform.position.x;
			CenterLight_Transform.SetX(_currentSelectionX);
		}

		/// <summary>
		/// Runs every frame. It ticks the scene display units and the portraits, refreshes the
		/// average mana label, and eases the two spotlight strips toward their targets.
		/// </summary>
		public override void Tick(float dt)
		{
			base.Tick(dt);

			var finalPos = new Vector3();
			ScreenMain.currentDisplayUnits.RunFuncOnAll(unit => unit.Tick(dt));
			InnerScreenTeam.SetAvgManaCost(avgCostVal_UILabel);
			// The spotlight centres on this screen in select-any mode, in none-selected mode, or
			// when no scene unit is selected. Otherwise it follows the selected unit's world
			// position, converted into UI space.
			if (selectAnyMode || noneSelectedMode || selection == null)
			{
				finalPos = transform.position;
			}
			else
			{
				finalPos = TinyUI.WorldToUI(selection.transform.position);
			}

			chooseSlot_Transform.SetActive(selectAnyMode);
			_currentSelectionX = _currentSelectionX.SmoothTo(finalPos.x, ref selectionXV, selectionSmoothingTime);
			CenterLight_Transform.position = CenterLight_Transform.position.SetX(_currentSelectionX);
			// The horizontal band follows the Y of the first team slot's selector, so it needs
			// displayUnitsUI to hold at least one entry.
			var newLightY = InnerScreenTeam.instance.displayUnitsUI[0].selector_Transform.position.y;
			CenterLightHoriz_Transform.position = CenterLightHoriz_Transform.position.SetY(newLightY);

			// The vertical strip is nearly full width (screen width minus 100, so 1180 on a
			// 1280-wide UI) in select-any or none-selected mode. Otherwise it narrows to
			// SELECTION_WIDTH_ONE around the one selected unit.
			var finalLightWitdh = selectAnyMode || noneSelectedMode ? TinyUI.cachedSize.x - 100f : SELECTION_WIDTH_ONE;
			var finalLightHeight = selectAnyMode ? SELECT_ANY_HEIGHT : TinyUI.cachedSize.y;
			var curWidth = CenterLight_UIWidget.width;
			var curHeight = CenterLightHoriz_UIWidget.height;
			_currentLightWidth = curWidth.SmoothTo(finalLightWitdh, ref widthV, selectionSmoothingTime);
			// The strips get 20 extra units on their long side so they overrun the screen edges.
			// The casts to int drop the fractional part of each smoothed size.
			CenterLight_UIWidget.SetDimensions((int)_currentLightWidth, (int) TinyUI.cachedSize.y + 20);
			_currentLightHeight = curHeight.SmoothTo(finalLightHeight, ref heightV, selectionSmoothingTime);
			CenterLightHoriz_UIWidget.SetDimensions((int)TinyUI.cachedSize.x + 20, (int)_currentLightHeight);

			for (int i = 0; i < _rosterPortraits.Count; i++)
			{
				_rosterPortraits[i].Tick(dt);
			}
		}

		public override bool CanCloseWithEscape()
		{
			// During the first-chest-open tutorial step, escape is refused no matter what the base
			// class would allow.
			if (TutorialManager.InFirstChestOpen)
			{
				return false;
			}
			return base.CanCloseWithEscape();
		}

		public override void Cleanup()
		{
			base.Cleanup();
		}

		public override void OnGainFocus()
		{
			base.OnGainFocus();
			// Main-screen scrolling is turned off while this screen has focus. TransOutCR turns it
			// back on at the end of its fade-out.
			ScreenMain.instance.SetFocus(true);
			ScreenMain.instance.EnableScrolling(false);
		}

		public override void OnScreenSizeChange()
		{
			base.OnScreenSizeChange();
			// The roster rebuild after a resize is pushed back by a tiny delay instead of running
			// inline. It uses the current sort method.
			MonoBehaviorUtility.DelayedFunction(() => { SetCurrentRoster(_rosterSortMethod); }, 0.001f);
		}

		/// <summary>
		/// The content argument is ignored. The team display is force-refreshed, and the collected
		/// label is filled in. For example, owning 12 of 40 enabled troop cards replaces {VALUE}
		/// with "12/40".
		/// </summary>
		public override void SetContent(object content = null)
		{
			RefreshTeamDisplay(PlayerManager.playerData.teamId, true);
			var unitsForThisScreen = TinyDefinition.GetDefs<CardDef>().Where(x => x.enabled && x.cardType == eCardType.Troop).ToList();
			var totalCount = unitsForThisScreen.Count;
			var ownedCount = 0;
			for (int i = 0; i < unitsForThisScreen.Count; i++)
			{
				// A card counts as owned when PlayerManager.cards has an instance for its def id.
				var card = PlayerManager.cards.GetInst(unitsForThisScreen[i].id);
				if (card != null) ownedCount++;
			}
			var totalText = TinyLoc.GetText("generic_collected");
			totalText = totalText.Replace("{VALUE}",ownedCount+"/"+totalCount);
			totalLabel_UILabel.text = totalText;
		}

		// Sort our existing units.
		public void SetCurrentRoster(eRosterSorting sortingMethod)
		{
			var allCards = TinyDefinition.GetDefs<CardDef>().Where(c => c.enabled && c.cardType == eCardType.Troop).ToList();
			finalCardDefs = new List<CardDef>();
			_ownedCards.Clear();
			_cardLevels.Clear();

			// Each enabled troop def is added once. Because _cardLevels.Add throws on a repeated
			// key, def ids must be unique here.
			allCards.RunFuncOnAll(c =>
			{
				var owned = PlayerManager.cards.GetInst(c.id);
				if (owned != null)
				{
					_ownedCards.Add(owned.cardDefId);
					_cardLevels.Add(owned.cardDefId, owned.level);
				}
				else
				{
					_cardLevels.Add(c.id, 0);
				}
				finalCardDefs.Add(c);
			});
			// The sort label's localisation key is built from the enum's integer value, so each
			// sort mode needs a matching ui_roster_sort_ entry.
			sortlabel_UILabel.text = TinyLoc.GetText("ui_roster_sort_" + ((int)_rosterSortMethod));
			// Every ordering starts with OrderBy on "not owned", and false sorts before true, so
			// owned cards come first. Example for Mana: owned A (cost 3), owned B (cost 2) and
			// unowned C (cost 1) come out as B, A, C. Rarity and then id break ties.
			switch (_rosterSortMethod)
			{
				case eRosterSorting.Mana:
					finalCardDefs = finalCardDefs.OrderBy(d => !_ownedCards.Contains(d.id)).ThenBy(d => d.manaCost).ThenBy(d => d.rarity).ThenBy(d => d.id).ToList();
					break;
				case eRosterSorting.Rarity:
					finalCardDefs = finalCardDefs.OrderBy(d => !_ownedCards.Contains(d.id)).ThenBy(d => d.rarity).ThenBy(d => d.id).ToList();
					break;
				case eRosterSorting.Level:
					// Level order is highest first within the owned group; unowned cards all have
					// level 0 and fall back to rarity and id.
					finalCardDefs = finalCardDefs.OrderBy(d => !_ownedCards.Contains(d.id)).ThenByDescending(d => _cardLevels[d.id]).ThenBy(d => d.rarity).ThenBy(d => d.id).ToList();
					break;
			}
			// The old portraits are cleaned up before the scroll view's BeforePopulate and the new
			// spawns, and AfterPopulate runs only after every portrait exists.
			TinyCmp.CleanupTinyCmpList(_rosterPortraits);
			rosterScroll_UIScrollView.BeforePopulate(scrollCollider_UIWidget, scrollCollider_BoxCollider2D);

			// The selected def id is read before the loop, because the portrait it belongs to is
			// being replaced; -1 means nothing was selected.
			var previouslySelectedId = selectedPortrait != null ? selectedPortrait.fighterDef.id : -1;
			for (int i = 0; i < finalCardDefs.Count; i++)
			{
				var fighter = finalCardDefs[i];
				var inst = PlayerManager.cards.GetInst(fighter.id);
				var unit = CmpUnitRosterPortrait.Spawn(rosterGrid_Transform);

				// Copying the id into a local inside the loop body gives each upgrade-button
				// lambda its own value instead of one shared variable.
				var unitDefId = fighter.id;
				unit.SetContent(fighter, inst, OnClickRosterUnit, OnUseClick, ValidSelection, false, () => { return hasFocus;}, true, true);
				unit.SetUpgradeButton(() => { Show(); }, () => { SelectRosterUnit(unitDefId);});
				
				// Sets the sibling order to match the sorted list so the grid lays portraits out
				// in sort order.
				unit.transform.SetSiblingIndex(i);
				_rosterPortraits.Add(unit);

				// Keep the selection on the respawned portrait.
				if (unitDefId == previouslySelectedId)
				{
					selectedPortrait = unit;
				}
			}
			rosterScroll_UIScrollView.AfterPopulate(rosterGrid_UIGrid, scrollCollider_UIWidget, scrollCollider_BoxCollider2D);
			// Assumes at least one enabled troop card, since it indexes the first portrait.
			rosterScroll_TinyCenterOnChild.InstaCenterOn(_rosterPortraits[0].transform);
		}

		/// <summary>
		/// Clears every selection: scene units are unselected and unhighlighted, the team slot
		/// index becomes -1, and the team slot UI is deselected. ReplaceSelectedUnit(-1) then
		/// refreshes without writing to the team or saving.
		/// </summary>
		public void SelectNone()
		{
			// SelectAny(false) runs first and may reselect a scene unit from selectedPortrait; the
			// loops below undo that and set noneSelectedMode.
			SelectAny(false);
			noneSelectedMode = true;
			for (int u = 0; u < ScreenMain.currentDisplayUnits.Count; u++)
			{
				var unit = ScreenMain.currentDisplayUnits[u];
				unit.SetSelected(false);
				unit.UseHighlight(false);
			}
			InnerScreenTeam.instance.selectedUnit = -1;
			ReplaceSelectedUnit(-1);

			for (int i = 0; i < InnerScreenTeam.instance.displayUnitsUI.Count; i++)
			{
				var unit = InnerScreenTeam.instance.displayUnitsUI[i];
				unit.SetSelected(false);
			}
		}

		/// <summary>
		/// Every call clears replaceNextSelection, whichever way it switches. Turning the mode on
		/// highlights all scene units and clears selections, while turning it off restores the
		/// scene selection from selectedPortrait.
		/// </summary>
		public void SelectAny(bool enable)
		{
			selectAnyMode = enable;
			replaceNextSelection = false;

			if (selectAnyMode)
			{
				noneSelectedMode = false;
				for (int u = 0; u < ScreenMain.currentDisplayUnits.Count; u++)
				{
					var unit = ScreenMain.currentDisplayUnits[u];
					unit.SetSelected(false);
					unit.UseHighlight(true);
				}

				// Set Team UI to deselected.
				for (int i = 0; i < InnerScreenTeam.instance.displayUnitsUI.Count; i++)
				{
					var unit = InnerScreenTeam.instance.displayUnitsUI[i];
					unit.SetSelected(false);
				}
			}
			else
			{
				SetCurrentSceneSelectedUnit();
			}
		}

		/// <summary>
		/// Selects the scene unit whose card matches the selected portrait's card and makes it the
		/// spotlight target. If no portrait or card instance is selected, every unit is unselected
		/// and selection keeps its previous value.
		/// </summary>
		private void SetCurrentSceneSelectedUnit()
		{
			for (int u = 0; u < ScreenMain.currentDisplayUnits.Count; u++)
			{
				var unit = ScreenMain.currentDisplayUnits[u];
				bool select = selectedPortrait != null && selectedPortrait.cardInst != null ? (unit.cardDefId == selectedPortrait.cardInst.cardDefId) : false;
				unit.SetSelected(select);
				unit.UseHighlight(false);
				if (select)
				{
					selection = unit;
					for (int i = 0; i < InnerScreenTeam.instance.displayUnitsUI.Count; i++)
					{
						var teamUnit = InnerScreenTeam.instance.displayUnitsUI[i];
						// Team slot UI selection follows InnerScreenTeam's selectedUnit index
						// rather than the card id.
						teamUnit.SetSelected(teamUnit.rosterId == InnerScreenTeam.instance.selectedUnit);
					}
				}
			}
		}

		/// <summary>
		/// Rebinds each existing portrait to its def and current card instance without respawning.
		/// This relies on _rosterPortraits and finalCardDefs having the same count and order, as
		/// SetCurrentRoster leaves them.
		/// </summary>
		public void RefreshCurrentRoster()
		{
			for (int i = 0; i < finalCardDefs.Count; i++)
			{
				var cardDef = finalCardDefs[i];
				var inst = PlayerManager.cards.GetInst(cardDef.id);
				var portrait = _rosterPortraits[i];
				portrait.SetContent(cardDef, inst, OnClickRosterUnit, OnUseClick, ValidSelection, false, () => { return hasFocus; }, true, true);

				portrait.transform.GoodOldDoubleToggle();

				portrait.SetUpgradeButton(() => { Show(); }, () => { SelectRosterUnit(cardDef.id); });
			}
		}

		/// <summary>
		/// A roster click selects the card. If the screen was waiting for a slot pick, that mode is
		/// left, so a click on the roster cancels it.
		/// </summary>
		public void OnClickRosterUnit(int unitDefId)
		{
			SelectRosterUnit(unitDefId);
			if (selectAnyMode)
			{
				SelectAny(false);
			}
		}

		public void ChangeSortMethod()
		{
			_rosterSortMethod++;
			// Wraps after the last sort mode back to the first, Mana.
			if (_rosterSortMethod >= eRosterSorting.Count)
			{
				_rosterSortMethod = eRosterSorting.Mana;
			}
			SetCurrentRoster(_rosterSortMethod);
			// After a re-sort, every selection is cleared through SelectNone.
			SelectNone();
		}

		private void RefreshTeamDisplay(int teamIndex, bool force = false)
		{
			InnerScreenTeam.instance.RefreshTeamDisplay(teamIndex, force);
		}

		public void SetTeamDisplay(int teamIndex)
		{
			RefreshTeamDisplay(teamIndex);
		}

		/// <summary>
		/// Marks the portrait whose owned card matches cardDefId and retargets the Use and Info
		/// buttons at it. Portraits with no card instance, meaning unowned cards, are always
		/// deselected, so an unowned card can never become selectedPortrait.
		/// </summary>
		public void SelectRosterUnit(int cardDefId)
		{
			rosterCardDefId = cardDefId;
			for (int i = 0; i < _rosterPortraits.Count; i++)
			{
				var portrait = _rosterPortraits[i];
				if (portrait.cardInst != null)
				{
					var selected = portrait.cardInst.cardDefId == cardDefId;
					portrait.SetSelected(selected);
					if (selected)
					{
						selectedPortrait = portrait;
						// The Use callback calls the portrait's UseClick and then reselects the
						// same id, so the buttons are bound again afterwards.
						UseButton_TinyButton.clickCallback = ()=>
						{
							selectedPortrait.UseClick();
							SelectRosterUnit(cardDefId);
						};
						UseButton_TinyButton.EnableButton(selectedPortrait.valid);
						UseButtonInner_UISprite.color = selectedPortrait.valid ? Colors.activeGreen : Colors.notActiveGreen;
						SetInfoButton();
						// Only when the portrait's in-use label is visible in the hierarchy is the
						// scene selection synced to this card.
						if (portrait.InUseLabel_Transform.gameObject.activeInHierarchy)
						{
							SetCurrentSceneSelectedUnit();
						}
					}
				}
				else
				{
					// Deselect
					portrait.SetSelected(false);
				}
			}
		}

		public void SetInfoButton()
		{
			// The old callback is cleared first, so with no selected portrait the Info button does
			// nothing rather than opening details for an earlier card.
			InfoButton_TinyButton.clickCallback = null;
			if (selectedPortrait != null)
			{
				InfoButton_TinyButton.clickCallback = () =>
				{
					// Finds the scene prop showing the selected card. If the card isn't on
					// display, foundProp stays null and the popup gets a null sceneProp.
					SceneProp foundProp = null;
					ScreenMain.currentDisplayUnits.RunFuncOnAll(prop => {
						if (prop.cardDefId == selectedPortrait.cardInst.cardDefId)
						{
							foundProp = prop;
						}
					},
						p => foundProp != null);

					TinyUI.Queue<PopupUnitDetails>(true,new PopupUnitDetailsRequest()
					{
						card = selectedPortrait.cardInst,
						sceneProp = foundProp,
						onLevelUpCallback = () =>
						{
							// After a level-up in the details popup, Show runs so the roster
							// portraits and selection pick up the new level.
							Show();
						}
					});
				};
			}
		}

		public void SetUseButton()
		{
		}

		public bool ValidSelection(int newSelection)
		{
			var alreadyInTeam = false;
			// Linear scan over the equipped card def ids of the current team.
			var currentTeam = InnerScreenTeam.teamInst.EquippedCardsDefIds();
			for (int i = 0; i < currentTeam.Count; i++)
			{
				var cardId = currentTeam[i];
				if (cardId == newSelection)
				{
					alreadyInTeam = true;
					break;
				}
			}

			// alreadyInTeam is true when the card is already equipped, so the method returns true only for
			// cards not yet in the team.
			return !alreadyInTeam;
		}

		public void OnUseClick(int defId)
		{
			// Enter Select Any Mode
			// replace a unit with the card that was clicked on.
			SelectAny(true);
			// These two assignments must stay after SelectAny(true), because that call sets
			// replaceNextSelection back to false.
			replaceNextSelection = true;
			replaceNextSelectionDefId = defId;
		}

		/// <summary>
		/// Writes newSelection into the equipped list at the selected slot index, then refreshes
		/// the team display and the roster selection. For example, with slot 2 selected and
		/// newSelection 17, entry 2 becomes 17 and the team is saved. With newSelection -1, or with
		/// no slot selected (-1), nothing is written.
		/// </summary>
		public void ReplaceSelectedUnit(int newSelection)
		{
			var currentSelection = InnerScreenTeam.instance.selectedUnit;
			if (currentSelection != -1)
			{
				InnerScreenTeam.teamInst.EquippedCardsDefIds()[currentSelection] = newSelection;
			}
			RefreshTeamDisplay(PlayerManager.playerData.teamId, true);
			SelectRosterUnit(rosterCardDefId);
			InnerScreenTeam.instance.UpdateDisplayUnitSelection(currentSelection);
			if (newSelection != -1)
			{
				//Only save if changed.
				ArenaStars.SaveCurrentTeam();
			}
		}

		public void ClickLeft()
		{
			// The neighbouring team index is passed on without a bounds check here.
			RefreshTeamDisplay(PlayerManager.playerData.teamId - 1, true);
		}

		public void ClickRight()
		{
			RefreshTeamDisplay(PlayerManager.playerData.teamId + 1, true);
		}

		public void Hide()
		{
			GAME.RunCR(HideCR());
		}

		/// <summary>
		/// Starts the fade-in coroutine, then refreshes and reselects at once. ShowCR refreshes the
		/// roster again after its panel fade finishes.
		/// </summary>
		public void Show()
		{
			GAME.RunCR(ShowCR());
			RefreshCurrentRoster();
			SelectRosterUnit(rosterCardDefId);
			InnerScreenTeam.instance.EditTeamFighters();
		}

		/// <summary>
		/// Focus is dropped before the panel fade-out is awaited. The portrait fades are then
		/// started one per portrait, and HideCR does not wait for them.
		/// </summary>
		public IEnumerator HideCR()
		{
			SetFocus(false);
			yield return FadeOutCR(ScreenTeamEdit_UIPanel, 0f);
			for (int i = 0; i < _rosterPortraits.Count; i++)
			{
				var roster = _rosterPortraits[i];
				GAME.RunCR(FadeOutCR(roster.CmpUnitRosterPortrait_UIWidget, 1f));
			}
		}

		public IEnumerator ShowCR()
		{
			SetFocus(true);
			yield return FadeInCR(ScreenTeamEdit_UIPanel, 1f);
			RefreshCurrentRoster();
			for (int i = 0; i < _rosterPortraits.Count; i++)
			{
				var roster = _rosterPortraits[i];
				GAME.RunCR(FadeInCR(roster.CmpUnitRosterPortrait_UIWidget, 1f));
			}
		}


		/// <summary>
		/// Unity message. When the application regains focus, card data is rebound to the portraits
		/// and each portrait fade is restarted.
		/// </summary>
		private void OnApplicationFocus(bool focus)
		{
			if (focus)
			{
				RefreshCurrentRoster();
				for (int i = 0; i < _rosterPortraits.Count; i++)
				{
					var roster = _rosterPortraits[i];
					GAME.RunCR(FadeInCR(roster.CmpUnitRosterPortrait_UIWidget, 1f));
				}
			}
		}

		public override IEnumerator TransInCR()
		{
			ScreenMain.ShowNavButtons(false);
			// The panel is hidden before waiting a frame, so the roster is not shown half-built.
			ScreenTeamEdit_UIPanel.alpha = 0;
			yield return new WaitForEndOfFrame();
			// This has to happen after this screen is enabled and cached positions are computed,
			SetCurrentRoster(_rosterSortMethod);

			// The bottom panel slide runs as its own coroutine, from startAnchor up to finalAnchor
			// over rosterSlideoutTime, at the same time as the fade below.
			StartCoroutine(TinyCR.FloatCounter((newVal) =>
			{
				rosterBottomPanel_UISprite.topAnchor.absolute = (int)newVal;
				rosterBottomPanel_UISprite.SetDirty();
			}, startAnchor, finalAnchor, rosterSlideoutTime, TinyUI.curves.transIn, 0, () =>
			{

			}));

			// If a scene unit is still selected from an earlier visit, its card is selected in the
			// roster, and the scroll centres on its portrait when one was found.
			if (selection != null)
			{
				OnClickRosterUnit(selection.cardDefId);

				if (selectedPortrait != null)
				{
					noneSelectedMode = false;
					rosterScroll_TinyCenterOnChild.InstaCenterOn(selectedPortrait.transform);
				}
			}
			else
			{
				rosterScroll_TinyCenterOnChild.InstaCenterOn(_rosterPortraits[0].transform);
			}

			yield return FadeInCR(ScreenTeamEdit_UIPanel, 1f);
			// Escape closing is allowed only once the fade-in has finished.
			closeWithEscape = true;
		}

		public static int selectDefIdWhenFinallyTransitionedIn = -1;

		public override IEnumerator TransOutCR()
		{
			// The team view centres on the whole team while the roster panel slides back down from
			// finalAnchor to startAnchor.
			InnerScreenTeam.instance.CenterOnEntire();

			StartCoroutine(TinyCR.FloatCounter((newVal) =>
			{
				rosterBottomPanel_UISprite.topAnchor.absolute = (int)newVal;
				rosterBottomPanel_UISprite.SetDirty();
			}, finalAnchor, startAnchor, rosterSlideoutTime, TinyUI.curves.transOut, 0, null));
			yield return FadeOutCR(ScreenTeamEdit_UIPanel, 0f);
			// Scrolling on the main screen is turned back on only after the fade-out has finished,
			// reversing OnGainFocus.
			ScreenMain.instance.EnableScrolling(true);
		}
	}
}
