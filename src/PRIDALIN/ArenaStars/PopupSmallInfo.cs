/*
 * A small information popup: Awake resolves its child components by name and wires the close
 * buttons, Init records the overlay mask then in effect, and SetContent fills the title, icon,
 * body and recharge text from a SmallInfoContent. TransInCR shows showMask, fades the dim layer
 * and panel in, then highlights the icon. TransOutCR detaches the dim click, restores the recorded
 * mask and fades both out. Init must run before TransOutCR so that prevMask holds the mask to
 * restore.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
  public class PopupSmallInfo : UIBase
  {
    /// <summary>
    /// These component references are not saved by Unity; Awake fills each one by looking up a key
    /// equal to the field's own name.
    /// </summary>
    [System.NonSerialized]
    public BoxCollider2D exitButtonBacking_BoxCollider2D;
    [System.NonSerialized]
    public BoxCollider2D Dim_BoxCollider2D;
    [System.NonSerialized]
    public PopupSmallInfo PopupSmallInfo_PopupSmallInfo;
    [System.NonSerialized]
    public TinyButton exitButtonBacking_TinyButton;
    [System.NonSerialized]
    public TinyButton Dim_TinyButton;
    [System.NonSerialized]
    public TinyLabel Title_TinyLabel;
    [System.NonSerialized]
    public TinyLabel UltimateLabel_TinyLabel;
    [System.NonSerialized]
    public TinyLabel Body_TinyLabel;
    [System.NonSerialized]
    public TinyLabel RechargeLabel_TinyLabel;
    [System.NonSerialized]
    public Transform PopupSmallInfo_Transform;
    [System.NonSerialized]
    public Transform Main_Transform;
    [System.NonSerialized]
    public Transform BG_Transform;
    [System.NonSerialized]
    public Transform exitButtonBacking_Transform;
    [System.NonSerialized]
    public Transform exitButton_Transform;
    [System.NonSerialized]
    public Transform exitIcon_Transform;
    [System.NonSerialized]
    public Transform TitleBG_Transform;
    [System.NonSerialized]
    public Transform Icon_Transform;
    [System.NonSerialized]
    public Transform iconBacking_Transform;
    [System.NonSerialized]
    public Transform iconWhiteBacking_Transform;
    [System.NonSerialized]
    public Transform BodyBG_Transform;
    [System.NonSerialized]
    public Transform TimeIcon_Transform;
    [System.NonSerialized]
    public Transform Title_Transform;
    [System.NonSerialized]
    public Transform UltimateLabel_Transform;
    [System.NonSerialized]
    public Transform UltimateIconBackLeft_Transform;
    [System.NonSerialized]
    public Transform UltimateIconLeft_Transform;
    [System.NonSerialized]
    public Transform UltimateIconBackRight_Transform;
    [System.NonSerialized]
    public Transform UltimateIconLeftRight_Transform;
    [System.NonSerialized]
    public Transform Body_Transform;
    [System.NonSerialized]
    public Transform RechargeLabel_Transform;
    [System.NonSerialized]
    public Transform Dim_Transform;
    [System.NonSerialized]
    public UILabel Title_UILabel;
    [System.NonSerialized]
    public UILabel UltimateLabel_UILabel;
    [System.NonSerialized]
    public UILabel Body_UILabel;
    [System.NonSerialized]
    public UILabel RechargeLabel_UILabel;
    [System.NonSerialized]
    public UIPanel PopupSmallInfo_UIPanel;
    [System.NonSerialized]
    public UISprite BG_UISprite;
    [System.NonSerialized]
    public UISprite exitButtonBacking_UISprite;
    [System.NonSerialized]
    public UISprite exitButton_UISprite;
    [System.NonSerialized]
    public UISprite exitIcon_UISprite;
    [System.NonSerialized]
    public UISprite TitleBG_UISprite;
    [System.NonSerialized]
    public UISprite Icon_UISprite;
    [System.NonSerialized]
    public UISprite iconBacking_UISprite;
    [System.NonSerialized]
    public UISprite iconWhiteBacking_UISprite;
    [System.NonSerialized]
    public UISprite BodyBG_UISprite;
    [System.NonSerialized]
    public UISprite TimeIcon_UISprite;
    [System.NonSerialized]
    public UISprite UltimateIconBackLeft_UISprite;
    [System.NonSerialized]
    public UISprite UltimateIconLeft_UISprite;
    [System.NonSerialized]
    public UISprite UltimateIconBackRight_UISprite;
    [System.NonSerialized]
    public UISprite UltimateIconLeftRight_UISprite;
    [System.NonSerialized]
    public UISprite Dim_UISprite;
    [System.NonSerialized]
    public UIWidget Main_UIWidget;
    /// <summary>
    /// The overlay mask that was active before this popup opened, restored on close
    /// </summary>
    [System.NonSerialized]
    public OverlayElementType prevMask;
    /// <summary>
    /// The overlay mask display with this popup for current view
    /// </summary>
    [System.NonSerialized]
    public OverlayElementType showMask;

    /// <summary>
    /// Wraps Icon_UISprite. It is created in Awake, so TransInCR can highlight the icon once the
    /// fade-in ends.
    /// </summary>
    [System.NonSerialized]
    public TinySprite iconEffect;

    /// <summary>
    /// Every reference must be resolved here before the button callbacks are set and before any
    /// other method reads these fields.
    /// </summary>
    public void Awake ()
    {
      Dictionary<string, Component> dic;
      // Builds one lookup of the components under this GameObject. Each Set call below then reads
      // from it instead of searching the hierarchy again.
      InstaFinderUtils.Dic(gameObject, out dic);
      InstaFinderUtils.Set(ref exitButtonBacking_BoxCollider2D, "exitButtonBacking_BoxCollider2D", dic);
      InstaFinderUtils.Set(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", dic);
      InstaFinderUtils.Set(ref PopupSmallInfo_PopupSmallInfo, "PopupSmallInfo_PopupSmallInfo", dic);
      InstaFinderUtils.Set(ref exitButtonBacking_TinyButton, "exitButtonBacking_TinyButton", dic);
      InstaFinderUtils.Set(ref Dim_TinyButton, "Dim_TinyButton", dic);
      InstaFinderUtils.Set(ref Title_TinyLabel, "Title_TinyLabel", dic);
      InstaFinderUtils.Set(ref UltimateLabel_TinyLabel, "UltimateLabel_TinyLabel", dic);
      InstaFinderUtils.Set(ref Body_TinyLabel, "Body_TinyLabel", dic);
      InstaFinderUtils.Set(ref RechargeLabel_TinyLabel, "RechargeLabel_TinyLabel", dic);
      InstaFinderUtils.Set(ref PopupSmallInfo_Transform, "PopupSmallInfo_Transform", dic);
      InstaFinderUtils.Set(ref Main_Transform, "Main_Transform", dic);
      InstaFinderUtils.Set(ref BG_Transform, "BG_Transform", dic);
      InstaFinderUtils.Set(ref exitButtonBacking_Transform, "exitButtonBacking_Transform", dic);
      InstaFinderUtils.Set(ref exitButton_Transform, "exitButton_Transform", dic);
      InstaFinderUtils.Set(ref exitIcon_Transform, "exitIcon_Transform", dic);
      InstaFinderUtils.Set(ref TitleBG_Transform, "TitleBG_Transform", dic);
      InstaFinderUtils.Set(ref Icon_Transform, "Icon_Transform", dic);
      InstaFinderUtils.Set(ref iconBacking_Transform, "iconBacking_Transform", dic);
      InstaFinderUtils.Set(ref iconWhiteBacking_Transform, "iconWhiteBacking_Transform", dic);
      InstaFinderUtils.Set(ref BodyBG_Transform, "BodyBG_Transform", dic);
      InstaFinderUtils.Set(ref TimeIcon_Transform, "TimeIcon_Transform", dic);
      InstaFinderUtils.Set(ref Title_Transform, "Title_Transform", dic);
      InstaFinderUtils.Set(ref UltimateLabel_Transform, "UltimateLabel_Transform", dic);
      InstaFinderUtils.Set(ref UltimateIconBackLeft_Transform, "UltimateIconBackLeft_Transform", dic);
      InstaFinderUtils.Set(ref UltimateIconLeft_Transform, "UltimateIconLeft_Transform", dic);
      InstaFinderUtils.Set(ref UltimateIconBackRight_Transform, "UltimateIconBackRight_Transform", dic);
      InstaFinderUtils.Set(ref UltimateIconLeftRight_Transform, "UltimateIconLeftRight_Transform", dic);
      InstaFinderUtils.Set(ref Body_Transform, "Body_Transform", dic);
      InstaFinderUtils.Set(ref RechargeLabel_Transform, "RechargeLabel_Transform", dic);
      InstaFinderUtils.Set(ref Dim_Transform, "Dim_Transform", dic);
      InstaFinderUtils.Set(ref Title_UILabel, "Title_UILabel", dic);
      InstaFinderUtils.Set(ref UltimateLabel_UILabel, "UltimateLabel_UILabel", dic);
      InstaFinderUtils.Set(ref Body_UILabel, "Body_UILabel", dic);
      InstaFinderUtils.Set(ref RechargeLabel_UILabel, "RechargeLabel_UILabel", dic);
      InstaFinderUtils.Set(ref PopupSmallInfo_UIPanel, "PopupSmallInfo_UIPanel", dic);
      InstaFinderUtils.Set(ref BG_UISprite, "BG_UISprite", dic);
      InstaFinderUtils.Set(ref exitButtonBacking_UISprite, "exitButtonBacking_UISprite", dic);
      InstaFinderUtils.Set(ref exitButton_UISprite, "exitButton_UISprite", dic);
      InstaFinderUtils.Set(ref exitIcon_UISprite, "exitIcon_UISprite", dic);
      InstaFinderUtils.Set(ref TitleBG_UISprite, "TitleBG_UISprite", dic);
      InstaFinderUtils.Set(ref Icon_UISprite, "Icon_UISprite", dic);
      InstaFinderUtils.Set(ref iconBacking_UISprite, "iconBacking_UISprite", dic);
      InstaFinderUtils.Set(ref iconWhiteBacking_UISprite, "iconWhiteBacking_UISprite", dic);
      InstaFinderUtils.Set(ref BodyBG_UISprite, "BodyBG_UISprite", dic);
      InstaFinderUtils.Set(ref TimeIcon_UISprite, "TimeIcon_UISprite", dic);
      InstaFinderUtils.Set(ref UltimateIconBackLeft_UISprite, "UltimateIconBackLeft_UISprite", dic);
      InstaFinderUtils.Set(ref UltimateIconLeft_UISprite, "UltimateIconLeft_UISprite", dic);
      InstaFinderUtils.Set(ref UltimateIconBackRight_UISprite, "UltimateIconBackRight_UISprite", dic);
      InstaFinderUtils.Set(ref UltimateIconLeftRight_UISprite, "UltimateIconLeftRight_UISprite", dic);
      InstaFinderUtils.Set(ref Dim_UISprite, "Dim_UISprite", dic);
      InstaFinderUtils.Set(ref Main_UIWidget, "Main_UIWidget", dic);

      // Depends on Icon_UISprite, so it must come after the lookups above.
      iconEffect = new TinySprite();
      iconEffect.Init(Icon_UISprite);

      // The exit button and a tap on the dim layer both close the popup.
      exitButtonBacking_TinyButton.clickCallback = Close;
      Dim_TinyButton.clickCallback = Close;
    }

    /// <summary>
    /// Takes a snapshot of the overlay state before this popup changes it.
    /// </summary>
    public override void Init ()
    {
      base.Init();
      
      // Read before TransInCR calls ShowOverlayBits(showMask). Otherwise the popup's own mask
      // would be recorded and later restored.
      prevMask = ScreenOverlay.currentMask;

      // Stretches the dim sprite to the maximum dimensions so that taps anywhere outside the panel
      // land on Dim_TinyButton.
      TinyUI.SetMaxDimensions(Dim_UISprite);

      // The dim layer acts as a close area, so it gives no press feedback the way a normal button
      // does.
      Dim_TinyButton.ignoreOnPressFeedback = true;
    }

    /// <summary>
    /// No per-frame work of its own; the base update runs unchanged.
    /// </summary>
    public override void Tick (float dt)
    {
      base.Tick(dt);
    }

    /// <summary>
    /// Nothing extra to release; cleanup is left to the base class.
    /// </summary>
    public override void Cleanup ()
    {
      base.Cleanup();

    }

    /// <summary>
    /// Doesn't call base.SetContent. Null or any type other than SmallInfoContent leaves the
    /// current text and icon as they were.
    /// </summary>
    public override void SetContent (object content = null)
    {
      // A popup reused for different content keeps the labels from the last SmallInfoContent until
      // new content of that type arrives.
      if (content is SmallInfoContent)
      {
        SmallInfoContent info = content as SmallInfoContent;
        
        Title_UILabel.text = info.title;
        Icon_UISprite.spriteName = info.iconName;
        Body_UILabel.text = info.body;
        RechargeLabel_UILabel.text = info.rechargeLabel;

        // hide/show ultimate label
        UltimateLabel_Transform.SetActive(info.isUltimate);
      }
    }

    /// <summary>
    /// The overlay mask is applied before any fading, so it is already visible while the popup
    /// appears.
    /// </summary>
    public override IEnumerator TransInCR ()
    {
      GAME.ShowOverlayBits(showMask);

      // The dim fade is started and not waited on. It runs alongside the panel fade, which the
      // coroutine does wait for.
      StartCoroutine(FadeInCR(Dim_UISprite, 0.75f));
      yield return FadeInCR(PopupSmallInfo_UIPanel, 1);

      // Runs only after the panel fade has finished, so the highlight plays on a fully shown
      // popup.
      iconEffect.Highlight(GameDefinition.buttonClickHighlight);

      // Re-arms the close-on-tap that TransOutCR clears, so a popup reopened after closing
      // responds to the dim layer again.
      Dim_TinyButton.clickCallback = Close;
    }

    /// <summary>
    /// Closing reverses TransInCR, restoring the mask recorded in Init rather than one computed
    /// now.
    /// </summary>
    public override IEnumerator TransOutCR ()
    {
      // Cleared first so a tap on the dim layer during the fade-out can't call Close a second
      // time.
      Dim_TinyButton.clickCallback = null;
      // Restores the mask captured in Init so the overlay returns to the state it was in before
      // this popup opened.
      GAME.ShowOverlayBits(prevMask);

      // As on the way in, only the panel fade is waited on, so the coroutine ends once the panel
      // is hidden.
      StartCoroutine(FadeOutCR(Dim_UISprite, 0));
      yield return FadeOutCR(PopupSmallInfo_UIPanel, 0);
    }
  }
}
