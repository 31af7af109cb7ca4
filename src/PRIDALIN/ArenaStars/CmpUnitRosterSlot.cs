/*
 * Drives one roster slot widget that floats over a unit in the scene. Spawn creates or reuses the
 * object and, on its first use, binds the named child components through Instafind and creates the
 * currency button. SetContent must run next: it stores the card, callbacks and camera, takes the
 * troop or hero branch, derives canUpgrade, and creates the progress bar and mana display if
 * missing. ShowInfo, SetUpgradeButton and ShowUpgrade read that stored state to reveal optional
 * buttons, and UpdateFollowPos moves and rescales the slot to track the followed object. SetActive
 * fades the slot and toggles its colliders through the hidden flag, and Destroy despawns it under
 * the name used to spawn it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
  public class CmpUnitRosterSlot : TinyCmp 
  {
    /// <summary>
    /// The same name is passed to ObjFromPrefab in Spawn and to Despawn in Destroy, so both calls
    /// use one key for this component.
    /// </summary>
    const string CMP_NAME = "CmpUnitRosterSlot";
    /// <summary>
    /// One static field shared by every slot; it is passed by reference to ObjFromPrefab, which may
    /// assign it.
    /// </summary>
    static GameObject prefab;

    /// <summary>
    /// Set by Instafind. Spawn checks it so that component binding and the one-time child setup run
    /// only once per object, even when an object is handed out again.
    /// </summary>
    [NonSerialized]public bool instafound;
    [NonSerialized]public BoxCollider2D InfoButton_BoxCollider2D;
    [NonSerialized]public BoxCollider2D upgradeButton_BoxCollider2D;
    [NonSerialized]public BoxCollider2D selector_BoxCollider2D;
    [NonSerialized]public TinyButton InfoButton_TinyButton;
    [NonSerialized]public TinyButton upgradeButton_TinyButton;
    [NonSerialized]public TinyButton selector_TinyButton;
    [NonSerialized]public TinyCenterOnClick upgradeButton_TinyCenterOnClick;
    [NonSerialized]public TinyLabel unitName_TinyLabel;
    [NonSerialized]public TinyLabel fancyName_TinyLabel;
    [NonSerialized]public TinyLabel infolabel_TinyLabel;
    [NonSerialized]public TinyLabel upgradeLabel_TinyLabel;
    [NonSerialized]public Transform CmpUnitRosterSlot_Transform;
    [NonSerialized]public Transform selectionIcon_Transform;
    [NonSerialized]public Transform selectionIconFill_Transform;
    [NonSerialized]public Transform unitName_Transform;
    [NonSerialized]public Transform fancyName_Transform;
    [NonSerialized]public Transform fancyNameBG_Transform;
    [NonSerialized]public Transform fancyCrown_Transform;
    [NonSerialized]public Transform InfoButton_Transform;
    [NonSerialized]public Transform InfoInnerBg_Transform;
    [NonSerialized]public Transform InfoInnerInnerBg_Transform;
    [NonSerialized]public Transform infolabel_Transform;
    [NonSerialized]public Transform upgradeContainer_Transform;
    [NonSerialized]public Transform Arrow_Transform;
    [NonSerialized]public Transform ArrowInner_Transform;
    [NonSerialized]public Transform upgradeButton_Transform;
    [NonSerialized]public Transform upgradeLabel_Transform;
    [NonSerialized]public Transform UpgradeBlack_Transform;
    [NonSerialized]public Transform selector_Transform;
    [NonSerialized]public Transform upgradeButtonDock_Transform;
    [NonSerialized]public Transform dockWidget_Transform;
    [NonSerialized]public Transform unitProgressDock_Transform;
    [NonSerialized]public Transform manaCostDock_Transform;
    [NonSerialized]public UILabel unitName_UILabel;
    [NonSerialized]public UILabel fancyName_UILabel;
    [NonSerialized]public UILabel infolabel_UILabel;
    [NonSerialized]public UILabel upgradeLabel_UILabel;
    [NonSerialized]public UILiveEffect InfoInnerInnerBg_UILiveEffect;
    [NonSerialized]public UILiveEffect Arrow_UILiveEffect;
    [NonSerialized]public UILiveEffect ArrowInner_UILiveEffect;
    [NonSerialized]public UILiveEffect upgradeButton_UILiveEffect;
    [NonSerialized]public UISprite selectionIcon_UISprite;
    [NonSerialized]public UISprite selectionIconFill_UISprite;
    [NonSerialized]public UISprite fancyNameBG_UISprite;
    [NonSerialized]public UISprite fancyCrown_UISprite;
    [NonSerialized]public UISprite InfoButton_UISprite;
    [NonSerialized]public UISprite InfoInnerBg_UISprite;
    [NonSerialized]public UISprite InfoInnerInnerBg_UISprite;
    [NonSerialized]public UISprite upgradeContainer_UISprite;
    [NonSerialized]public UISprite Arrow_UISprite;
    [NonSerialized]public UISprite ArrowInner_UISprite;
    [NonSerialized]public UISprite upgradeButton_UISprite;
    [NonSerialized]public UISprite UpgradeBlack_UISprite;
    [NonSerialized]public UISprite selector_UISprite;
    [NonSerialized]public UIWidget CmpUnitRosterSlot_UIWidget;
    [NonSerialized]public UIWidget dockWidget_UIWidget;

    /// <summary>
    /// Fills every component field from a name-keyed dictionary built over this object. Each key is
    /// the field's own name, so renaming a field means changing its key string to match.
    /// </summary>
    private void Instafind()
    {
      Dictionary<string, Component> dic = null;
      InstaFinderUtils.Dic(this.gameObject, out dic);
      this.instafound = true;
      InstaFinderUtils.Set<BoxCollider2D>(ref this.InfoButton_BoxCollider2D, "InfoButton_BoxCollider2D", dic);
      InstaFinderUtils.Set<BoxCollider2D>(ref this.upgradeButton_BoxCollider2D, "upgradeButton_BoxCollider2D", dic);
      InstaFinderUtils.Set<BoxCollider2D>(ref this.selector_BoxCollider2D, "selector_BoxCollider2D", dic);
      InstaFinderUtils.Set<TinyButton>(ref this.InfoButton_TinyButton, "InfoButton_TinyButton", dic);
      InstaFinderUtils.Set<TinyButton>(ref this.upgradeButton_TinyButton, "upgradeButton_TinyButton", dic);
      InstaFinderUtils.Set<TinyButton>(ref this.selector_TinyButton, "selector_TinyButton", dic);
      InstaFinderUtils.Set<TinyCenterOnClick>(ref this.upgradeButton_TinyCenterOnClick, "upgradeButton_TinyCenterOnClick", dic);
      InstaFinderUtils.Set<TinyLabel>(ref this.unitName_TinyLabel, "unitName_TinyLabel", dic);
      InstaFinderUtils.Set<TinyLabel>(ref this.fancyName_TinyLabel, "fancyName_TinyLabel", dic);
      InstaFinderUtils.Set<TinyLabel>(ref this.infolabel_TinyLabel, "infolabel_TinyLabel", dic);
      InstaFinderUtils.Set<TinyLabel>(ref this.upgradeLabel_TinyLabel, "upgradeLabel_TinyLabel", dic);
      InstaFinderUtils.Set<Transform>(ref this.CmpUnitRosterSlot_Transform, "CmpUnitRosterSlot_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.selectionIcon_Transform, "selectionIcon_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.selectionIconFill_Transform, "selectionIconFill_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.unitName_Transform, "unitName_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.fancyName_Transform, "fancyName_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.fancyNameBG_Transform, "fancyNameBG_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.fancyCrown_Transform, "fancyCrown_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.InfoButton_Transform, "InfoButton_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.InfoInnerBg_Transform, "InfoInnerBg_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.InfoInnerInnerBg_Transform, "InfoInnerInnerBg_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.infolabel_Transform, "infolabel_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.upgradeContainer_Transform, "upgradeContainer_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.Arrow_Transform, "Arrow_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.ArrowInner_Transform, "ArrowInner_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.upgradeButton_Transform, "upgradeButton_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.upgradeLabel_Transform, "upgradeLabel_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.UpgradeBlack_Transform, "UpgradeBlack_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.selector_Transform, "selector_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.upgradeButtonDock_Transform, "upgradeButtonDock_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.dockWidget_Transform, "dockWidget_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.unitProgressDock_Transform, "unitProgressDock_Transform", dic);
      InstaFinderUtils.Set<Transform>(ref this.manaCostDock_Transform, "manaCostDock_Transform", dic);
      InstaFinderUtils.Set<UILabel>(ref this.unitName_UILabel, "unitName_UILabel", dic);
      InstaFinderUtils.Set<UILabel>(ref this.fancyName_UILabel, "fancyName_UILabel", dic);
      InstaFinderUtils.Set<UILabel>(ref this.infolabel_UILabel, "infolabel_UILabel", dic);
      InstaFinderUtils.Set<UILabel>(ref this.upgradeLabel_UILabel, "upgradeLabel_UILabel", dic);
      InstaFinderUtils.Set<UILiveEffect>(ref this.InfoInnerInnerBg_UILiveEffect, "InfoInnerInnerBg_UILiveEffect", dic);
      InstaFinderUtils.Set<UILiveEffect>(ref this.Arrow_UILiveEffect, "Arrow_UILiveEffect", dic);
      InstaFinderUtils.Set<UILiveEffect>(ref this.ArrowInner_UILiveEffect, "ArrowInner_UILiveEffect", dic);
      InstaFinderUtils.Set<UILiveEffect>(ref this.upgradeButton_UILiveEffect, "upgradeButton_UILiveEffect", dic);
      InstaFinderUtils.Set<UISprite>(ref this.selectionIcon_UISprite, "selectionIcon_UISprite", dic);
      InstaFinderUtils.Set<UISprite>(ref this.selectionIconFill_UISprite, "selectionIconFill_UISprite", dic);
      InstaFinderUtils.Set<UISprite>(ref this.fancyNameBG_UISprite, "fancyNameBG_UISprite", dic);
      InstaFinderUtils.Set<UISprite>(ref this.fancyCrown_UISprite, "fancyCrown_UISprite", dic);
      InstaFinderUtils.Set<UISprite>(ref this.InfoButton_UISprite, "InfoButton_UISprite", dic);
      InstaFinderUtils.Set<UISprite>(ref this.InfoInnerBg_UISprite, "InfoInnerBg_UISprite", dic);
      InstaFinderUtils.Set<UISprite>(ref this.InfoInnerInnerBg_UISprite, "InfoInnerInnerBg_UISprite", dic);
      InstaFinderUtils.Set<UISprite>(ref this.upgradeContainer_UISprite, "upgradeContainer_UISprite", dic);
      InstaFinderUtils.Set<UISprite>(ref this.Arrow_UISprite, "Arrow_UISprite", dic);
      InstaFinderUtils.Set<UISprite>(ref this.ArrowInner_UISprite, "ArrowInner_UISprite", dic);
      InstaFinderUtils.Set<UISprite>(ref this.upgradeButton_UISprite, "upgradeButton_UISprite", dic);
      InstaFinderUtils.Set<UISprite>(ref this.UpgradeBlack_UISprite, "UpgradeBlack_UISprite", dic);
      InstaFinderUtils.Set<UISprite>(ref this.selector_UISprite, "selector_UISprite", dic);
      InstaFinderUtils.Set<UIWidget>(ref this.CmpUnitRosterSlot_UIWidget, "CmpUnitRosterSlot_UIWidget", dic);
      InstaFinderUtils.Set<UIWidget>(ref this.dockWidget_UIWidget, "dockWidget_UIWidget", dic);
      // start add widgets to map
      {
        // Records the starting depth of every child UIWidget in the inherited _initialDepths map.
        // This reads CmpUnitRosterSlot_Transform, so it must stay after that field is bound above.
        var widgets = CmpUnitRosterSlot_Transform.GetComponentsInChildren<UIWidget>();
        widgets.Foreach(w => _initialDepths.Add(w, w.depth));
      }
    }

    public static CmpUnitRosterSlot Spawn(Transform parent)
    {
      CmpUnitRosterSlot rtn = TinyCmp.ObjFromPrefab<CmpUnitRosterSlot>(ref prefab,CMP_NAME,parent);
      // Only an object that has never run Instafind gets this setup. A reused object keeps its
      // bound fields, effects and currency button.
      if(!rtn.instafound)
      {
        rtn.Instafind();

        // The unit name starts hidden; SetSelected later shows it only for the selected slot.
        rtn.unitName_Transform.SetActive(false);
        // Wraps every child widget so Highlight can run one effect across the whole slot.
        rtn.effects = TinySprite.Init(rtn.CmpUnitRosterSlot_UIWidget.transform.GetComponentsInChildren<UIWidget>());
        // The currency button is created inside the upgrade dock and starts hidden. ShowUpgrade is
        // the only code here that shows it.
        rtn.currencyButton = CmpCurrencyButton.Spawn(rtn.upgradeButtonDock_Transform);
        rtn.currencyButton.transform.SetActive(false);
      }
      return rtn;
    }

    /// <summary>
    /// Filled once in Spawn; Highlight expects it to be set.
    /// </summary>
    TinySprite[] effects;

    /// <summary>
    /// Applies the shared button-click highlight settings to every child widget wrapped in effects.
    /// </summary>
    public void Highlight()
    {
      var args = GameDefinition.buttonClickHighlight;
      effects.RunFuncOnAll(x => x.Highlight(args));
    }

    /// <summary>
    /// Resets the slot for a new card, then fills it. It clears the level-up callback, hides the
    /// info and upgrade UI, and rebuilds the collider list. The info button gets no handler until
    /// ShowInfo runs. It must run before ShowInfo, SetUpgradeButton, ShowUpgrade, SetActive or
    /// ClickedUpgradeButton, because those read the state it sets. A null cardInst leaves progress
    /// and level at 0 and canUpgrade false.
    /// </summary>
    public void SetContent(int rosterId, CardInst cardInst, GameObject follow, Action<int> clickCallback, Camera cam, SceneProp sceneProp = null)
    {
      onLevelupCallback = null;
      this.cardInst = cardInst;
      _sceneProp = sceneProp;
      sceneProp = null;

      this.InfoInnerInnerBg_UILiveEffect.SetEnabledIfNot(false);
      canUpgrade = false;
      selector_TinyButton.clickCallback = Clicked;
      InfoButton_TinyButton.clickCallback = null;
      upgradeContainer_Transform.SetActive(false);
      // SetActive toggles exactly these two colliders. The upgrade button collider is not in the
      // list.
      colliders = new Collider2D[]{InfoButton_BoxCollider2D, selector_BoxCollider2D};
      this.cam = cam;

      this.rosterId = rosterId;

      // The progress bar and the mana display are created on the first SetContent call only. Later
      // calls reuse them and just refresh their content.
      if(_unitProgress == null)
      {
        _unitProgress = CmpUnitProgressBar.Spawn(unitProgressDock_Transform);
      }

      if(manaDisplay == null)
      {
        manaDisplay = CmpManaCostDisplay.Spawn(manaCostDock_Transform);
      }

      this._clickCallback = clickCallback;
      InfoButton_Transform.SetActive(false);
      fancyName_Transform.SetActive(false);
      bool hasCard = cardInst != null;
      int inputProgress = (hasCard) ? cardInst.progress : 0;

      int inputLevel = (hasCard) ? cardInst.level : 0;

      bool isMaxedOut = false;
      UnitLevelRarityProgression progression = null;
      // Troops show their mana cost and plain name. Heroes hide the mana dock and show the fancy
      // name instead. Any other card type skips both branches, so progression stays null.
      if(hasCard && cardInst.CardDef.cardType == eCardType.Troop)
      {
        fighterDef = TinyDefinition.LookupDefinition<TeamFighterDef>(cardInst.CardDef.typeDefId);
        rarity = fighterDef.rarity;

        manaCostDock_Transform.SetActive(true);
        manaDisplay.SetContent(cardInst.CardDef.manaCost);

        progression = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(inputLevel, fighterDef.rarity, out isMaxedOut);

        unitName_UILabel.text = fighterDef.Name;
      }
      else if(hasCard && cardInst.CardDef.cardType == eCardType.Hero)
      {
        // Heroes set no rarity, so the progress bar gets eRarityType.Null for them.
        rarity = eRarityType.Null;

        _princessDef = TinyDefinition.LookupDefinition<PrincessDef>(cardInst.CardDef.typeDefId);

        manaCostDock_Transform.SetActive(false);

        progression = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(inputLevel, _princessDef.rarity, out isMaxedOut);

        fancyName_UILabel.text = _princessDef.Name;
        fancyName_Transform.SetActive(true);

        // The fancy name is lifted to the top edge of the displayed hero's Spine mesh bounds,
        // converted to UI space, and then popped in. Without a skeleton it keeps its current
        // position.
        sceneProp = ScreenMain.currentPrincessDisplayUnit;
        if(sceneProp != null && sceneProp.spineSkeleton != null)
        {
          Bounds bounds = sceneProp.SpineRenderer_MeshRenderer.bounds;
          float y = TinyUI.WorldToUI(bounds.max).y;
          fancyName_Transform.SetY(y);
          Highlight();
          TinyCR.Pop(fancyName_Transform, 0.2f, 0.4f);
        }
      }
      // isMaxedOut can only become true inside a card branch, so cardInst is non-null here. A
      // maxed card gets a bar with zero target and no rarity.
      if(isMaxedOut)
      {
        // The () => !hidden delegates read the hidden field each time they are called, so the bar
        // sees later SetActive changes.
        _unitProgress.SetContent(inputLevel, cardInst.progress, 0, true, eRarityType.Null, () => !hidden, false);
      }
      else
      {
        // Integer division makes this true once progress reaches the amount. For example, 7 / 5 =
        // 1 gives true, while 4 / 5 = 0 gives false. A null or zero amount is treated as not
        // upgradable, which also avoids dividing by zero.
        canUpgrade = (progression == null || progression.amount == 0) ? false : (inputProgress / progression.amount >= 1);
        _unitProgress.SetContent(inputLevel, inputProgress, (progression != null) ? progression.amount : 0, false, rarity, () => !hidden, false);
      }
      _follow = follow;

      // Places the slot right away, so it does not show at a stale position until the next follow
      // update.
      UpdateFollowPos();
    }

    /// <summary>
    /// Shows the info button and wires it to onClick. It uses canUpgrade from the last SetContent,
    /// so call it after SetContent.
    /// </summary>
    public void ShowInfo(Action onClick)
    {
      InfoButton_Transform.SetActive(true);
      TinyCR.Pop(InfoButton_Transform, 0.1f, 0.1f);
      InfoButton_TinyButton.clickCallback = onClick;
      infolabel_UILabel.text = TinyLoc.GetText("ui_common_info");
      InfoInnerInnerBg_UISprite.color = Colors.activeBlue;
      // An upgradable card swaps the label text to upgrade and turns on the live effect. The blue
      // color set above still applies.
      if(canUpgrade)
      {
        infolabel_UILabel.text = TinyLoc.GetText("ui_common_upgrade");
        InfoInnerInnerBg_UILiveEffect.SetEnabledIfNot(true);
      }
    }

    public void SetUpgradeButton(Action onLevelupCallback)
    {
      // The button appears only when the card can upgrade and at least one display unit exists.
      // ClickedUpgradeButton searches that list for the matching unit.
      if(canUpgrade && ScreenMain.currentDisplayUnits.Count > 0)
      {
        upgradeContainer_Transform.SetActive(true);
        this.onLevelupCallback = onLevelupCallback;
        upgradeButton_TinyButton.clickCallback = ClickedUpgradeButton;
      }
      else
      {
        upgradeContainer_Transform.SetActive(false);
      }
    }

    /// <summary>
    /// Reports the roster click first, then opens the unit details popup for this slot's card.
    /// </summary>
    public void ClickedUpgradeButton()
    {
      Clicked();
      SceneProp foundProp = null;
      // Looks for the display unit with the same cardDefId; the second delegate tests whether one
      // has been found. If none matches, foundProp stays null and the popup gets a null sceneProp.
      ScreenMain.currentDisplayUnits.RunFuncOnAll(prop => 
      {
        if(prop.cardDefId == cardInst.cardDefId)
        {
          foundProp = prop;
        }
      }, p => foundProp != null);

      // Passes on the callback stored by SetUpgradeButton; it is null if that method never enabled
      // the button.
      TinyUI.Queue<PopupUnitDetails>(true, new PopupUnitDetailsRequest(){card = cardInst, sceneProp = foundProp, onLevelUpCallback = onLevelupCallback});
      
    }

    /// <summary>
    /// Swaps the info button for the currency button. The progression check uses the card stored by
    /// SetContent. The button stays visible only when a unitDef is given, the card is not maxed,
    /// and progress covers the amount.
    /// </summary>
    public void ShowUpgrade(Action onClick, UnitDef unitDef, CardInst cardInst)
    {  
      InfoButton_Transform.SetActive(false);
      if(unitDef != null)
      {
        currencyButton.transform.SetActive(true);
        TinyCR.Pop(currencyButton.transform, 0.1f, 0.1f);

        bool isMaxedOut = false;
        var progression = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(this.cardInst.level, unitDef.rarity, out isMaxedOut);
        // For example, progress 10 against amount 8 can afford the upgrade, and the button shows
        // that progression's soft-currency cost. A null progression cannot afford it.
        bool canAfford = (progression != null && this.cardInst.progress >= progression.amount);
        if(!isMaxedOut && canAfford)
        {
          currencyButton.SetContent(eCurrencyType.SoftCurrency, progression.cost, onClick, TinyLoc.GetText("ui_common_upgrade"));
        }
        else
        {
          currencyButton.transform.SetActive(false);
        }
      }
      else
      {
        currencyButton.transform.SetActive(false);
      }
    }

    /// <summary>
    /// Does nothing until SetContent has supplied both a follow target and a camera. yOffset shifts
    /// the followed position before it is projected into UI space.
    /// </summary>
    public void UpdateFollowPos(float yOffset = 0f)
    {
      if(_follow != null && cam != null)
      {
        transform.position = (NGUIMath.WorldToLocalPoint(_follow.transform.position.ModY(yOffset), cam, TinyUI.camera)).Vec2();
        if(ScreenMain.instance != null)
        {
          var minCameraDist = ScreenMain.instance.unitUIScaleMinDist;
          var maxCameraDist = ScreenMain.instance.unitUIScaleMaxDist;
          var maxScale = ScreenMain.instance.unitUIScaleMin;
          var minScale = ScreenMain.instance.unitUIScaleMax;
          var distance = Mathf.Abs(cam.transform.position.z);
          // Maps the camera's distance along z onto 0..1 between the two distance settings. For
          // example, with min 10, max 20 and distance 15, t is 0.5, so the scale is halfway
          // between the settings. Past the max distance the scale reaches unitUIScaleMin.
          var lerpValue = Mathf.Clamp01((distance - minCameraDist) / (maxCameraDist - minCameraDist));
          var adjScale = Mathf.Lerp(minScale, maxScale, lerpValue);
          transform.localScale = new Vector3(adjScale, adjScale);
        }

        // This branch reads the public sceneProp field. When a hero skeleton is present, the fancy
        // name eases toward the mesh's top edge. fancyNameV carries the smoothing velocity between
        // frames.
        if(sceneProp != null && sceneProp.spineSkeleton != null && cardInst != null && cardInst.CardDef.cardType == eCardType.Hero)
        {
          Bounds bounds = sceneProp.SpineRenderer_MeshRenderer.bounds;
          float toY = TinyUI.WorldToUI(bounds.max).y;
          float y = fancyName_Transform.position.y.SmoothTo(toY, ref fancyNameV, FANCY_NAME_SMOOTH_TIME);
          fancyName_Transform.SetY(y);
        }

      }
    }

    public SceneProp sceneProp;
    public CmpCurrencyButton currencyButton;
    public CmpManaCostDisplay manaDisplay;
    private CmpUnitProgressBar _unitProgress;

    public int rosterId;
    public CardInst cardInst;
    public eRarityType rarity;
    public TeamFighterDef fighterDef;
    PrincessDef _princessDef;
    private bool _selected;
    Action<int> _useCallback;
    Action<int> _clickCallback;
    GameObject _follow;
    SceneProp _sceneProp;

    /// <summary>
    /// Always sets the collider enabled state, but fades only when the visible state actually
    /// changes. This means repeated calls with the same value start no new fade. colliders comes
    /// from SetContent, so this needs SetContent to have run first.
    /// </summary>
    public void SetActive(bool enabled)
    {
      colliders.RunFuncOnAll(x => x.enabled = enabled);

      if(enabled && hidden)
      {
        hidden = false;
        // Each fade starts from the current alpha, so a fade that interrupts another continues
        // from where it was.
        GAME.RunCR(TinyCR.Fade(a => CmpUnitRosterSlot_UIWidget.alpha = a, CmpUnitRosterSlot_UIWidget.alpha, 1f, 0.2f));
      }
      else if(!enabled && !hidden)
      {
        hidden = true;
        GAME.RunCR(TinyCR.Fade(a => CmpUnitRosterSlot_UIWidget.alpha = a, CmpUnitRosterSlot_UIWidget.alpha, 0f, 0.2f));
      }
    }

    public Camera cam;

    public Collider2D[] colliders;

    public bool hidden;
    public bool canUpgrade;
    /// <summary>
    /// Velocity state for SmoothTo in UpdateFollowPos. FANCY_NAME_SMOOTH_TIME is the smoothing time
    /// it uses.
    /// </summary>
    public float fancyNameV;
    public const float FANCY_NAME_SMOOTH_TIME = 1f;

    /// <summary>
    /// Always hides the info button and the selection icon; the unit name is shown only for the
    /// selected slot.
    /// </summary>
    public void SetSelected(bool selected)
    {
      InfoButton_Transform.SetActive(false);
      selectionIcon_Transform.SetActive(false);
      unitName_Transform.SetActive(selected);
    }

    /// <summary>
    /// This is the selector button's handler from SetContent. It reports this slot's rosterId to
    /// the stored click callback.
    /// </summary>
    public void Clicked()
    {
      _clickCallback.SafeInvoke(rosterId);
    }

    /// <summary>
    /// Opens the unit details popup only when a card is set. After a level-up it refreshes the team
    /// edit screen if that screen is showing, and otherwise centers the inner team view.
    /// </summary>
    public void InfoClick()
    {
      if(cardInst != null)
      {
        TinyUI.Queue<PopupUnitDetails>(true, new PopupUnitDetailsRequest()
        {
          card = cardInst,
          sceneProp = _sceneProp,
          onLevelUpCallback = ()=>
          {
            if(TinyUI.IsShowingUI<ScreenTeamEdit>())
            {
              ScreenTeamEdit.instance.Show();
            }
            else
            {
              InnerScreenTeam.instance.CenterOnEntire();
            }
          }
        });
      }
    }

    /// <summary>
    /// Runs the base teardown first, then despawns the slot under CMP_NAME.
    /// </summary>
    public override void Destroy()
    {
      base.Destroy();
      TinyObjectPooling.Despawn(this, CMP_NAME);
    }

    /// <summary>
    /// Set by SetUpgradeButton, cleared by each SetContent, and passed on to the popup by
    /// ClickedUpgradeButton.
    /// </summary>
    public System.Action onLevelupCallback;
  }

}
