/*
 * Drives the level-up popup: Awake wires each named child component into a field and records the
 * popup as the static instance, and SetContent fills in the level, bonus message, icon and
 * percentage from a PlayerLevelUpContent. On open, TransInCR hides the button container, fades the
 * panel in and runs LevelUpEffect. That effect flashes the widgets, bursts particles and pops the
 * stars, then 0.7 seconds later fades in either a next button or a close button. The buttons do
 * nothing from Init until that fade finishes, so the popup cannot be dismissed mid-animation. The
 * stored onClose callback and the static pausePlayerXpBarTick flag tell the rest of the game when
 * the popup has moved on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
  public partial class PopupLevelUp : UIBase
  {
    /// <summary>
    /// Particle settings spawned by LevelUpEffect at the world position of the level icon.
    /// </summary>
    public ParticleEffectArgs starPoof;
    /// <summary>
    /// Taken from the content in SetContent and invoked by NextLevelup, OnClosed and TransOutCR.
    /// NonSerialized keeps Unity from saving it with the component.
    /// </summary>
    [NonSerialized]
    public Action onClose;
    /// <summary>
    /// Flash targets built in Awake from the popup's child widgets. LevelUpEffect highlights all of
    /// them at once.
    /// </summary>
    private TinySprite[] fullFlashEffect;
    /// <summary>
    /// Holds the most recent popup to run Awake. Nothing in this class clears it.
    /// </summary>
    public static PopupLevelUp instance;
    /// <summary>
    /// Static, so it is shared by every popup of this type. NextLevelup and TransOutCR reset it to
    /// false when the popup hands control back.
    /// </summary>
    public static bool pausePlayerXpBarTick;

    /// <summary>
    /// Builds one dictionary of components over the popup's GameObject, then fills each field by
    /// looking up a string key that matches the field's name in the other part of the class.
    /// </summary>
    public void Awake()
    {
      Dictionary<string, Component> components;
      InstaFinderUtils.Dic(this.gameObject, out components);
      InstaFinderUtils.Set<BoxCollider2D>(ref this.Dim_BoxCollider2D, "Dim_BoxCollider2D", components);
      InstaFinderUtils.Set<BoxCollider2D>(ref this.collectButton_BoxCollider2D, "collectButton_BoxCollider2D", components);
      InstaFinderUtils.Set<PopupLevelUp>(ref this.PopupLevelUp_PopupLevelUp, "PopupLevelUp_PopupLevelUp", components);
      InstaFinderUtils.Set<TinyButton>(ref this.Dim_TinyButton, "Dim_TinyButton", components);
      InstaFinderUtils.Set<TinyButton>(ref this.collectButton_TinyButton, "collectButton_TinyButton", components);
      InstaFinderUtils.Set<TinyLabel>(ref this.levelLabel_TinyLabel, "levelLabel_TinyLabel", components);
      InstaFinderUtils.Set<TinyLabel>(ref this.titleLabel_TinyLabel, "titleLabel_TinyLabel", components);
      InstaFinderUtils.Set<TinyLabel>(ref this.messageLabel_TinyLabel, "messageLabel_TinyLabel", components);
      InstaFinderUtils.Set<TinyLabel>(ref this.statsLabel_TinyLabel, "statsLabel_TinyLabel", components);
      InstaFinderUtils.Set<TinyLabel>(ref this.collectButtonLabel_TinyLabel, "collectButtonLabel_TinyLabel", components);
      InstaFinderUtils.Set<Transform>(ref this.PopupLevelUp_Transform, "PopupLevelUp_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.Dim_Transform, "Dim_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.Window_Transform, "Window_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.confirmContainer_Transform, "confirmContainer_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.levelGlow1_Transform, "levelGlow1_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.levelGlow2_Transform, "levelGlow2_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.levelLabel_Transform, "levelLabel_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.titleLabel_Transform, "titleLabel_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.messageLabel_Transform, "messageLabel_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.statsLabel_Transform, "statsLabel_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.iconLevelUp_Transform, "iconLevelUp_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.CollectContainer_Transform, "CollectContainer_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.collectButton_Transform, "collectButton_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.collectButtonLabel_Transform, "collectButtonLabel_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.collectButtonLight_Transform, "collectButtonLight_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.collectButtonBlack_Transform, "collectButtonBlack_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.windowContainer_Transform, "windowContainer_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.whiteBacking_Transform, "whiteBacking_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.blackBacking_Transform, "blackBacking_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.lightOutline_Transform, "lightOutline_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.lightBacking_Transform, "lightBacking_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.fillBacking_Transform, "fillBacking_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.starLeft_Transform, "starLeft_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.starLeftTop_Transform, "starLeftTop_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.starRight_Transform, "starRight_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.starRightTop_Transform, "starRightTop_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.WhiteDetail_TR_Transform, "WhiteDetail_TR_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.WhiteDetail_TL_Transform, "WhiteDetail_TL_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.WhiteDetail_BL_Transform, "WhiteDetail_BL_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.WhiteDetail_BR_Transform, "WhiteDetail_BR_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.WhiteDetail_R_Transform, "WhiteDetail_R_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.WhiteDetail_L_Transform, "WhiteDetail_L_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.upperContainer_Transform, "upperContainer_Transform", components);
      InstaFinderUtils.Set<Transform>(ref this.upperBlackBacking_Transform, "upperBlackBacking_Transform", components);
      InstaFinderUtils.Set<UILabel>(ref this.levelLabel_UILabel, "levelLabel_UILabel", components);
      InstaFinderUtils.Set<UILabel>(ref this.titleLabel_UILabel, "titleLabel_UILabel", components);
      InstaFinderUtils.Set<UILabel>(ref this.messageLabel_UILabel, "messageLabel_UILabel", components);
      InstaFinderUtils.Set<UILabel>(ref this.statsLabel_UILabel, "statsLabel_UILabel", components);
      InstaFinderUtils.Set<UILabel>(ref this.collectButtonLabel_UILabel, "collectButtonLabel_UILabel", components);
      InstaFinderUtils.Set<UILiveEffect>(ref this.levelGlow1_UILiveEffect, "levelGlow1_UILiveEffect", components);
      InstaFinderUtils.Set<UILiveEffect>(ref this.levelGlow2_UILiveEffect, "levelGlow2_UILiveEffect", components);
      InstaFinderUtils.Set<UILiveEffect>(ref this.levelLabel_UILiveEffect, "levelLabel_UILiveEffect", components);
      InstaFinderUtils.Set<UIPanel>(ref this.PopupLevelUp_UIPanel, "PopupLevelUp_UIPanel", components);
      InstaFinderUtils.Set<UISprite>(ref this.Dim_UISprite, "Dim_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.levelGlow1_UISprite, "levelGlow1_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.levelGlow2_UISprite, "levelGlow2_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.iconLevelUp_UISprite, "iconLevelUp_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.collectButton_UISprite, "collectButton_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.collectButtonLight_UISprite, "collectButtonLight_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.collectButtonBlack_UISprite, "collectButtonBlack_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.whiteBacking_UISprite, "whiteBacking_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.blackBacking_UISprite, "blackBacking_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.lightBacking_UISprite, "lightBacking_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.fillBacking_UISprite, "fillBacking_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.starLeft_UISprite, "starLeft_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.starLeftTop_UISprite, "starLeftTop_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.starRight_UISprite, "starRight_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.starRightTop_UISprite, "starRightTop_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.WhiteDetail_TR_UISprite, "WhiteDetail_TR_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.WhiteDetail_TL_UISprite, "WhiteDetail_TL_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.WhiteDetail_BL_UISprite, "WhiteDetail_BL_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.WhiteDetail_BR_UISprite, "WhiteDetail_BR_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.WhiteDetail_R_UISprite, "WhiteDetail_R_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.WhiteDetail_L_UISprite, "WhiteDetail_L_UISprite", components);
      InstaFinderUtils.Set<UISprite>(ref this.upperBlackBacking_UISprite, "upperBlackBacking_UISprite", components);
      InstaFinderUtils.Set<UIWidget>(ref this.CollectContainer_UIWidget, "CollectContainer_UIWidget", components);
      PopupLevelUp.instance = this;
      // GetComponentsInChildren skips inactive objects by default, so only widgets active at Awake
      // are gathered for the flash.
      this.fullFlashEffect = TinySprite.Init(this.transform.GetComponentsInChildren<UIWidget>());
    }

    public override void Init()
    {
      base.Init();
      // Both callbacks start null, so no click can close or advance the popup until ShowCloseCR or
      // ShowNextCR wires them after the container fade.
      this.collectButton_TinyButton.clickCallback = null;
      this.Dim_TinyButton.clickCallback = null;
      // The dim sprite is sized to TinyUI's maximum dimensions so the dim layer, which is itself a
      // button, spans that area behind the window.
      TinyUI.SetMaxDimensions(this.Dim_UISprite);
      this.Dim_TinyButton.ignoreOnPressFeedback = true;
      // Escape stays off until ShowCloseCR turns it on. The next-level path never enables it.
      this.closeWithEscape = false;
    }

    public override void Tick(float dt) => base.Tick(dt);

    public override void Cleanup() => base.Cleanup();

    /// <summary>
    /// If the content is of any other type, or is null, every label and onClose keep their previous
    /// values after the base call.
    /// </summary>
    public override void SetContent(object content = null)
    {
      base.SetContent(content);
      if (!(content is PlayerLevelUpContent playerLevelUpContent))
        return;
      this.levelLabel_UILabel.text = playerLevelUpContent.newLevel.ToString();
      // Without a previous level definition, only the level number and onClose update. The
      // message, icon and stats keep whatever they last showed.
      if (playerLevelUpContent.lastLevelDef != null)
      {
        ePlayerLevelUpgradeType upgradeType = playerLevelUpContent.lastLevelDef.upgradeType;
        // The enum's integer value is the suffix for both the localisation key and the sprite
        // name. A value of 3 gives level_up_name_3 and Icon_LevelToken3.
        string upgradeTypeNumber = ((int) upgradeType).ToString();
        this.messageLabel_UILabel.text = TinyLoc.GetText("level_up_aquire_bonus").Replace("{NAME}", TinyLoc.GetText("level_up_name_" + upgradeTypeNumber));
        this.iconLevelUp_UISprite.spriteName = "Icon_LevelToken" + ((int) upgradeType).ToString();
        // upgradeValue is a fraction shown as a whole percent. For example, 0.15 becomes 15, and
        // 0.125 becomes 12 because RoundToInt rounds a half to the even number.
        string percentText = Mathf.RoundToInt(playerLevelUpContent.lastLevelDef.upgradeValue * 100f).ToString();
        this.statsLabel_UILabel.text = TinyLoc.GetText("level_up_desc").Replace("{VALUE}", percentText).Replace("{BONUS_NAME}", TinyLoc.GetText("level_up_name_" + upgradeTypeNumber));
      }
      this.onClose = playerLevelUpContent.onClose;
    }

    /// <summary>
    /// Called from TransInCR once the panel has finished fading in.
    /// </summary>
    public void LevelUpEffect()
    {
      Game.PlaySound(eSoundFXType.PlayerLevelupExplosion);
      this.fullFlashEffect.RunFuncOnAll(x => x.Highlight(GameDefinition.buttonClickHighlight));
      CmpParticleEffect.Spawn(this.starPoof, (Vector2) this.iconLevelUp_UISprite.transform.position);
      TinyCR.Pop(this.starLeft_Transform, 0.2f, 0.2f);
      TinyCR.Pop(this.starLeftTop_Transform, 0.2f, 0.2f);
      TinyCR.Pop(this.starRightTop_Transform, 0.2f, 0.2f);
      TinyCR.Pop(this.starRight_Transform, 0.2f, 0.2f);
      // After 0.7 seconds, the overlay's displayed level is compared with the player's actual
      // level. If the overlay is still behind, for example showing 4 while the player is at 6, the
      // next button appears. Otherwise the close button appears.
      MonoBehaviorUtility.DelayedFunction(() =>
      {
        if ((double) ScreenOverlay.instance.currentLevel < (double) PlayerManager.PlayerLevel)
          this.ShowNextButton();
        else
          this.ShowCloseButton();
      }, 0.7f);
    }

    public void ShowCloseButton() => GAME.RunCR(this.ShowCloseCR());

    /// <summary>
    /// Callbacks are attached only after the container has fully faded in. Both the button and the
    /// dim layer close the popup, and escape is enabled.
    /// </summary>
    private System.Collections.IEnumerator ShowCloseCR()
    {
      yield return this.FadeInCR(this.CollectContainer_UIWidget);
      this.collectButton_TinyButton.clickCallback = new Action(this.Close);
      this.Dim_TinyButton.clickCallback = new Action(this.Close);
      this.closeWithEscape = true;
    }

    public void ShowNextButton() => GAME.RunCR(this.ShowNextCR());

    /// <summary>
    /// Uses the same fade as ShowCloseCR, but both click targets advance to the next level-up, and
    /// escape stays disabled.
    /// </summary>
    private System.Collections.IEnumerator ShowNextCR()
    {
      yield return this.FadeInCR(this.CollectContainer_UIWidget);
      this.collectButton_TinyButton.clickCallback = new Action(this.NextLevelup);
      this.Dim_TinyButton.clickCallback = new Action(this.NextLevelup);
    }

    /// <summary>
    /// Keeps the popup open. The container fades out while both callbacks are cleared at once, so a
    /// second click during the fade does nothing.
    /// </summary>
    private void NextLevelup()
    {
      GAME.RunCR(this.FadeOutCR(this.CollectContainer_UIWidget));
      this.collectButton_TinyButton.clickCallback = null;
      this.Dim_TinyButton.clickCallback = null;
      (this.onClose).SafeInvoke();
      PopupLevelUp.pausePlayerXpBarTick = false;
    }

    /// <summary>
    /// The container alpha is zeroed before the panel fades, so the buttons stay hidden during the
    /// entrance. The tutorial click shield is dropped only after LevelUpEffect has started its
    /// delayed timer.
    /// </summary>
    public override System.Collections.IEnumerator TransInCR()
    {
      this.CollectContainer_UIWidget.alpha = 0.0f;
      yield return this.FadeInCR(this.panel);
      this.LevelUpEffect();
      ScreenOverlay.instance.EnableTutorialClickShield(false);
    }

    public override void OnClosed()
    {
      (this.onClose).SafeInvoke();
      base.OnClosed();
    }

    /// <summary>
    /// onClose and the XP bar flag are released only after the panel has fully faded out.
    /// </summary>
    public override System.Collections.IEnumerator TransOutCR()
    {
      yield return this.FadeOutCR(this.panel);
      (this.onClose).SafeInvoke();
      PopupLevelUp.pausePlayerXpBarTick = false;
    }
  }
}
