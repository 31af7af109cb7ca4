/*
 * Drives a yes/no confirmation popup whose text and button actions come from a YesNoContent passed
 * to SetContent. Awake wires up the child components once, Init saves the current screen-overlay
 * mask and hides every overlay element, and TransOutCR restores that saved mask, optionally with
 * the back-button and profile-tab bits removed. The yes, no, dim and exit buttons all call Close
 * first and only then run the caller's callback. The callbacks read the _content field when they
 * are clicked, not when they are built, so a later SetContent changes what they call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	public class PopupConfirmChoice : UIBase
	{
		[System.NonSerialized]
		public BoxCollider2D Dim_BoxCollider2D;
		[System.NonSerialized]
		public BoxCollider2D exitButtonBacking_BoxCollider2D;
		[System.NonSerialized]
		public BoxCollider2D yesButton_BoxCollider2D;
		[System.NonSerialized]
		public BoxCollider2D noButton_BoxCollider2D;
		[System.NonSerialized]
		public PopupConfirmChoice PopupConfirmChoice_PopupConfirmChoice;
		[System.NonSerialized]
		public TinyButton Dim_TinyButton;
		[System.NonSerialized]
		public TinyButton exitButtonBacking_TinyButton;
		[System.NonSerialized]
		public TinyButton yesButton_TinyButton;
		[System.NonSerialized]
		public TinyButton noButton_TinyButton;
		[System.NonSerialized]
		public TinyLabel titleLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel questionLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel yesButtonLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel noButtonLabel_TinyLabel;
		[System.NonSerialized]
		public Transform PopupConfirmChoice_Transform;
		[System.NonSerialized]
		public Transform Dim_Transform;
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
		public Transform questionLabel_Transform;
		[System.NonSerialized]
		public Transform yesButton_Transform;
		[System.NonSerialized]
		public Transform yesButtonBorder_Transform;
		[System.NonSerialized]
		public Transform yesButtonBorderLight_Transform;
		[System.NonSerialized]
		public Transform yesButtonLabel_Transform;
		[System.NonSerialized]
		public Transform noButton_Transform;
		[System.NonSerialized]
		public Transform noButtonBorder_Transform;
		[System.NonSerialized]
		public Transform noButtonBorderLight_Transform;
		[System.NonSerialized]
		public Transform noButtonLabel_Transform;
		[System.NonSerialized]
		public Transform windowContainer_Transform;
		[System.NonSerialized]
		public Transform blackBacking_Transform;
		[System.NonSerialized]
		public Transform lightOutline_Transform;
		[System.NonSerialized]
		public Transform lightBacking_Transform;
		[System.NonSerialized]
		public Transform fill_Transform;
		[System.NonSerialized]
		public Transform fillBacking_Transform;
		[System.NonSerialized]
		public Transform upperContainer_Transform;
		[System.NonSerialized]
		public Transform upperBlackBacking_Transform;
		[System.NonSerialized]
		public UILabel titleLabel_UILabel;
		[System.NonSerialized]
		public UILabel questionLabel_UILabel;
		[System.NonSerialized]
		public UILabel yesButtonLabel_UILabel;
		[System.NonSerialized]
		public UILabel noButtonLabel_UILabel;
		[System.NonSerialized]
		public UIPanel PopupConfirmChoice_UIPanel;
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
		public UISprite yesButtonBorder_UISprite;
		[System.NonSerialized]
		public UISprite yesButtonBorderLight_UISprite;
		[System.NonSerialized]
		public UISprite noButton_UISprite;
		[System.NonSerialized]
		public UISprite noButtonBorder_UISprite;
		[System.NonSerialized]
		public UISprite noButtonBorderLight_UISprite;
		[System.NonSerialized]
		public UISprite blackBacking_UISprite;
		[System.NonSerialized]
		public UISprite lightBacking_UISprite;
		[System.NonSerialized]
		public UISprite fillBacking_UISprite;
		[System.NonSerialized]
		public UISprite upperBlackBacking_UISprite;

		/// <summary>
		/// Overlay mask that was active when the popup opened. Init captures it and TransOutCR
		/// restores it, possibly with some bits cleared.
		/// </summary>
		public OverlayElementType prevMask;

		/// <summary>
		/// Content from the most recent SetContent call, or null if that call was not given a
		/// YesNoContent. The button lambdas and TransOutCR read it at the time they run.
		/// </summary>
		private YesNoContent _content;

		public void Awake()
		{
			Dictionary<string, Component> components;
			// Dic builds a lookup of the popup's components keyed by string. Each Set call below
			// fills the referenced field from that lookup using its key, so a field's key must
			// match the entry's name.
			InstaFinderUtils.Dic(gameObject, out components);
			InstaFinderUtils.Set<BoxCollider2D>(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", components);
			InstaFinderUtils.Set<BoxCollider2D>(ref exitButtonBacking_BoxCollider2D, "exitButtonBacking_BoxCollider2D", components);
			InstaFinderUtils.Set<BoxCollider2D>(ref yesButton_BoxCollider2D, "yesButton_BoxCollider2D", components);
			InstaFinderUtils.Set<BoxCollider2D>(ref noButton_BoxCollider2D, "noButton_BoxCollider2D", components);
			InstaFinderUtils.Set<PopupConfirmChoice>(ref PopupConfirmChoice_PopupConfirmChoice, "PopupConfirmChoice_PopupConfirmChoice", components);
			InstaFinderUtils.Set<TinyButton>(ref Dim_TinyButton, "Dim_TinyButton", components);
			InstaFinderUtils.Set<TinyButton>(ref exitButtonBacking_TinyButton, "exitButtonBacking_TinyButton", components);
			InstaFinderUtils.Set<TinyButton>(ref yesButton_TinyButton, "yesButton_TinyButton", components);
			InstaFinderUtils.Set<TinyButton>(ref noButton_TinyButton, "noButton_TinyButton", components);
			InstaFinderUtils.Set<TinyLabel>(ref titleLabel_TinyLabel, "titleLabel_TinyLabel", components);
			InstaFinderUtils.Set<TinyLabel>(ref questionLabel_TinyLabel, "questionLabel_TinyLabel", components);
			InstaFinderUtils.Set<TinyLabel>(ref yesButtonLabel_TinyLabel, "yesButtonLabel_TinyLabel", components);
			InstaFinderUtils.Set<TinyLabel>(ref noButtonLabel_TinyLabel, "noButtonLabel_TinyLabel", components);
			InstaFinderUtils.Set<Transform>(ref PopupConfirmChoice_Transform, "PopupConfirmChoice_Transform", components);
			InstaFinderUtils.Set<Transform>(ref Dim_Transform, "Dim_Transform", components);
			InstaFinderUtils.Set<Transform>(ref exitButtonBacking_Transform, "exitButtonBacking_Transform", components);
			InstaFinderUtils.Set<Transform>(ref exitButton_Transform, "exitButton_Transform", components);
			InstaFinderUtils.Set<Transform>(ref exitIcon_Transform, "exitIcon_Transform", components);
			InstaFinderUtils.Set<Transform>(ref confirmContainer_Transform, "confirmContainer_Transform", components);
			InstaFinderUtils.Set<Transform>(ref titleLabel_Transform, "titleLabel_Transform", components);
			InstaFinderUtils.Set<Transform>(ref questionLabel_Transform, "questionLabel_Transform", components);
			InstaFinderUtils.Set<Transform>(ref yesButton_Transform, "yesButton_Transform", components);
			InstaFinderUtils.Set<Transform>(ref yesButtonBorder_Transform, "yesButtonBorder_Transform", components);
			InstaFinderUtils.Set<Transform>(ref yesButtonBorderLight_Transform, "yesButtonBorderLight_Transform", components);
			InstaFinderUtils.Set<Transform>(ref yesButtonLabel_Transform, "yesButtonLabel_Transform", components);
			InstaFinderUtils.Set<Transform>(ref noButton_Transform, "noButton_Transform", components);
			InstaFinderUtils.Set<Transform>(ref noButtonBorder_Transform, "noButtonBorder_Transform", components);
			InstaFinderUtils.Set<Transform>(ref noButtonBorderLight_Transform, "noButtonBorderLight_Transform", components);
			InstaFinderUtils.Set<Transform>(ref noButtonLabel_Transform, "noButtonLabel_Transform", components);
			InstaFinderUtils.Set<Transform>(ref windowContainer_Transform, "windowContainer_Transform", components);
			InstaFinderUtils.Set<Transform>(ref blackBacking_Transform, "blackBacking_Transform", components);
			InstaFinderUtils.Set<Transform>(ref lightOutline_Transform, "lightOutline_Transform", components);
			InstaFinderUtils.Set<Transform>(ref lightBacking_Transform, "lightBacking_Transform", components);
			InstaFinderUtils.Set<Transform>(ref fill_Transform, "fill_Transform", components);
			InstaFinderUtils.Set<Transform>(ref fillBacking_Transform, "fillBacking_Transform", components);
			InstaFinderUtils.Set<Transform>(ref upperContainer_Transform, "upperContainer_Transform", components);
			InstaFinderUtils.Set<Transform>(ref upperBlackBacking_Transform, "upperBlackBacking_Transform", components);
			InstaFinderUtils.Set<UILabel>(ref titleLabel_UILabel, "titleLabel_UILabel", components);
			InstaFinderUtils.Set<UILabel>(ref questionLabel_UILabel, "questionLabel_UILabel", components);
			InstaFinderUtils.Set<UILabel>(ref yesButtonLabel_UILabel, "yesButtonLabel_UILabel", components);
			InstaFinderUtils.Set<UILabel>(ref noButtonLabel_UILabel, "noButtonLabel_UILabel", components);
			InstaFinderUtils.Set<UIPanel>(ref PopupConfirmChoice_UIPanel, "PopupConfirmChoice_UIPanel", components);
			InstaFinderUtils.Set<UISprite>(ref Dim_UISprite, "Dim_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref exitButtonBacking_UISprite, "exitButtonBacking_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref exitButton_UISprite, "exitButton_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref exitIcon_UISprite, "exitIcon_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref yesButton_UISprite, "yesButton_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref yesButtonBorder_UISprite, "yesButtonBorder_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref yesButtonBorderLight_UISprite, "yesButtonBorderLight_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref noButton_UISprite, "noButton_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref noButtonBorder_UISprite, "noButtonBorder_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref noButtonBorderLight_UISprite, "noButtonBorderLight_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref blackBacking_UISprite, "blackBacking_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref lightBacking_UISprite, "lightBacking_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref fillBacking_UISprite, "fillBacking_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref upperBlackBacking_UISprite, "upperBlackBacking_UISprite", components);

			// A clickSoundId of zero is treated as unset, so the exit button falls back to the
			// close-window sound. Any nonzero id assigned beforehand is kept.
			if (exitButtonBacking_TinyButton.clickSoundId == 0)
			{
				exitButtonBacking_TinyButton.clickSoundId = (int)ArenaStars.GameDefinition.closeWindowSoundEffect;
			}
		}

		public override void Init()
		{
			base.Init();
			// Must run before ShowOverlayBits(None), because the current mask is what TransOutCR
			// puts back when the popup closes.
			prevMask = ScreenOverlay.currentMask;
			GAME.ShowOverlayBits(OverlayElementType.None);
		}

		public override void Tick(float dt)
		{
			// Adds nothing to the base behaviour.
			base.Tick(dt);
		}

		public override void Cleanup()
		{
			// Adds nothing to the base behaviour.
			base.Cleanup();
		}

		public override void SetContent(object content = null)
		{
			base.SetContent(content);
			// Resets to defaults before looking at content, so callbacks and _content from an
			// earlier call never carry over. With content that is not a YesNoContent, yes does
			// nothing, the other three buttons only close, and the labels and exit button
			// visibility are left as they were.
			_content = null;
			yesButton_TinyButton.clickCallback = null;
			noButton_TinyButton.clickCallback = Close;
			Dim_TinyButton.clickCallback = Close;
			exitButtonBacking_TinyButton.clickCallback = Close;

			if (content is YesNoContent)
			{
				_content = content as YesNoContent;
				// Close is requested before the caller's code runs. yesCallback is invoked
				// directly, without SafeInvoke, so a YesNoContent must always set it, because
				// invoking a null delegate throws.
				yesButton_TinyButton.clickCallback = () =>
				{
					Close();
					_content.yesCallback();
				};
				noButton_TinyButton.clickCallback = () =>
				{
					Close();
					_content.noCallback.SafeInvoke();
				};
				// When tapDimToClose is false, a tap on the dim does nothing at all. When it is
				// true, the tap acts like pressing no.
				Dim_TinyButton.clickCallback = () =>
				{
					if (_content.tapDimToClose)
					{
						Close();
						_content.noCallback.SafeInvoke();
					}
				};
				// The exit button behaves exactly like the no button. It can also be hidden
				// through showExitButton.
				exitButtonBacking_TinyButton.clickCallback = () =>
				{
					Close();
					_content.noCallback.SafeInvoke();
				};
				exitButtonBacking_Transform.SetActive(_content.showExitButton);
				questionLabel_UILabel.text = _content.message;
				titleLabel_UILabel.text = _content.title;
				// An empty custom caption falls back to the localized generic_yes or generic_no
				// text, so content only has to set yes and no when it wants different wording.
				yesButtonLabel_UILabel.text = _content.yes.IsNullOrEmpty() ? TinyLoc.GetText("generic_yes") : _content.yes;
				noButtonLabel_UILabel.text = _content.no.IsNullOrEmpty() ? TinyLoc.GetText("generic_no") : _content.no;
			}
		}

		public override IEnumerator TransInCR()
		{
			// The dim fade runs as its own coroutine and is not awaited. Only the panel fade
			// decides when the transition-in ends.
			StartCoroutine(FadeInCR(Dim_UISprite, 0.75f, 0f, null));
			yield return FadeInCR(PopupConfirmChoice_UIPanel, 1f, 0f);
		}

		public override IEnumerator TransOutCR()
		{
			// Without YesNoContent the saved mask is restored unchanged. For example, with a saved
			// mask of backButton | playerProfileTab and removeBackButtonMask set, only
			// playerProfileTab is shown again.
			if (_content != null)
			{
				if (_content.removeBackButtonMask)
				{
					prevMask = prevMask & ~OverlayElementType.backButton;
				}
				if (_content.removeProfileMask)
				{
					prevMask = prevMask & ~OverlayElementType.playerProfileTab;
				}
			}
			// The overlay is restored before the fades start, so its elements come back while the
			// popup is still fading out.
			GAME.ShowOverlayBits(prevMask);
			StartCoroutine(FadeOutCR(Dim_UISprite, 0f, null));
			yield return FadeOutCR(PopupConfirmChoice_UIPanel, 0f);
		}
	}
}
