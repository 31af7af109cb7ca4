/*
 * Drives a modal dialog whose title, message, button text, visibility flags and single callback
 * come from a PopupDialogueContent. Awake binds the child components to the fields by name and
 * hooks the yes and exit buttons to ButtonClicked. SetContent stores the content and shows or
 * hides the buttons, and Init then copies its strings into the labels. Every enabled button,
 * including the dim backing when the close button is shown, follows the same path: the content
 * callback runs, then Close. The window transform slides in and out through the base move
 * coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class PopupDialogue : UIBase
	{
		/// <summary>
		/// None of these component references are serialized; Awake fills each one from the
		/// dictionary built from this game object, using a key string that matches the field name.
		/// </summary>
		[NonSerialized] public UnityEngine.BoxCollider2D Dim_BoxCollider2D;
		[NonSerialized] public UnityEngine.BoxCollider2D exitButtonBacking_BoxCollider2D;
		[NonSerialized] public UnityEngine.BoxCollider2D yesButton_BoxCollider2D;
		[NonSerialized] public PRIDALIN.ArenaStars.PopupDialogue PopupDialogue_PopupDialogue;
		[NonSerialized] public TinyButton Dim_TinyButton;
		[NonSerialized] public TinyButton exitButtonBacking_TinyButton;
		[NonSerialized] public TinyButton yesButton_TinyButton;
		[NonSerialized] public TinyLabel titleLabel_TinyLabel;
		[NonSerialized] public TinyLabel messageLabel_TinyLabel;
		[NonSerialized] public TinyLabel yesButtonLabel_TinyLabel;
		[NonSerialized] public UnityEngine.Transform PopupDialogue_Transform;
		[NonSerialized] public UnityEngine.Transform Dim_Transform;
		[NonSerialized] public UnityEngine.Transform Window_Transform;
		[NonSerialized] public UnityEngine.Transform exitButtonBacking_Transform;
		[NonSerialized] public UnityEngine.Transform exitButton_Transform;
		[NonSerialized] public UnityEngine.Transform exitIcon_Transform;
		[NonSerialized] public UnityEngine.Transform confirmContainer_Transform;
		[NonSerialized] public UnityEngine.Transform titleLabel_Transform;
		[NonSerialized] public UnityEngine.Transform messageLabel_Transform;
		[NonSerialized] public UnityEngine.Transform yesButton_Transform;
		[NonSerialized] public UnityEngine.Transform yesButtonBorder_Transform;
		[NonSerialized] public UnityEngine.Transform yesButtonBorderLight_Transform;
		[NonSerialized] public UnityEngine.Transform yesButtonLabel_Transform;
		[NonSerialized] public UnityEngine.Transform windowContainer_Transform;
		[NonSerialized] public UnityEngine.Transform blackBacking_Transform;
		[NonSerialized] public UnityEngine.Transform lightOutline_Transform;
		[NonSerialized] public UnityEngine.Transform lightBacking_Transform;
		[NonSerialized] public UnityEngine.Transform fill_Transform;
		[NonSerialized] public UnityEngine.Transform fillBacking_Transform;
		[NonSerialized] public UnityEngine.Transform upperContainer_Transform;
		[NonSerialized] public UnityEngine.Transform upperBlackBacking_Transform;
		[NonSerialized] public UILabel titleLabel_UILabel;
		[NonSerialized] public UILabel messageLabel_UILabel;
		[NonSerialized] public UILabel yesButtonLabel_UILabel;
		[NonSerialized] public UIPanel PopupDialogue_UIPanel;
		[NonSerialized] public UISprite Dim_UISprite;
		[NonSerialized] public UISprite exitButtonBacking_UISprite;
		[NonSerialized] public UISprite exitButton_UISprite;
		[NonSerialized] public UISprite exitIcon_UISprite;
		[NonSerialized] public UISprite yesButton_UISprite;
		[NonSerialized] public UISprite yesButtonBorder_UISprite;
		[NonSerialized] public UISprite yesButtonBorderLight_UISprite;
		[NonSerialized] public UISprite blackBacking_UISprite;
		[NonSerialized] public UISprite lightBacking_UISprite;
		[NonSerialized] public UISprite fillBacking_UISprite;
		[NonSerialized] public UISprite upperBlackBacking_UISprite;

		/// <summary>
		/// Holds the content passed to SetContent; Init, CanCloseWithEscape and ButtonClicked all
		/// read it, and it stays null until SetContent assigns it.
		/// </summary>
		private PopupDialogueContent _content;

		public void Awake()
		{
            // Each Set call below reads fieldDic by a key spelled as child name plus component
            // type, so renaming a field or child means changing its key string too.
            InstaFinderUtils.Dic(gameObject, out Dictionary<string, Component> fieldDic); 
            InstaFinderUtils.Set(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", fieldDic);
            InstaFinderUtils.Set(ref exitButtonBacking_BoxCollider2D, "exitButtonBacking_BoxCollider2D", fieldDic);
            InstaFinderUtils.Set(ref yesButton_BoxCollider2D, "yesButton_BoxCollider2D", fieldDic);
            InstaFinderUtils.Set(ref PopupDialogue_PopupDialogue, "PopupDialogue_PopupDialogue", fieldDic);
            InstaFinderUtils.Set(ref Dim_TinyButton, "Dim_TinyButton", fieldDic);
            InstaFinderUtils.Set(ref exitButtonBacking_TinyButton, "exitButtonBacking_TinyButton", fieldDic);
            InstaFinderUtils.Set(ref yesButton_TinyButton, "yesButton_TinyButton", fieldDic);
            InstaFinderUtils.Set(ref titleLabel_TinyLabel, "titleLabel_TinyLabel", fieldDic);
            InstaFinderUtils.Set(ref messageLabel_TinyLabel, "messageLabel_TinyLabel", fieldDic);
            InstaFinderUtils.Set(ref yesButtonLabel_TinyLabel, "yesButtonLabel_TinyLabel", fieldDic);
            InstaFinderUtils.Set(ref PopupDialogue_Transform, "PopupDialogue_Transform", fieldDic);
            InstaFinderUtils.Set(ref Dim_Transform, "Dim_Transform", fieldDic);
            InstaFinderUtils.Set(ref Window_Transform, "Window_Transform", fieldDic);
            InstaFinderUtils.Set(ref exitButtonBacking_Transform, "exitButtonBacking_Transform", fieldDic);
            InstaFinderUtils.Set(ref exitButton_Transform, "exitButton_Transform", fieldDic);
            InstaFinderUtils.Set(ref exitIcon_Transform, "exitIcon_Transform", fieldDic);
            InstaFinderUtils.Set(ref confirmContainer_Transform, "confirmContainer_Transform", fieldDic);
            InstaFinderUtils.Set(ref titleLabel_Transform, "titleLabel_Transform", fieldDic);
            InstaFinderUtils.Set(ref messageLabel_Transform, "messageLabel_Transform", fieldDic);
            InstaFinderUtils.Set(ref yesButton_Transform, "yesButton_Transform", fieldDic);
            InstaFinderUtils.Set(ref yesButtonBorder_Transform, "yesButtonBorder_Transform", fieldDic);
            InstaFinderUtils.Set(ref yesButtonBorderLight_Transform, "yesButtonBorderLight_Transform", fieldDic);
            InstaFinderUtils.Set(ref yesButtonLabel_Transform, "yesButtonLabel_Transform", fieldDic);
            InstaFinderUtils.Set(ref windowContainer_Transform, "windowContainer_Transform", fieldDic);
            InstaFinderUtils.Set(ref blackBacking_Transform, "blackBacking_Transform", fieldDic);
            InstaFinderUtils.Set(ref lightOutline_Transform, "lightOutline_Transform", fieldDic);
            InstaFinderUtils.Set(ref lightBacking_Transform, "lightBacking_Transform", fieldDic);
            InstaFinderUtils.Set(ref fill_Transform, "fill_Transform", fieldDic);
            InstaFinderUtils.Set(ref fillBacking_Transform, "fillBacking_Transform", fieldDic);
            InstaFinderUtils.Set(ref upperContainer_Transform, "upperContainer_Transform", fieldDic);
            InstaFinderUtils.Set(ref upperBlackBacking_Transform, "upperBlackBacking_Transform", fieldDic);
            InstaFinderUtils.Set(ref titleLabel_UILabel, "titleLabel_UILabel", fieldDic);
            InstaFinderUtils.Set(ref messageLabel_UILabel, "messageLabel_UILabel", fieldDic);
            InstaFinderUtils.Set(ref yesButtonLabel_UILabel, "yesButtonLabel_UILabel", fieldDic);
            InstaFinderUtils.Set(ref PopupDialogue_UIPanel, "PopupDialogue_UIPanel", fieldDic);
            InstaFinderUtils.Set(ref Dim_UISprite, "Dim_UISprite", fieldDic);
            InstaFinderUtils.Set(ref exitButtonBacking_UISprite, "exitButtonBacking_UISprite", fieldDic);
            InstaFinderUtils.Set(ref exitButton_UISprite, "exitButton_UISprite", fieldDic);
            InstaFinderUtils.Set(ref exitIcon_UISprite, "exitIcon_UISprite", fieldDic);
            InstaFinderUtils.Set(ref yesButton_UISprite, "yesButton_UISprite", fieldDic);
            InstaFinderUtils.Set(ref yesButtonBorder_UISprite, "yesButtonBorder_UISprite", fieldDic);
            InstaFinderUtils.Set(ref yesButtonBorderLight_UISprite, "yesButtonBorderLight_UISprite", fieldDic);
            InstaFinderUtils.Set(ref blackBacking_UISprite, "blackBacking_UISprite", fieldDic);
            InstaFinderUtils.Set(ref lightBacking_UISprite, "lightBacking_UISprite", fieldDic);
            InstaFinderUtils.Set(ref fillBacking_UISprite, "fillBacking_UISprite", fieldDic);
            InstaFinderUtils.Set(ref upperBlackBacking_UISprite, "upperBlackBacking_UISprite", fieldDic);

            // The yes button and the exit button share ButtonClicked, so the content callback runs
            // whichever of them is pressed, not only on confirm.
            yesButton_TinyButton.clickCallback = ButtonClicked;

            exitButtonBacking_TinyButton.clickCallback = ButtonClicked;
            // A click sound id of zero counts as unset, so the exit button gets the close window
            // sound only when no sound was already assigned to it.
            if (exitButtonBacking_TinyButton.clickSoundId == 0)
                exitButtonBacking_TinyButton.clickSoundId = (int)GameDefinition.closeWindowSoundEffect;
		}

		public override void SetContent(object content = null)
		{
			base.SetContent(content);

			// The as cast yields null for anything that is not a PopupDialogueContent, including
			// the default null argument, and the lines below read its fields, so callers must pass
			// one.
			_content = content as PopupDialogueContent;

			yesButton_Transform.SetActive(_content.showButton);
			exitButtonBacking_Transform.SetActive(_content.showCloseButton);

			// The dim backing runs the same callback-then-close path only when the close button is
			// shown; otherwise its callback is set to null.
			Dim_TinyButton.clickCallback = _content.showCloseButton ? ButtonClicked : (Action)null;
		}

		public override void Init()
		{
			base.Init();

			// Init reads the stored content, so SetContent must have run first; the strings are
			// copied once, so later edits to the content object reach the labels only if Init runs
			// again.
			titleLabel_UILabel.text = _content.title;
			messageLabel_UILabel.text = _content.message;
			yesButtonLabel_UILabel.text = _content.buttonText;
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);
		}

		public override bool CanCloseWithEscape()
		{
			// Escape is refused only when content exists and explicitly disallows it; with no
			// content, or with the default true, the base class decides. For example,
			// showCloseButton false with canCloseWithEscape left true still lets the base allow
			// Escape.
			if (_content != null && _content.canCloseWithEscape == false)
			{
				return false;
			}

			return base.CanCloseWithEscape();
		}

		public override void Cleanup()
		{
			base.Cleanup();
		}

		private void ButtonClicked()
		{
			// The callback runs before Close, so it executes while the dialog is still open;
			// SafeInvoke is reached even when no callback was set.
			_content.buttonCallback.SafeInvoke();
			Close();
		}

		public override IEnumerator TransInCR()
		{
			// Only the window transform is passed, so the dim backing is not moved by this
			// entrance.
			yield return MoveInCR(Window_Transform);
		}

		public override IEnumerator TransOutCR()
		{
			// Mirrors the entrance, moving the same window transform out.
			yield return MoveOutCR(Window_Transform);
		}
	}

	/// <summary>
	/// A data holder that callers fill and pass to SetContent; the three flags default to true, so
	/// a bare instance shows both buttons and allows Escape.
	/// </summary>
	public class PopupDialogueContent
	{
		public string title;
		public string message;
		public string buttonText;
		/// <summary>
		/// A single action for every enabled button and the dim backing; it runs before the dialog
		/// closes.
		/// </summary>
		public Action buttonCallback;

		public bool showButton = true;
		public bool showCloseButton = true;
		public bool canCloseWithEscape = true;
	}
}
