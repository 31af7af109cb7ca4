/*
 * Shows a closable popup window. Awake resolves its many child components by name and points the
 * dim background, the yes button and the exit button all at Close, so each of the three dismisses
 * the popup the same way. SetContent keeps an optional PopupBetaContent. The window slides in and
 * out via MoveInCR and MoveOutCR on Window_Transform. Only after the slide-out finishes does
 * TransOutCR invoke the content's closeCallback, so the caller learns of the close once the window
 * has left the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace PRIDALIN.ArenaStars
{
    #region ACTUAL
    public class PopupBeta : UIBase
    {
        /// <summary>
        /// Runtime-only references that Unity does not serialize; Awake assigns each one by name
        /// from the map built over this object's hierarchy. Within this class, only the three
        /// TinyButtons and Window_Transform are used after that.
        /// </summary>
        [System.NonSerialized]
        public BoxCollider2D Dim_BoxCollider2D;
        [System.NonSerialized]
        public BoxCollider2D exitButtonBacking_BoxCollider2D;
        [System.NonSerialized]
        public BoxCollider2D yesButton_BoxCollider2D;
        [System.NonSerialized]
        public PopupBeta PopupBeta_PopupBeta;
        /// <summary>
        /// Dim background button; Awake points it at Close, so tapping outside the window dismisses
        /// the popup.
        /// </summary>
        [System.NonSerialized]
        public TinyButton Dim_TinyButton;
        /// <summary>
        /// Exit button backing; it carries the click for the exit control and closes the popup like
        /// the dim and yes buttons.
        /// </summary>
        [System.NonSerialized]
        public TinyButton exitButtonBacking_TinyButton;
        /// <summary>
        /// Yes button; it also calls Close. No other action is attached in this class, so
        /// confirming and dismissing end the same way, with the content callback after the
        /// slide-out.
        /// </summary>
        [System.NonSerialized]
        public TinyButton yesButton_TinyButton;
        /// <summary>
        /// Title, message and yes-button text each have a TinyLabel and a UILabel reference,
        /// resolved from the same object names. This class assigns no text to either.
        /// </summary>
        [System.NonSerialized]
        public TinyLabel titleLabel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel messageLabel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel yesButtonLabel_TinyLabel;
        [System.NonSerialized]
        public Transform PopupBeta_Transform;
        [System.NonSerialized]
        public Transform Dim_Transform;
        /// <summary>
        /// Window root that TransInCR and TransOutCR slide; the dim and its collider are not part
        /// of this movement.
        /// </summary>
        [System.NonSerialized]
        public Transform Window_Transform;
        [System.NonSerialized]
        public Transform exitButtonBacking_Transform;
        [System.NonSerialized]
        public Transform exitButton_Transform;
        [System.NonSerialized]
        public Transform exitIcon_Transform;
        [System.NonSerialized]
        public Transform confirmContainer_Transform;
        [System.NonSerialized]
        public Transform titleLabel_Transform;
        [System.NonSerialized]
        public Transform messageLabel_Transform;
        [System.NonSerialized]
        public Transform yesButton_Transform;
        [System.NonSerialized]
        public Transform yesButtonLabel_Transform;
        [System.NonSerialized]
        public Transform yesLightOutline_Transform;
        [System.NonSerialized]
        public Transform yesLightBacking_Transform;
        [System.NonSerialized]
        public Transform yesFill_Transform;
        [System.NonSerialized]
        public Transform yesFillShadow_Transform;
        /// <summary>
        /// Decorative window parts: backings, outline, corner details and upper container. Their
        /// transforms and sprites are only resolved here, never changed by this class.
        /// </summary>
        [System.NonSerialized]
        public Transform windowContainer_Transform;
        [System.NonSerialized]
        public Transform whiteBacking_Transform;
        [System.NonSerialized]
        public Transform blackBacking_Transform;
        [System.NonSerialized]
        public Transform lightOutline_Transform;
        [System.NonSerialized]
        public Transform lightBacking_Transform;
        [System.NonSerialized]
        public Transform fillBacking_Transform;
        [System.NonSerialized]
        public Transform WhiteDetail_TR_Transform;
        [System.NonSerialized]
        public Transform WhiteDetail_TL_Transform;
        [System.NonSerialized]
        public Transform WhiteDetail_BL_Transform;
        [System.NonSerialized]
        public Transform WhiteDetail_BR_Transform;
        [System.NonSerialized]
        public Transform upperContainer_Transform;
        [System.NonSerialized]
        public Transform upperBlackBacking_Transform;
        [System.NonSerialized]
        public UILabel titleLabel_UILabel;
        [System.NonSerialized]
        public UILabel messageLabel_UILabel;
        [System.NonSerialized]
        public UILabel yesButtonLabel_UILabel;
        /// <summary>
        /// Panel of the popup as found by name.
        /// </summary>
        [System.NonSerialized]
        public UIPanel PopupBeta_UIPanel;
        [System.NonSerialized]
        public UISprite Dim_UISprite;
        [System.NonSerialized]
        public UISprite exitButtonBacking_UISprite;
        [System.NonSerialized]
        public UISprite exitButton_UISprite;
        [System.NonSerialized]
        public UISprite exitIcon_UISprite;
        [System.NonSerialized]
        public UISprite yesButton_UISprite;
        [System.NonSerialized]
        public UISprite yesLightBacking_UISprite;
        [System.NonSerialized]
        public UISprite yesFillShadow_UISprite;
        [System.NonSerialized]
        public UISprite whiteBacking_UISprite;
        [System.NonSerialized]
        public UISprite blackBacking_UISprite;
        [System.NonSerialized]
        public UISprite lightBacking_UISprite;
        [System.NonSerialized]
        public UISprite fillBacking_UISprite;
        [System.NonSerialized]
        public UISprite WhiteDetail_TR_UISprite;
        [System.NonSerialized]
        public UISprite WhiteDetail_TL_UISprite;
        [System.NonSerialized]
        public UISprite WhiteDetail_BL_UISprite;
        [System.NonSerialized]
        public UISprite WhiteDetail_BR_UISprite;
        [System.NonSerialized]
        public UISprite upperBlackBacking_UISprite;

        /// <summary>
        /// Content from the most recent SetContent call; it is null when no content was given or
        /// the object was not a PopupBetaContent.
        /// </summary>
        PopupBetaContent _content;

        /// <summary>
        /// The click callbacks are wired once here rather than in Init, so they stay set for the
        /// life of this instance. They must come after the Set calls, which fill the button fields
        /// they use.
        /// </summary>
        public void Awake()
        {
            var nameToComponentMap = new Dictionary<string, Component>();
            InstaFinderUtils.Dic(gameObject, out nameToComponentMap);
            InstaFinderUtils.Set<BoxCollider2D>(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", nameToComponentMap);
            InstaFinderUtils.Set<BoxCollider2D>(ref exitButtonBacking_BoxCollider2D, "exitButtonBacking_BoxCollider2D", nameToComponentMap);
            InstaFinderUtils.Set<BoxCollider2D>(ref yesButton_BoxCollider2D, "yesButton_BoxCollider2D", nameToComponentMap);
            InstaFinderUtils.Set<PopupBeta>(ref PopupBeta_PopupBeta, "PopupBeta_PopupBeta", nameToComponentMap);
            InstaFinderUtils.Set<TinyButton>(ref Dim_TinyButton, "Dim_TinyButton", nameToComponentMap);
            InstaFinderUtils.Set<TinyButton>(ref exitButtonBacking_TinyButton, "exitButtonBacking_TinyButton", nameToComponentMap);
            InstaFinderUtils.Set<TinyButton>(ref yesButton_TinyButton, "yesButton_TinyButton", nameToComponentMap);
            InstaFinderUtils.Set<TinyLabel>(ref titleLabel_TinyLabel, "titleLabel_TinyLabel", nameToComponentMap);
            InstaFinderUtils.Set<TinyLabel>(ref messageLabel_TinyLabel, "messageLabel_TinyLabel", nameToComponentMap);
            InstaFinderUtils.Set<TinyLabel>(ref yesButtonLabel_TinyLabel, "yesButtonLabel_TinyLabel", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref PopupBeta_Transform, "PopupBeta_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref Dim_Transform, "Dim_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref Window_Transform, "Window_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref exitButtonBacking_Transform, "exitButtonBacking_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref exitButton_Transform, "exitButton_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref exitIcon_Transform, "exitIcon_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref confirmContainer_Transform, "confirmContainer_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref titleLabel_Transform, "titleLabel_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref messageLabel_Transform, "messageLabel_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref yesButton_Transform, "yesButton_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref yesButtonLabel_Transform, "yesButtonLabel_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref yesLightOutline_Transform, "yesLightOutline_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref yesLightBacking_Transform, "yesLightBacking_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref yesFill_Transform, "yesFill_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref yesFillShadow_Transform, "yesFillShadow_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref windowContainer_Transform, "windowContainer_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref whiteBacking_Transform, "whiteBacking_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref blackBacking_Transform, "blackBacking_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref lightOutline_Transform, "lightOutline_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref lightBacking_Transform, "lightBacking_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref fillBacking_Transform, "fillBacking_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref WhiteDetail_TR_Transform, "WhiteDetail_TR_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref WhiteDetail_TL_Transform, "WhiteDetail_TL_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref WhiteDetail_BL_Transform, "WhiteDetail_BL_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref WhiteDetail_BR_Transform, "WhiteDetail_BR_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref upperContainer_Transform, "upperContainer_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref upperBlackBacking_Transform, "upperBlackBacking_Transform", nameToComponentMap);
            InstaFinderUtils.Set<UILabel>(ref titleLabel_UILabel, "titleLabel_UILabel", nameToComponentMap);
            InstaFinderUtils.Set<UILabel>(ref messageLabel_UILabel, "messageLabel_UILabel", nameToComponentMap);
            InstaFinderUtils.Set<UILabel>(ref yesButtonLabel_UILabel, "yesButtonLabel_UILabel", nameToComponentMap);
            InstaFinderUtils.Set<UIPanel>(ref PopupBeta_UIPanel, "PopupBeta_UIPanel", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref Dim_UISprite, "Dim_UISprite", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref exitButtonBacking_UISprite, "exitButtonBacking_UISprite", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref exitButton_UISprite, "exitButton_UISprite", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref exitIcon_UISprite, "exitIcon_UISprite", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref yesButton_UISprite, "yesButton_UISprite", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref yesLightBacking_UISprite, "yesLightBacking_UISprite", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref yesFillShadow_UISprite, "yesFillShadow_UISprite", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref whiteBacking_UISprite, "whiteBacking_UISprite", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref blackBacking_UISprite, "blackBacking_UISprite", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref lightBacking_UISprite, "lightBacking_UISprite", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref fillBacking_UISprite, "fillBacking_UISprite", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref WhiteDetail_TR_UISprite, "WhiteDetail_TR_UISprite", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref WhiteDetail_TL_UISprite, "WhiteDetail_TL_UISprite", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref WhiteDetail_BL_UISprite, "WhiteDetail_BL_UISprite", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref WhiteDetail_BR_UISprite, "WhiteDetail_BR_UISprite", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref upperBlackBacking_UISprite, "upperBlackBacking_UISprite", nameToComponentMap);
            Dim_TinyButton.clickCallback = Close;
            yesButton_TinyButton.clickCallback = Close;
            exitButtonBacking_TinyButton.clickCallback = Close;
        }

        /// <summary>
        /// Init, Tick and Cleanup add nothing to the UIBase behavior.
        /// </summary>
        public override void Init()
        {
            base.Init();
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }

        /// <summary>
        /// The cast with "as" gives null rather than throwing for other content types, and
        /// TransOutCR then skips the callback.
        /// </summary>
        public override void SetContent(object content = null)
        {
            base.SetContent(content);
            _content = content as PopupBetaContent;
        }

        /// <summary>
        /// Slides the window in; the popup does no other setup when it appears.
        /// </summary>
        public override IEnumerator TransInCR()
        {
            yield return MoveInCR(Window_Transform);
        }

        /// <summary>
        /// The callback runs only after MoveOutCR completes, so the caller's code starts after the
        /// window is gone. If no PopupBetaContent was set, closing has no extra effect.
        /// </summary>
        public override IEnumerator TransOutCR()
        {
            yield return MoveOutCR(Window_Transform);
            if (_content != null)
            {
                _content.closeCallback.SafeInvoke();
            }
        }
    }

    /// <summary>
    /// Optional data for PopupBeta; its single member is the action run after the popup has
    /// finished closing.
    /// </summary>
    public class PopupBetaContent
    {
        public System.Action closeCallback;
    }
    #endregion ACTUAL
}
