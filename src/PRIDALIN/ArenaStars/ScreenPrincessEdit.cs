/*
 * Runs the princess edit screen, which has three parts: a roster of every enabled hero card, a
 * stats view, and a customize view. The stats view shows four attribute bars, the abilities used
 * from the UI and the lore text of the princess on view; the customize view shows skin and color
 * slots. Awake binds named child components into fields and sets the static instance; Init then
 * spawns the roster and the four attribute rows that SetCurrentPrincessVisualAndStats fills by
 * index, so Init must come before any refresh. SetState fades between the stats and customize
 * groups, one coroutine at a time, and the edit button flips between the two. An upgrade goes from
 * TryUpgrade to OnHeroUpgraded, which hides this screen and opens the level-up screen with values
 * computed before the upgrade; closing that screen calls Show, which recomputes everything. A demo
 * mode displays a princess the player does not own, and TransOutCR restores the player's own
 * princess when the screen leaves.
 */
namespace PRIDALIN.ArenaStars {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	public class ScreenPrincessEdit : UIBase {
		/// <summary>
		/// The NonSerialized component fields from here down to Center_UIWidget are filled in Awake
		/// from a lookup keyed by strings such as "scrollCollider_BoxCollider2D". The string key,
		/// not the field name, decides which component lands in each field, so a renamed scene
		/// object needs its key changed too.
		/// </summary>
		[NonSerialized] public BoxCollider2D scrollCollider_BoxCollider2D;
		[NonSerialized] public BoxCollider2D SkinsButton_BoxCollider2D;
		[NonSerialized] public BoxCollider2D SkinsScrollCollider_BoxCollider2D;
		[NonSerialized] public BoxCollider2D ColorScrollCollider_BoxCollider2D;
		[NonSerialized] public ScreenPrincessEdit ScreenPrincessEdit_ScreenPrincessEdit;
		[NonSerialized] public TinyButton SkinsButton_TinyButton;
		[NonSerialized] public TinyLabel rosterlabel_TinyLabel;
		[NonSerialized] public TinyLabel totalLabel_TinyLabel;
		[NonSerialized] public TinyLabel SkinsButtonText_TinyLabel;
		[NonSerialized] public TinyLabel CurPrincessFancyName_TinyLabel;
		[NonSerialized] public TinyLabel loreTitle_TinyLabel;
		[NonSerialized] public TinyLabel loreDesc_TinyLabel;
		[NonSerialized] public TinyLabel abilitiesTitle_TinyLabel;
		[NonSerialized] public TinyLabel attribsTitle_TinyLabel;
		[NonSerialized] public TinyLabel SkinsTitle_TinyLabel;
		[NonSerialized] public TinyLabel SkinSelectedLabel_TinyLabel;
		[NonSerialized] public TinyLabel ColorsTitle_TinyLabel;
		[NonSerialized] public Transform ScreenPrincessEdit_Transform;
		[NonSerialized] public Transform rosterSidePanel_Transform;
		[NonSerialized] public Transform rosterContainer_Transform;
		[NonSerialized] public Transform rosterlabel_Transform;
		[NonSerialized] public Transform totalLabel_Transform;
		[NonSerialized] public Transform blackBackingBar_Transform;
		[NonSerialized] public Transform whiteTopBorder_Transform;
		[NonSerialized] public Transform rosterScroll_Transform;
		[NonSerialized] public Transform rosterGrid_Transform;
		[NonSerialized] public Transform scrollCollider_Transform;
		[NonSerialized] public Transform rosterBrowser_Transform;
		[NonSerialized] public Transform BottomRight_Transform;
		[NonSerialized] public Transform BottomLeft_Transform;
		[NonSerialized] public Transform BottomCenter_Transform;
		[NonSerialized] public Transform SkinsButton_Transform;
		[NonSerialized] public Transform SkinsButtonText_Transform;
		[NonSerialized] public Transform SkinsButtonInnerInner_Transform;
		[NonSerialized] public Transform SkinsButtonInner_Transform;
		[NonSerialized] public Transform TopRight_Transform;
		[NonSerialized] public Transform TopLeft_Transform;
		[NonSerialized] public Transform TopCenter_Transform;
		[NonSerialized] public Transform MidLeft_Transform;
		[NonSerialized] public Transform CurPrincessFancyName_Transform;
		[NonSerialized] public Transform CurPrincessFancyNameBG_Transform;
		[NonSerialized] public Transform CurPrincessFancyCrown_Transform;
		[NonSerialized] public Transform loreDescBG_Transform;
		[NonSerialized] public Transform loreTitle_Transform;
		[NonSerialized] public Transform loreDescBGInner_Transform;
		[NonSerialized] public Transform loreDesc_Transform;
		[NonSerialized] public Transform AbilitiesPanel_Transform;
		[NonSerialized] public Transform abilitiesBG_Transform;
		[NonSerialized] public Transform abilitiesTitle_Transform;
		[NonSerialized] public Transform abilitiesBGInner_Transform;
		[NonSerialized] public Transform abilitiesGrid_Transform;
		[NonSerialized] public Transform Backing_Transform;
		[NonSerialized] public Transform MidRight_Transform;
		[NonSerialized] public Transform attributesBG_Transform;
		[NonSerialized] public Transform attribsTitle_Transform;
		[NonSerialized] public Transform attribsBGInner_Transform;
		[NonSerialized] public Transform attributesGrid_Transform;
		[NonSerialized] public Transform SkinsBG_Transform;
		[NonSerialized] public Transform SkinsScroll_Transform;
		[NonSerialized] public Transform SkinsGrid_Transform;
		[NonSerialized] public Transform SkinsScrollCollider_Transform;
		[NonSerialized] public Transform SkinsTitle_Transform;
		[NonSerialized] public Transform SkinSelectedLabel_Transform;
		[NonSerialized] public Transform SkinsBGInner_Transform;
		[NonSerialized] public Transform ColorsBG_Transform;
		[NonSerialized] public Transform ColorsTitle_Transform;
		[NonSerialized] public Transform ColorsBGInner_Transform;
		[NonSerialized] public Transform ColorScroll_Transform;
		[NonSerialized] public Transform ColorGrid_Transform;
		[NonSerialized] public Transform ColorScrollCollider_Transform;
		[NonSerialized] public Transform Center_Transform;
		[NonSerialized] public UICenterOnChild SkinsGrid_UICenterOnChild;
		[NonSerialized] public UICenterOnChild ColorGrid_UICenterOnChild;
		[NonSerialized] public UIDragScrollView scrollCollider_UIDragScrollView;
		[NonSerialized] public UIDragScrollView SkinsScrollCollider_UIDragScrollView;
		[NonSerialized] public UIDragScrollView ColorScrollCollider_UIDragScrollView;
		[NonSerialized] public UIGrid rosterGrid_UIGrid;
		[NonSerialized] public UIGrid abilitiesGrid_UIGrid;
		[NonSerialized] public UIGrid attributesGrid_UIGrid;
		[NonSerialized] public UIGrid SkinsGrid_UIGrid;
		[NonSerialized] public UIGrid ColorGrid_UIGrid;
		[NonSerialized] public UILabel rosterlabel_UILabel;
		[NonSerialized] public UILabel totalLabel_UILabel;
		[NonSerialized] public UILabel SkinsButtonText_UILabel;
		[NonSerialized] public UILabel CurPrincessFancyName_UILabel;
		[NonSerialized] public UILabel loreTitle_UILabel;
		[NonSerialized] public UILabel loreDesc_UILabel;
		[NonSerialized] public UILabel abilitiesTitle_UILabel;
		[NonSerialized] public UILabel attribsTitle_UILabel;
		[NonSerialized] public UILabel SkinsTitle_UILabel;
		[NonSerialized] public UILabel SkinSelectedLabel_UILabel;
		[NonSerialized] public UILabel ColorsTitle_UILabel;
		[NonSerialized] public UIPanel ScreenPrincessEdit_UIPanel;
		[NonSerialized] public UIPanel rosterScroll_UIPanel;
		[NonSerialized] public UIPanel AbilitiesPanel_UIPanel;
		[NonSerialized] public UIPanel SkinsScroll_UIPanel;
		[NonSerialized] public UIPanel ColorScroll_UIPanel;
		[NonSerialized] public UIScrollView rosterScroll_UIScrollView;
		[NonSerialized] public UIScrollView SkinsScroll_UIScrollView;
		[NonSerialized] public UIScrollView ColorScroll_UIScrollView;
		[NonSerialized] public UISprite rosterSidePanel_UISprite;
		[NonSerialized] public UISprite blackBackingBar_UISprite;
		[NonSerialized] public UISprite whiteTopBorder_UISprite;
		[NonSerialized] public UISprite SkinsButton_UISprite;
		[NonSerialized] public UISprite SkinsButtonInnerInner_UISprite;
		[NonSerialized] public UISprite SkinsButtonInner_UISprite;
		[NonSerialized] public UISprite CurPrincessFancyNameBG_UISprite;
		[NonSerialized] public UISprite CurPrincessFancyCrown_UISprite;
		[NonSerialized] public UISprite loreDescBG_UISprite;
		[NonSerialized] public UISprite loreDescBGInner_UISprite;
		[NonSerialized] public UISprite abilitiesBG_UISprite;
		[NonSerialized] public UISprite abilitiesBGInner_UISprite;
		[NonSerialized] public UISprite Backing_UISprite;
		[NonSerialized] public UISprite attributesBG_UISprite;
		[NonSerialized] public UISprite attribsBGInner_UISprite;
		[NonSerialized] public UISprite SkinsBG_UISprite;
		[NonSerialized] public UISprite SkinsBGInner_UISprite;
		[NonSerialized] public UISprite ColorsBG_UISprite;
		[NonSerialized] public UISprite ColorsBGInner_UISprite;
		[NonSerialized] public UIWidget rosterContainer_UIWidget;
		[NonSerialized] public UIWidget rosterGrid_UIWidget;
		[NonSerialized] public UIWidget scrollCollider_UIWidget;
		[NonSerialized] public UIWidget rosterBrowser_UIWidget;
		[NonSerialized] public UIWidget BottomRight_UIWidget;
		[NonSerialized] public UIWidget BottomLeft_UIWidget;
		[NonSerialized] public UIWidget BottomCenter_UIWidget;
		[NonSerialized] public UIWidget TopRight_UIWidget;
		[NonSerialized] public UIWidget TopLeft_UIWidget;
		[NonSerialized] public UIWidget TopCenter_UIWidget;
		[NonSerialized] public UIWidget MidLeft_UIWidget;
		[NonSerialized] public UIWidget MidRight_UIWidget;
		[NonSerialized] public UIWidget SkinsGrid_UIWidget;
		[NonSerialized] public UIWidget SkinsScrollCollider_UIWidget;
		[NonSerialized] public UIWidget ColorGrid_UIWidget;
		[NonSerialized] public UIWidget ColorScrollCollider_UIWidget;
		[NonSerialized] public UIWidget Center_UIWidget;

		/// <summary>
		/// Components spawned and owned by this screen, each run through TinyCmp.CleanupTinyCmpList
		/// before it is refilled. cmpRosters keeps the same order as the sorted hero card list, and
		/// the refresh loop in SetCurrentPrincessVisualAndStats depends on that order.
		/// </summary>
		public List<CmpPrincessRoster> cmpRosters = new List<CmpPrincessRoster>();
		/// <summary>
		/// After Init this holds exactly four rows: index 0 health, 1 power, 2 speed and 3 the row
		/// with the defense icon; SetCurrentPrincessVisualAndStats writes to them by these fixed
		/// indexes.
		/// </summary>
		public List<CmpAttribProg> cmpAttribs = new List<CmpAttribProg>();
		public List<CmpAbilityPreview> cmpAbilities = new List<CmpAbilityPreview>();
		public List<CmpPrincessSkinSlot> cmpSkins = new List<CmpPrincessSkinSlot>();
		public List<CmpColorSlot> cmpColors = new List<CmpColorSlot>();

		/// <summary>
		/// Set in Awake to whichever ScreenPrincessEdit woke last.
		/// </summary>
		public static ScreenPrincessEdit instance;
		/// <summary>
		/// Overlay mask saved in Init before this screen installs its own currency overlay;
		/// TransOutCR hands it back to GAME.ShowOverlayBits.
		/// </summary>
		public OverlayElementType prevMask;
		/// <summary>
		/// The two groups that StateSwitchCR shows or hides as wholes. stats holds the name
		/// background, attributes and abilities; customizables holds the skins and colors panels.
		/// Both arrays are built at the end of Awake.
		/// </summary>
		public Transform[] stats;
		public Transform[] customizables;
		/// <summary>
		/// Handle of the state-switch coroutine that is running, if any; SetState stops it before
		/// starting a new one so two fades never drive the same alphas.
		/// </summary>
		public Coroutine stateSwitchCR;

		/// <summary>
		/// Progression rows for the current level and the next level at the princess's rarity.
		/// nextProgDef stays null when the current level is maxed.
		/// </summary>
		public UnitLevelRarityProgression progDef;
		public UnitLevelRarityProgression nextProgDef;
		/// <summary>
		/// Card count after an upgrade, written by the out argument of MaxLevel. It is reset to 0
		/// on each refresh, stays 0 in demo mode, and goes to the level-up screen as
		/// finalCardCount.
		/// </summary>
		public int finalCountIfUpgraded;
		public int currentCount;
		/// <summary>
		/// True only while an unowned hero is on view; TransOutCR reads it to put the player's own
		/// princess back on the display unit.
		/// </summary>
		public bool showingDemoPrincess;
		public PrincessDef currentPrincessDef;
		/// <summary>
		/// The card that stats, upgrades and the level-up screen act on. In demo mode it stays the
		/// player's active princess card, not the demo card.
		/// </summary>
		public CardInst currentCardInst;
		/// <summary>
		/// Last owned roster slot the player clicked.
		/// </summary>
		public CardInst selectedCardInst;

		public int maxHP;
		public int maxPower;
		public int maxSpeed;
		public int maxDef;

		/// <summary>
		/// Level used for all stat lookups: the card's level, or 1 in demo mode.
		/// </summary>
		[NonSerialized] public int currentLevel;
		/// <summary>
		/// The cur* fields hold values at currentLevel and the next* fields hold values at
		/// currentLevel + 1. The bars use the cur* values; OnHeroUpgraded passes both sets so the
		/// level-up screen can animate from one to the other.
		/// </summary>
		[NonSerialized] public float curHP;
		[NonSerialized] public float curPower;
		[NonSerialized] public float curSpeed;
		[NonSerialized] public float curDef;
		[NonSerialized] public float nextHP;
		[NonSerialized] public float nextPower;
		[NonSerialized] public float nextSpeed;
		[NonSerialized] public float nextDef;
		/// <summary>
		/// Focus area for the level-up screen, set in Init from the main screen's princess bounds,
		/// moved by levelUpBoundsOffset and sized by levelUpBoundsSize.
		/// </summary>
		[NonSerialized] public Bounds levelUpBounds;
		public Vector2 levelUpBoundsOffset;
		public Vector2 levelUpBoundsSize;

		public bool currentLevelMaxed;
		public bool nextIsMaxLevel;
		public int currentCardCount;
		public int finalCardCount;

		/// <summary>
		/// One-shot callback: OnGainFocus invokes it and then clears it, so each assignment fires
		/// at most once.
		/// </summary>
		public Action onShown;

		/// <summary>
		/// Binds every component field and builds the two state groups. It has to finish before
		/// Init, because Init and the state switch use these fields.
		/// </summary>
		public void Awake() {
            Dictionary<string, UnityEngine.Component> allComponents;
            // Gathers the components under this object into a dictionary keyed by name; each Set
            // call below pulls one entry into its field by key.
            InstaFinderUtils.Dic(base.gameObject, out allComponents);
            InstaFinderUtils.Set<BoxCollider2D>(ref this.scrollCollider_BoxCollider2D, "scrollCollider_BoxCollider2D", allComponents);
            InstaFinderUtils.Set<BoxCollider2D>(ref this.SkinsButton_BoxCollider2D, "SkinsButton_BoxCollider2D", allComponents);
            InstaFinderUtils.Set<BoxCollider2D>(ref this.SkinsScrollCollider_BoxCollider2D, "SkinsScrollCollider_BoxCollider2D", allComponents);
            InstaFinderUtils.Set<BoxCollider2D>(ref this.ColorScrollCollider_BoxCollider2D, "ColorScrollCollider_BoxCollider2D", allComponents);
            InstaFinderUtils.Set<ScreenPrincessEdit>(ref this.ScreenPrincessEdit_ScreenPrincessEdit, "ScreenPrincessEdit_ScreenPrincessEdit", allComponents);
            InstaFinderUtils.Set<TinyButton>(ref this.SkinsButton_TinyButton, "SkinsButton_TinyButton", allComponents);
            InstaFinderUtils.Set<TinyLabel>(ref this.rosterlabel_TinyLabel, "rosterlabel_TinyLabel", allComponents);
            InstaFinderUtils.Set<TinyLabel>(ref this.totalLabel_TinyLabel, "totalLabel_TinyLabel", allComponents);
            InstaFinderUtils.Set<TinyLabel>(ref this.SkinsButtonText_TinyLabel, "SkinsButtonText_TinyLabel", allComponents);
            InstaFinderUtils.Set<TinyLabel>(ref this.CurPrincessFancyName_TinyLabel, "CurPrincessFancyName_TinyLabel", allComponents);
            InstaFinderUtils.Set<TinyLabel>(ref this.loreTitle_TinyLabel, "loreTitle_TinyLabel", allComponents);
            InstaFinderUtils.Set<TinyLabel>(ref this.loreDesc_TinyLabel, "loreDesc_TinyLabel", allComponents);
            InstaFinderUtils.Set<TinyLabel>(ref this.abilitiesTitle_TinyLabel, "abilitiesTitle_TinyLabel", allComponents);
            InstaFinderUtils.Set<TinyLabel>(ref this.attribsTitle_TinyLabel, "attribsTitle_TinyLabel", allComponents);
            InstaFinderUtils.Set<TinyLabel>(ref this.SkinsTitle_TinyLabel, "SkinsTitle_TinyLabel", allComponents);
            InstaFinderUtils.Set<TinyLabel>(ref this.SkinSelectedLabel_TinyLabel, "SkinSelectedLabel_TinyLabel", allComponents);
            InstaFinderUtils.Set<TinyLabel>(ref this.ColorsTitle_TinyLabel, "ColorsTitle_TinyLabel", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.ScreenPrincessEdit_Transform, "ScreenPrincessEdit_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.rosterSidePanel_Transform, "rosterSidePanel_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.rosterContainer_Transform, "rosterContainer_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.rosterlabel_Transform, "rosterlabel_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.totalLabel_Transform, "totalLabel_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.blackBackingBar_Transform, "blackBackingBar_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.whiteTopBorder_Transform, "whiteTopBorder_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.rosterScroll_Transform, "rosterScroll_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.rosterGrid_Transform, "rosterGrid_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.scrollCollider_Transform, "scrollCollider_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.rosterBrowser_Transform, "rosterBrowser_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.BottomRight_Transform, "BottomRight_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.BottomLeft_Transform, "BottomLeft_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.BottomCenter_Transform, "BottomCenter_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.SkinsButton_Transform, "SkinsButton_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.SkinsButtonText_Transform, "SkinsButtonText_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.SkinsButtonInnerInner_Transform, "SkinsButtonInnerInner_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.SkinsButtonInner_Transform, "SkinsButtonInner_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.TopRight_Transform, "TopRight_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.TopLeft_Transform, "TopLeft_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.TopCenter_Transform, "TopCenter_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.MidLeft_Transform, "MidLeft_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.CurPrincessFancyName_Transform, "CurPrincessFancyName_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.CurPrincessFancyNameBG_Transform, "CurPrincessFancyNameBG_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.CurPrincessFancyCrown_Transform, "CurPrincessFancyCrown_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.loreDescBG_Transform, "loreDescBG_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.loreTitle_Transform, "loreTitle_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.loreDescBGInner_Transform, "loreDescBGInner_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.loreDesc_Transform, "loreDesc_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.AbilitiesPanel_Transform, "AbilitiesPanel_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.abilitiesBG_Transform, "abilitiesBG_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.abilitiesTitle_Transform, "abilitiesTitle_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.abilitiesBGInner_Transform, "abilitiesBGInner_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.abilitiesGrid_Transform, "abilitiesGrid_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.Backing_Transform, "Backing_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.MidRight_Transform, "MidRight_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.attributesBG_Transform, "attributesBG_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.attribsTitle_Transform, "attribsTitle_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.attribsBGInner_Transform, "attribsBGInner_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.attributesGrid_Transform, "attributesGrid_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.SkinsBG_Transform, "SkinsBG_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.SkinsScroll_Transform, "SkinsScroll_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.SkinsGrid_Transform, "SkinsGrid_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.SkinsScrollCollider_Transform, "SkinsScrollCollider_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.SkinsTitle_Transform, "SkinsTitle_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.SkinSelectedLabel_Transform, "SkinSelectedLabel_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.SkinsBGInner_Transform, "SkinsBGInner_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.ColorsBG_Transform, "ColorsBG_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.ColorsTitle_Transform, "ColorsTitle_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.ColorsBGInner_Transform, "ColorsBGInner_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.ColorScroll_Transform, "ColorScroll_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.ColorGrid_Transform, "ColorGrid_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.ColorScrollCollider_Transform, "ColorScrollCollider_Transform", allComponents);
            InstaFinderUtils.Set<Transform>(ref this.Center_Transform, "Center_Transform", allComponents);
            InstaFinderUtils.Set<UICenterOnChild>(ref this.SkinsGrid_UICenterOnChild, "SkinsGrid_UICenterOnChild", allComponents);
            InstaFinderUtils.Set<UICenterOnChild>(ref this.ColorGrid_UICenterOnChild, "ColorGrid_UICenterOnChild", allComponents);
            InstaFinderUtils.Set<UIDragScrollView>(ref this.scrollCollider_UIDragScrollView, "scrollCollider_UIDragScrollView", allComponents);
            InstaFinderUtils.Set<UIDragScrollView>(ref this.SkinsScrollCollider_UIDragScrollView, "SkinsScrollCollider_UIDragScrollView", allComponents);
            InstaFinderUtils.Set<UIDragScrollView>(ref this.ColorScrollCollider_UIDragScrollView, "ColorScrollCollider_UIDragScrollView", allComponents);
            InstaFinderUtils.Set<UIGrid>(ref this.rosterGrid_UIGrid, "rosterGrid_UIGrid", allComponents);
            InstaFinderUtils.Set<UIGrid>(ref this.abilitiesGrid_UIGrid, "abilitiesGrid_UIGrid", allComponents);
            InstaFinderUtils.Set<UIGrid>(ref this.attributesGrid_UIGrid, "attributesGrid_UIGrid", allComponents);
            InstaFinderUtils.Set<UIGrid>(ref this.SkinsGrid_UIGrid, "SkinsGrid_UIGrid", allComponents);
            InstaFinderUtils.Set<UIGrid>(ref this.ColorGrid_UIGrid, "ColorGrid_UIGrid", allComponents);
            InstaFinderUtils.Set<UILabel>(ref this.rosterlabel_UILabel, "rosterlabel_UILabel", allComponents);
            InstaFinderUtils.Set<UILabel>(ref this.totalLabel_UILabel, "totalLabel_UILabel", allComponents);
            InstaFinderUtils.Set<UILabel>(ref this.SkinsButtonText_UILabel, "SkinsButtonText_UILabel", allComponents);
            InstaFinderUtils.Set<UILabel>(ref this.CurPrincessFancyName_UILabel, "CurPrincessFancyName_UILabel", allComponents);
            InstaFinderUtils.Set<UILabel>(ref this.loreTitle_UILabel, "loreTitle_UILabel", allComponents);
            InstaFinderUtils.Set<UILabel>(ref this.loreDesc_UILabel, "loreDesc_UILabel", allComponents);
            InstaFinderUtils.Set<UILabel>(ref this.abilitiesTitle_UILabel, "abilitiesTitle_UILabel", allComponents);
            InstaFinderUtils.Set<UILabel>(ref this.attribsTitle_UILabel, "attribsTitle_UILabel", allComponents);
            InstaFinderUtils.Set<UILabel>(ref this.SkinsTitle_UILabel, "SkinsTitle_UILabel", allComponents);
            InstaFinderUtils.Set<UILabel>(ref this.SkinSelectedLabel_UILabel, "SkinSelectedLabel_UILabel", allComponents);
            InstaFinderUtils.Set<UILabel>(ref this.ColorsTitle_UILabel, "ColorsTitle_UILabel", allComponents);
            InstaFinderUtils.Set<UIPanel>(ref this.ScreenPrincessEdit_UIPanel, "ScreenPrincessEdit_UIPanel", allComponents);
            InstaFinderUtils.Set<UIPanel>(ref this.rosterScroll_UIPanel, "rosterScroll_UIPanel", allComponents);
            InstaFinderUtils.Set<UIPanel>(ref this.AbilitiesPanel_UIPanel, "AbilitiesPanel_UIPanel", allComponents);
            InstaFinderUtils.Set<UIPanel>(ref this.SkinsScroll_UIPanel, "SkinsScroll_UIPanel", allComponents);
            InstaFinderUtils.Set<UIPanel>(ref this.ColorScroll_UIPanel, "ColorScroll_UIPanel", allComponents);
            InstaFinderUtils.Set<UIScrollView>(ref this.rosterScroll_UIScrollView, "rosterScroll_UIScrollView", allComponents);
            InstaFinderUtils.Set<UIScrollView>(ref this.SkinsScroll_UIScrollView, "SkinsScroll_UIScrollView", allComponents);
            InstaFinderUtils.Set<UIScrollView>(ref this.ColorScroll_UIScrollView, "ColorScroll_UIScrollView", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.rosterSidePanel_UISprite, "rosterSidePanel_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.blackBackingBar_UISprite, "blackBackingBar_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.whiteTopBorder_UISprite, "whiteTopBorder_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.SkinsButton_UISprite, "SkinsButton_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.SkinsButtonInnerInner_UISprite, "SkinsButtonInnerInner_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.SkinsButtonInner_UISprite, "SkinsButtonInner_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.CurPrincessFancyNameBG_UISprite, "CurPrincessFancyNameBG_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.CurPrincessFancyCrown_UISprite, "CurPrincessFancyCrown_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.loreDescBG_UISprite, "loreDescBG_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.loreDescBGInner_UISprite, "loreDescBGInner_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.abilitiesBG_UISprite, "abilitiesBG_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.abilitiesBGInner_UISprite, "abilitiesBGInner_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.Backing_UISprite, "Backing_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.attributesBG_UISprite, "attributesBG_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.attribsBGInner_UISprite, "attribsBGInner_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.SkinsBG_UISprite, "SkinsBG_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.SkinsBGInner_UISprite, "SkinsBGInner_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.ColorsBG_UISprite, "ColorsBG_UISprite", allComponents);
            InstaFinderUtils.Set<UISprite>(ref this.ColorsBGInner_UISprite, "ColorsBGInner_UISprite", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.rosterContainer_UIWidget, "rosterContainer_UIWidget", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.rosterGrid_UIWidget, "rosterGrid_UIWidget", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.scrollCollider_UIWidget, "scrollCollider_UIWidget", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.rosterBrowser_UIWidget, "rosterBrowser_UIWidget", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.BottomRight_UIWidget, "BottomRight_UIWidget", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.BottomLeft_UIWidget, "BottomLeft_UIWidget", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.BottomCenter_UIWidget, "BottomCenter_UIWidget", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.TopRight_UIWidget, "TopRight_UIWidget", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.TopLeft_UIWidget, "TopLeft_UIWidget", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.TopCenter_UIWidget, "TopCenter_UIWidget", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.MidLeft_UIWidget, "MidLeft_UIWidget", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.MidRight_UIWidget, "MidRight_UIWidget", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.SkinsGrid_UIWidget, "SkinsGrid_UIWidget", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.SkinsScrollCollider_UIWidget, "SkinsScrollCollider_UIWidget", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.ColorGrid_UIWidget, "ColorGrid_UIWidget", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.ColorScrollCollider_UIWidget, "ColorScrollCollider_UIWidget", allComponents);
            InstaFinderUtils.Set<UIWidget>(ref this.Center_UIWidget, "Center_UIWidget", allComponents);
			// These arrays are built only after the Set calls so that they hold the resolved
			// transforms rather than nulls.
			this.stats = new Transform[] { this.CurPrincessFancyNameBG_Transform, this.attributesBG_Transform, this.abilitiesBG_Transform };
			this.customizables = new Transform[] { this.SkinsBG_Transform, this.ColorsBG_Transform };
			instance = this;
		}

		/// <summary>
		/// Builds the roster from every enabled hero card and creates the four attribute rows. It
		/// then fills the stats for the active princess, opens the stats view and takes over the
		/// overlay. The calls at the end depend on the rows spawned here.
		/// </summary>
		public override void Init() {
			base.Init();

			// Runs before spawning so slots listed by an earlier Init are dealt with before new
			// ones are added to the same lists.
			TinyCmp.CleanupTinyCmpList(cmpRosters);
			TinyCmp.CleanupTinyCmpList(cmpAttribs);

			// Roster order follows each card's PrincessDef.sortOrder. Subtracting gives a negative
			// value when A sorts first; for example, 3 - 7 = -4 puts A ahead. List.Sort is not
			// stable, so cards with equal sortOrder have no fixed order.
			var cards = TinyDefinition.GetDefs<CardDef>().Where(c => { return c.cardType == eCardType.Hero && c.enabled; }).ToList();
			cards.Sort((a, b) => {
				var pdefA = TinyDefinition.LookupDefinition<PrincessDef>(a.typeDefId);
				var pdefB = TinyDefinition.LookupDefinition<PrincessDef>(b.typeDefId);
				return pdefA.sortOrder - pdefB.sortOrder;
			});

			// Counts owned hero cards for the "collected" label.
			var countCollected = 0;
			// BeforePopulate and AfterPopulate bracket the spawning loop and get the same collider
			// widget and box, so the scroll view is set up around the full set of roster slots.
			rosterScroll_UIScrollView.BeforePopulate(scrollCollider_UIWidget, scrollCollider_BoxCollider2D);
			for (int i = 0; i < cards.Count; i++) {
				var slot = CmpPrincessRoster.Spawn(rosterGrid_Transform);
				var card = cards[i];
				// GetInst returns null for a hero the player does not own; such a slot gets a null
				// instance and is not counted.
				var cardInst = PlayerManager.cards.GetInst(card.id);
				if (cardInst != null) {
					countCollected++;
				}
				// Clicking a slot goes to OnClickPrincessRoster; the slot's upgrade button reopens
				// this screen through Show.
				slot.SetContent(card, cardInst, (cpr) => { OnClickPrincessRoster(cpr); });
				slot.SetUpgradeButton(() => { Show(); });
				// First flag: the hero is owned. Second flag: the slot holds the player's active
				// princess. An unowned slot has a null instance, so it can only match when the
				// active instance is also null.
				slot.SetSelected(cardInst != null, PlayerManager.CurrentPrincessCardInst == cardInst);
				cmpRosters.Add(slot);
			}
			rosterScroll_UIScrollView.AfterPopulate(rosterGrid_UIGrid, scrollCollider_UIWidget, scrollCollider_BoxCollider2D);
			var totalMax = cards.Count;
			// The localized template has its {VALUE} placeholder replaced by owned/total; for
			// example, 5 owned out of 12 cards gives "5/12".
			var collectedTmpl = TinyLoc.GetText("generic_collected").Replace("{VALUE}", countCollected.ToString() + "/" + totalMax.ToString());
			totalLabel_UILabel.text = collectedTmpl;

			// Always four rows, in the order health, power, speed and the defense-icon row,
			// matching the indexes used in SetCurrentPrincessVisualAndStats.
			for (int i = 0; i < 4; i++) {
				var attr = CmpAttribProg.Spawn(attributesGrid_Transform);
				cmpAttribs.Add(attr);
			}
			// The grid component is turned off and laid out once by an explicit Reposition call,
			// so the rows keep this layout.
			attributesGrid_UIGrid.enabled = false;
			attributesGrid_UIGrid.Reposition();

			// Starts the stats panel invisible. The first StateSwitchCR therefore fades from 0 to
			// 0, with no visible step, and then fades in.
			MidRight_UIWidget.alpha = 0f;

			// Needs the cmpAttribs rows spawned above, since it writes to indexes 0 to 3.
			SetCurrentPrincessVisualAndStats();
			SetCurrentSkinsAndColors();
			SetState(PrincessEditState.Stats);
			// Saved before ShowOverlayBitsAndBack replaces the mask, so TransOutCR can restore the
			// earlier overlay.
			prevMask = ScreenOverlay.currentMask;
			GAME.ShowOverlayBitsAndBack(OverlayElementType.currencies, TinyLoc.GetText("ui_main_tab_princess"), Close);
			// Computed on each Init because the main screen's princess bounds may have moved since
			// the last visit.
			this.levelUpBounds = new Bounds(ScreenMain.princessBounds.center.AddOffset(this.levelUpBoundsOffset), this.levelUpBoundsSize);
		}

		/// <summary>
		/// Rebuilds the skin and color pickers with fixed slot counts. Each picker also selects a
		/// slot when its scroll view centers on it, so dragging and tapping end in the same state.
		/// </summary>
		public void SetCurrentSkinsAndColors() {
			TinyCmp.CleanupTinyCmpList(cmpSkins);
			TinyCmp.CleanupTinyCmpList(cmpColors);

			// Six skin slots, each labelled with its index from "0" to "5" and given an empty
			// first argument.
			var skinCount = 6;
			SkinsScroll_UIScrollView.BeforePopulate(SkinsScrollCollider_UIWidget, SkinsScrollCollider_BoxCollider2D);
			for (int i = 0; i < skinCount; i++) {
				var skin = CmpPrincessSkinSlot.Spawn(SkinsGrid_Transform);
				skin.SetContent(string.Empty, i.ToString(), OnClickSkin);
				skin.SetSelected(false);
				cmpSkins.Add(skin);
			}
			SkinsScroll_UIScrollView.AfterPopulate(SkinsGrid_UIGrid, SkinsScrollCollider_UIWidget, SkinsScrollCollider_BoxCollider2D);
			// When the centering component snaps to a child, OnSkinCentered turns that into the
			// same selection a click would make.
			SkinsGrid_UICenterOnChild.onCenter = new UICenterOnChild.OnCenterCallback(OnSkinCentered);

			// Four color slots, handled the same way as skins but with no selected-name label.
			var colorCount = 4;
			ColorScroll_UIScrollView.BeforePopulate(ColorScrollCollider_UIWidget, ColorScrollCollider_BoxCollider2D);
			for (int i = 0; i < colorCount; i++) {
				var color = CmpColorSlot.Spawn(ColorGrid_Transform);
				color.SetContent(OnClickColor);
				color.SetSelected(false);
				cmpColors.Add(color);
			}
			ColorScroll_UIScrollView.AfterPopulate(ColorGrid_UIGrid, ColorScrollCollider_UIWidget, ColorScrollCollider_BoxCollider2D);
			ColorGrid_UICenterOnChild.onCenter = new UICenterOnChild.OnCenterCallback(OnColorCentered);
		}

		/// <summary>
		/// Moves the roster highlight to the clicked slot and records its card. Slots for unowned
		/// heroes have a null cardInst and are ignored, so the highlight and selectedCardInst do
		/// not change.
		/// </summary>
		public void OnClickPrincessRoster(CmpPrincessRoster slotClicked) {
			if (slotClicked.cardInst != null) {
				// Clears the first flag on every slot but recomputes the second, so the marker for
				// the active princess stays put while the highlight moves.
				cmpRosters.RunFuncOnAll(x => { x.SetSelected(false, PlayerManager.CurrentPrincessCardInst == x.cardInst); });
				slotClicked.SetSelected(true, PlayerManager.CurrentPrincessCardInst == slotClicked.cardInst);
				this.selectedCardInst = slotClicked.cardInst;
			}
		}

		/// <summary>
		/// Fills every stats-view element for either the active princess or, with
		/// cardDefIdOverride, another hero card. An override the player owns is shown as that owned
		/// card with normal upgrade behaviour. An override the player does not own goes into demo
		/// mode: level 1, no upgrade action, and maxima taken from that card's definition.
		/// </summary>
		public void SetCurrentPrincessVisualAndStats(int cardDefIdOverride = -1) {
			// Any id of 0 or more counts as an override; the default of -1 means the active
			// princess.
			var showDemo = cardDefIdOverride > -1;
			if (showDemo) {
				var card = TinyDefinition.LookupDefinition<CardDef>(cardDefIdOverride);
				this.currentPrincessDef = TinyDefinition.LookupDefinition<PrincessDef>(card.typeDefId);
			} else {
				this.currentPrincessDef = TinyDefinition.LookupDefinition<PrincessDef>(PlayerManager.CurrentPrincessCardDef.typeDefId);
			}
			// Looked up even without an override, in which case the id passed is -1.
			var demoCardInst = PlayerManager.cards.GetInst(cardDefIdOverride);
			this.currentCardInst = PlayerManager.CurrentPrincessCardInst;
			// Owning the override card drops demo mode. For example, a tap on an owned hero's card
			// id shows that card's real level and progress.
			if (showDemo && demoCardInst != null) {
				showDemo = false;
				this.currentCardInst = demoCardInst;
			}
			this.showingDemoPrincess = false;
			// Demo branch: the unit UI is cleared, filled from currentCardInst and given no
			// upgrade callback or definitions, so it has nothing to upgrade.
			if (showDemo) {
				this.showingDemoPrincess = true;
				InnerScreenTeam.instance.princessUnitUI.cardInst = null;
				InnerScreenTeam.instance.princessUnitUI.SetContent(0, this.currentCardInst, ScreenMain.currentPrincessDisplayUnit.gameObject, null, ScreenMain.managementCamera.cam, null);
				InnerScreenTeam.instance.princessUnitUI.ShowUpgrade(null, null, null);
			} else {
				InnerScreenTeam.instance.princessUnitUI.SetContent(0, this.currentCardInst, ScreenMain.currentPrincessDisplayUnit.gameObject, null, ScreenMain.managementCamera.cam, null);
				// Owned branch: the upgrade button is wired to TryUpgrade for the displayed card.
				InnerScreenTeam.instance.princessUnitUI.ShowUpgrade(TryUpgrade, this.currentPrincessDef, this.currentCardInst);
			}
			// The 3D display unit always gets the player's active princess card here, in demo mode
			// as well.
			ScreenMain.currentPrincessDisplayUnit.SetContent(PlayerManager.CurrentPrincessCardInst);

			this.finalCountIfUpgraded = 0;
			this.currentCardCount = this.currentCardInst.progress;
			// Owned branch: MaxLevel also writes finalCountIfUpgraded through its out argument.
			// Demo branch: both flags are false and the count stays 0.
			this.currentLevelMaxed = (showDemo == false) ? this.currentCardInst.MaxLevel(out this.finalCountIfUpgraded) : false;
			this.nextIsMaxLevel = (showDemo == false) ? this.currentCardInst.NextLevelIsMax() : false;
			this.currentLevel = showDemo ? 1 : this.currentCardInst.level;
			// The out flag from this lookup replaces the currentLevelMaxed value written two lines
			// above.
			this.progDef = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(this.currentLevel, this.currentPrincessDef.rarity, out this.currentLevelMaxed);
			this.currentCount = showDemo ? 0 : this.currentCardInst.progress;
			// The next-level row is looked up only when the current level is not maxed, and its
			// out flag replaces nextIsMaxLevel. When maxed, nextProgDef is null and nextIsMaxLevel
			// keeps its value from above.
			this.nextProgDef = (this.currentLevelMaxed == false) ? DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(this.currentLevel + 1, this.currentPrincessDef.rarity, out this.nextIsMaxLevel) : null;

			// Next-level values are computed even at max level; only the level-up screen uses
			// them.
			this.curHP = this.currentPrincessDef.GetAttribVal(Attrib.Health, this.currentLevel);
			this.curPower = this.currentPrincessDef.GetAttribVal(Attrib.Power, this.currentLevel);
			this.curSpeed = this.currentPrincessDef.GetAttribVal(Attrib.Speed, this.currentLevel);
			// The fourth stat, shown with the defense icon, reads Attrib.SpeedRandomOffset, both
			// here and for the next level.
			this.curDef = this.currentPrincessDef.GetAttribVal(Attrib.SpeedRandomOffset, this.currentLevel);
			this.nextHP = this.currentPrincessDef.GetAttribVal(Attrib.Health, this.currentLevel + 1);
			this.nextPower = this.currentPrincessDef.GetAttribVal(Attrib.Power, this.currentLevel + 1);
			this.nextSpeed = this.currentPrincessDef.GetAttribVal(Attrib.Speed, this.currentLevel + 1);
			this.nextDef = this.currentPrincessDef.GetAttribVal(Attrib.SpeedRandomOffset, this.currentLevel + 1);
			var prog = PlayerManager.GetPrincessAttribVal(Attrib.Health, this.currentPrincessDef.id, this.currentLevel);
			// Bar maxima come from the override card's definition in demo mode and from the active
			// princess otherwise.
			var maxHp = showDemo ? PlayerManager.GetPrincessMaxAttribVal(Attrib.Health, cardDefIdOverride) : PlayerManager.GetCurrentPrincessMaxAttribVal(Attrib.Health);
			var maxPower = showDemo ? PlayerManager.GetPrincessMaxAttribVal(Attrib.Power, cardDefIdOverride) : PlayerManager.GetCurrentPrincessMaxAttribVal(Attrib.Power);
			var maxSpeed = showDemo ? PlayerManager.GetPrincessMaxAttribVal(Attrib.Speed, cardDefIdOverride) : PlayerManager.GetCurrentPrincessMaxAttribVal(Attrib.Speed);
			var maxDef = showDemo ? PlayerManager.GetPrincessMaxAttribVal(Attrib.SpeedRandomOffset, cardDefIdOverride) : PlayerManager.GetCurrentPrincessMaxAttribVal(Attrib.SpeedRandomOffset);
			// Rows fill from 0 to the current value against the maximum. Label keys go name_0,
			// name_2, name_1, name_13 for health, power, speed and defense icon, in the same
			// pairing as the level-up stats in OnHeroUpgraded.
			this.cmpAttribs[0].SetContent(TinyLoc.GetText("ui_attribute_name_0"), "UnitInfo_Health_Icon", 0f, this.curHP, 0, maxHp);
			this.cmpAttribs[1].SetContent(TinyLoc.GetText("ui_attribute_name_2"), "UnitInfo_Power_Icon", 0f, this.curPower, 0, maxPower);
			// Speed passes 1 where the other rows pass 0, which matches the one decimal place the
			// level-up screen uses for speed.
			this.cmpAttribs[2].SetContent(TinyLoc.GetText("ui_attribute_name_1"), "UnitInfo_Speed_Icon", 0f, this.curSpeed, 1, maxSpeed);
			this.cmpAttribs[3].SetContent(TinyLoc.GetText("ui_attribute_name_13"), "UnitInfo_Defense_Icon", 0f, this.curDef, 0, maxDef);
			// Starts the bar fill animation: 0.5 seconds on the reallyFastToSlow curve.
			this.AttribFillJuice();

			TinyCmp.CleanupTinyCmpList(cmpAbilities);
			var princessActivatedAbilities = new List<AbilityDef>();
			// Keeps only ability ids that resolve to a definition flagged activatedFromUi; ids
			// that look up to null are skipped.
			for (int i = 0; i < currentPrincessDef.abilityDefIds.Length; i++) {
				var abilityDefId = currentPrincessDef.abilityDefIds[i];
				var ability = TinyDefinition.LookupDefinition<AbilityDef>(abilityDefId);
				if (ability != null && ability.activatedFromUi) {
					princessActivatedAbilities.Add(ability);
				}
			}
			// OrderBy is a stable sort, so abilities with equal uiSortOrder keep their order in
			// abilityDefIds.
			princessActivatedAbilities = princessActivatedAbilities.OrderBy(x => x.uiSortOrder).ToList();

			for (int i = 0; i < princessActivatedAbilities.Count; i++) {
				var ability = princessActivatedAbilities[i];
				var cmp = CmpAbilityPreview.Spawn(abilitiesGrid_Transform);
				// The last argument is true only for the third ability in sort order (index 2);
				// OnClickAbility takes the same kind of flag as isUltimate.
				cmp.SetContent(ability, OnClickAbility, i == 2);
				cmpAbilities.Add(cmp);
				// Staggers the effects 0.05 seconds apart: index 0 at once, index 1 after 0.05 s,
				// index 2 after 0.1 s.
				MonoBehaviorUtility.DelayedFunction(() => { cmp.ShowEffect(); }, 0.05f * i);
			}

			// Lore keys are built from the princess id; for example, id 3 gives "princess_title_3"
			// and "princess_description_3".
			loreTitle_UILabel.text = TinyLoc.GetText("princess_title_" + currentPrincessDef.id);
			loreDesc_UILabel.text = TinyLoc.GetText("princess_description_" + currentPrincessDef.id);

			// Same filter and sort as Init, so rosters[i] lines up with cmpRosters[i]. That holds
			// only if the enabled hero set has not changed since Init; more cards than slots would
			// index past the list.
			var rosters = TinyDefinition.GetDefs<CardDef>().Where(c => { return c.enabled && c.cardType == eCardType.Hero; }).ToList();
			rosters.Sort((a, b) => {
				var pdefA = TinyDefinition.LookupDefinition<PrincessDef>(a.typeDefId);
				var pdefB = TinyDefinition.LookupDefinition<PrincessDef>(b.typeDefId);
				return pdefA.sortOrder - pdefB.sortOrder;
			});

			// The collected count is redone here so the label follows ownership changes such as a
			// newly gained hero.
			var countCollected = 0;
			for (int i = 0; i < rosters.Count; i++) {
				var slot = cmpRosters[i];
				var roster = rosters[i];
				var cardInst = PlayerManager.cards.GetInst(roster.id);
				if (cardInst != null) {
					countCollected++;
				}
				slot.SetContent(roster, cardInst, (cpr) => { OnClickPrincessRoster(cpr); });
				slot.SetUpgradeButton(() => { Show(); });
				// The first flag marks the hero on view, including a demo one. The second marks
				// the player's active hero. The first compares princess ids, the second card ids.
				slot.SetSelected(this.currentPrincessDef.id == roster.typeDefId, PlayerManager.CurrentPrincessCardInst.cardDefId == roster.id);
			}
			var totalMax = rosters.Count;
			var collectedTmpl = TinyLoc.GetText("generic_collected").Replace("{VALUE}", countCollected.ToString() + "/" + totalMax.ToString());
			totalLabel_UILabel.text = collectedTmpl;
			// The fancy name always comes from the player's active princess card, in demo mode
			// too.
			CurPrincessFancyName_UILabel.text = PlayerManager.CurrentPrincessCardDef.Name;

			// The lore panel ends each refresh hidden, even though its labels were just filled.
			loreDescBG_Transform.SetActive(false);
		}

		/// <summary>
		/// Sends the upgrade request for the displayed card; the result arrives in OnHeroUpgraded.
		/// </summary>
		public void TryUpgrade() {
			PlayerDataMediator.UpgradeCard(this.currentCardInst, this.OnHeroUpgraded);
		}
		/// <summary>
		/// Hands off to the level-up screen. The stat values passed are the cur* and next* values
		/// from the last refresh, that is, from before the upgrade. The response object is not read
		/// here.
		/// </summary>
		public void OnHeroUpgraded(UpgradeCardResponse response) {
			// Hides this screen and the unit UI first so the level-up screen has the view to
			// itself; its onClose brings this screen back through Show.
			this.Hide();
			InnerScreenTeam.instance.princessUnitUI.SetActive(false);

			// The maxed flags from these lookups are not needed, so both go into a throwaway
			// variable.
			var ignore = false;
			var curProg = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(this.currentLevel, this.currentPrincessDef.rarity, out ignore);
			var nextProg = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(this.currentLevel + 1, this.currentPrincessDef.rarity, out ignore);
			// XP to spawn and the card maximum come from the current-level row, and the next
			// maximum comes from the next-level row. A missing next row gives a nextCardCount of
			// 0.
			TinyUI.Show<ScreenLevelUp>(false, true, new LevelUpContent() {
				cardInst = this.currentCardInst,
				cheerAnimSequence = new eSpineAnimationType[] {
					eSpineAnimationType.Victory,
					eSpineAnimationType.Attack
				},
				currentLevel = this.currentLevel,
				finalLevel = this.currentLevel + 1,
				xpAmountToSpawn = curProg.xp,
				autoShowDontFocus = false,
				boundsToFocusOn = levelUpBounds,
				currentCardCount = this.currentCardCount,
				finalCardCount = this.finalCountIfUpgraded,
				maxCardCount = curProg.amount,
				nextCardCount = nextProg != null ? nextProg.amount : 0,
				maxed = this.nextIsMaxLevel,
				propToFocusOn = ScreenMain.currentPrincessDisplayUnit,
				statsIncreased = new StatIncreaseContent[] {
					new StatIncreaseContent() { statName = TinyLoc.GetText("ui_attribute_name_0"), statIcon = "UnitInfo_Health_Icon", currentAmount = this.curHP, finalValue = this.nextHP, positive = true, decimalPoints = 0 },
					new StatIncreaseContent() { statName = TinyLoc.GetText("ui_attribute_name_2"), statIcon = "UnitInfo_Power_Icon", currentAmount = this.curPower, finalValue = this.nextPower, positive = true, decimalPoints = 0 },
					new StatIncreaseContent() { statName = TinyLoc.GetText("ui_attribute_name_1"), statIcon = "UnitInfo_Speed_Icon", currentAmount = this.curSpeed, finalValue = this.nextSpeed, positive = true, decimalPoints = 1 },
					new StatIncreaseContent() { statName = TinyLoc.GetText("ui_attribute_name_13"), statIcon = "UnitInfo_Defense_Icon", currentAmount = this.curDef, finalValue = this.nextDef, positive = true, decimalPoints = 0 }
				},
				onClose = () => { Show(); }
			});
		}

		/// <summary>
		/// Switches between the stats and skins views. Any switch still running is stopped first,
		/// so a rapid second call starts its fade from whatever alpha the first one reached.
		/// </summary>
		public void SetState(PrincessEditState state) {
			if (this.stateSwitchCR != null) {
				GAME.StopCR(ref this.stateSwitchCR);
			}
			this.stateSwitchCR = GAME.RunCR(StateSwitchCR(state));
		}

		/// <summary>
		/// Fades the right panel and bottom bar out over 0.2 seconds, swaps which group is active,
		/// and fades back in over 0.2 seconds. The toggle button is rewired only at the end.
		/// </summary>
		public IEnumerator StateSwitchCR(PrincessEditState state) {
			var fadeTime = 0.2f;
			// The button has no callback for the whole transition, so taps during a fade do
			// nothing.
			SkinsButton_TinyButton.clickCallback = null;
			// Fades from the current alpha rather than from 1, so an interrupted fade carries on
			// from where it stopped.
			yield return TinyCR.Fade((alpha) => { MidRight_UIWidget.alpha = alpha; BottomCenter_UIWidget.alpha = alpha; }, MidRight_UIWidget.alpha, 0f, fadeTime);
			// Both groups are hidden before the switch; a state matching neither case leaves both
			// hidden and the button without a callback.
			this.stats.RunFuncOnAll(x => { x.SetActive(false); });
			this.customizables.RunFuncOnAll(x => { x.SetActive(false); });
			// The button label names the other view: "edit" while stats show, "stats" while skins
			// show.
			switch (state) {
				case PrincessEditState.Stats: {
					this.stats.RunFuncOnAll(x => { x.SetActive(true); });
					SkinsButtonText_UILabel.text = TinyLoc.GetText("generic_edit");
					break;
				}
				case PrincessEditState.Skins: {
					this.customizables.RunFuncOnAll(x => { x.SetActive(true); });
					SkinsButtonText_UILabel.text = TinyLoc.GetText("generic_stats");
					break;
				}
			}
			// Fades back in to fully visible with the chosen group active.
			yield return TinyCR.Fade((alpha) => { MidRight_UIWidget.alpha = alpha; BottomCenter_UIWidget.alpha = alpha; }, MidRight_UIWidget.alpha, 1f, fadeTime);
			// Rewires the button to flip to the other state, so each tap alternates between Stats
			// and Skins.
			switch (state) {
				case PrincessEditState.Stats: {
					SkinsButton_TinyButton.clickCallback = () => { SetState(PrincessEditState.Skins); };
					break;
				}
				case PrincessEditState.Skins: {
					SkinsButton_TinyButton.clickCallback = () => { SetState(PrincessEditState.Stats); };
					break;
				}
			}
		}

		/// <summary>
		/// Opens the small info popup with the ability's name, description, icon and cooldown text,
		/// passing on the isUltimate flag.
		/// </summary>
		public void OnClickAbility(AbilityDef ability, bool isUltimate) {
			TinyUI.Show<PopupSmallInfo>(false, true, new SmallInfoContent {
				title = ability.Name,
				body = ability.Desc,
				iconName = ability.uiAbilityIcon,
				rechargeLabel = ability.CoolDownString,
				isUltimate = isUltimate
			});
		}

		/// <summary>
		/// Called when the skin scroll view centers on a child; objects that are not one of this
		/// screen's skin slots are ignored.
		/// </summary>
		public void OnSkinCentered(GameObject obj) {
			var slot = cmpSkins.FindElement(x => { return x.transform == obj.transform; });
			if (slot != null) {
				OnClickSkin(slot);
			}
		}
		/// <summary>
		/// Selection is exclusive: all slots are cleared, then the chosen slot is marked and its
		/// selectedString goes into the label.
		/// </summary>
		public void OnClickSkin(CmpPrincessSkinSlot slot) {
			cmpSkins.RunFuncOnAll(x => { x.SetSelected(false); });
			slot.SetSelected(true);
			SkinSelectedLabel_UILabel.text = slot.selectedString;
		}

		/// <summary>
		/// Color counterpart of OnSkinCentered; it maps the centered object back to a slot and
		/// ignores unknown objects.
		/// </summary>
		public void OnColorCentered(GameObject obj) {
			var slot = cmpColors.FindElement(x => { return x.transform == obj.transform; });
			if (slot != null) {
				OnClickColor(slot);
			}
		}
		/// <summary>
		/// Clears every color slot and marks only the chosen one; no label is updated for colors.
		/// </summary>
		public void OnClickColor(CmpColorSlot slot) {
			cmpColors.RunFuncOnAll(x => { x.SetSelected(false); });
			slot.SetSelected(true);
		}

		public override void SetContent(object content = null) {
			base.SetContent(content);
		}
		
		/// <summary>
		/// Ticks each roster slot every frame and keeps the main screen's fighters hidden for as
		/// long as this screen is ticking.
		/// </summary>
		public override void Tick(float dt) {
			base.Tick(dt);
			for (int i = 0; i < cmpRosters.Count; i++) {
				cmpRosters[i].Tick(dt);
			}
			ScreenMain.ShowFighters(false);
		}
		
		public override void Cleanup() {
			base.Cleanup();
		}

		/// <summary>
		/// Animates every attribute row's fill over 0.5 seconds with the reallyFastToSlow curve.
		/// </summary>
		public void AttribFillJuice() {
			this.cmpAttribs.RunFuncOnAll(x => { x.FillStats(0.5f, TinyUI.curves.reallyFastToSlow); });
		}

		/// <summary>
		/// Fire-and-forget: starts HideCR and returns before the fade ends.
		/// </summary>
		public void Hide() {
			GAME.RunCR(HideCR());
		}

		/// <summary>
		/// Each time focus comes back, the currency overlay, the main screen's focus and the
		/// princess display are set up again, so a screen that took focus in the meantime cannot
		/// leave them changed.
		/// </summary>
		public override void OnGainFocus() {
			base.OnGainFocus();
			GAME.ShowOverlayBitsAndBack(OverlayElementType.currencies, TinyLoc.GetText("ui_main_tab_princess"), Close);
			ScreenMain.instance.SetFocus(true);
			ScreenMain.ShowPrincess(true);

			// Runs the pending onShown callback, if any, and clears it so it fires only once.
			this.onShown.SafeInvoke();
			this.onShown = null;
		}

		/// <summary>
		/// Reopens this screen by starting ShowCR and also switches the team screen to princess
		/// editing. The roster upgrade buttons and the level-up screen's close callback both come
		/// through here.
		/// </summary>
		public void Show() {
			GAME.RunCR(ShowCR());
			InnerScreenTeam.instance.EditPrincess();
		}

		/// <summary>
		/// Drops focus before fading out, so nothing on this screen takes focus while it fades.
		/// </summary>
		public IEnumerator HideCR() {
			SetFocus(false);
			yield return FadeOutCR(ScreenPrincessEdit_UIPanel);
		}

		/// <summary>
		/// Takes focus and hides the unit UI, then recomputes all stats for the active princess
		/// before fading in. After an upgrade this shows the new level.
		/// </summary>
		public IEnumerator ShowCR() {
			SetFocus(true);
			InnerScreenTeam.instance.princessUnitUI.SetActive(false);
			SetCurrentPrincessVisualAndStats();
			yield return FadeInCR(ScreenPrincessEdit_UIPanel);
		}

		/// <summary>
		/// Entry transition: hides the main navigation, shows the princess display unit, then fades
		/// this panel in.
		/// </summary>
		public override IEnumerator TransInCR() {
			ScreenMain.ShowNavButtons(false);
			ScreenMain.currentPrincessDisplayUnit.Show(true);
			yield return FadeInCR(ScreenPrincessEdit_UIPanel);
		}

		/// <summary>
		/// Exit transition: restores the overlay saved in Init, recenters the team view and hides
		/// the display unit before fading out.
		/// </summary>
		public override IEnumerator TransOutCR() {
			GAME.ShowOverlayBits(prevMask);
			InnerScreenTeam.instance.CenterOnEntire();
			ScreenMain.currentPrincessDisplayUnit.Show(false);

			// If a demo princess was on view, the player's own princess is put back on the display
			// unit and the unit UI, in info mode wired to EditPrincess, and the demo flag is
			// cleared.
			if (showingDemoPrincess) {
				this.currentPrincessDef = TinyDefinition.LookupDefinition<PrincessDef>(PlayerManager.CurrentPrincessCardDef.typeDefId);
				var inst = PlayerManager.CurrentPrincessCardInst;
				ScreenMain.currentPrincessDisplayUnit.SetContent(inst);
				InnerScreenTeam.instance.princessUnitUI.SetContent(0, inst, ScreenMain.currentPrincessDisplayUnit.gameObject, null, ScreenMain.managementCamera.cam, null);
				InnerScreenTeam.instance.princessUnitUI.ShowInfo(InnerScreenTeam.instance.EditPrincess);
				showingDemoPrincess = false;
			}
			// ShowPrincess(false) runs only after the fade-out ends, so the princess stays visible
			// while the panel fades.
			yield return FadeOutCR(ScreenPrincessEdit_UIPanel);
			ScreenMain.ShowPrincess(false);
		}
	}
}
