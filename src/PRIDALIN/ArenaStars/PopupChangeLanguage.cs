/*
 * A language picker popup. Awake fills the component fields by name from a lookup built over this
 * game object, stores itself in the static instance and spawns a language selector under the
 * selector container. Init refreshes that selector and wires the exit button; because Init reads
 * _content, SetContent must run before Init for the exit behaviour to match the content given.
 * With no content, exit writes TinyLoc.currentLanguage into local settings, saves them and
 * refreshes the options popup before closing. With content, closing runs its callback after the
 * window has moved out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars {
	public class PopupChangeLanguage : UIBase {

		/// <summary>
		/// These fields are skipped by Unity serialization and are only filled at runtime by the
		/// lookups in Awake.
		/// </summary>
		[System.NonSerialized]
		public BoxCollider2D Dim_BoxCollider2D;
		[System.NonSerialized]
		public BoxCollider2D exitButton_BoxCollider2D;
		[System.NonSerialized]
		public PopupChangeLanguage PopupChangeLanguage_PopupChangeLanguage;
		[System.NonSerialized]
		public TinyButton exitButton_TinyButton;
		[System.NonSerialized]
		public TinyLabel LanguageTitleLabel_TinyLabel;
		[System.NonSerialized]
		public Transform PopupChangeLanguage_Transform;
		[System.NonSerialized]
		public Transform Dim_Transform;
		[System.NonSerialized]
		public Transform Window_Transform;
		[System.NonSerialized]
		public Transform LanguageTitleBacking_Transform;
		[System.NonSerialized]
		public Transform LanguageTitleLabel_Transform;
		[System.NonSerialized]
		public Transform LanguageContainerBacking_Transform;
		[System.NonSerialized]
		public Transform LanguageContainerBackingInner_Transform;
		[System.NonSerialized]
		public Transform LanguageContainerBackingInnerLight_Transform;
		[System.NonSerialized]
		public Transform LanguageSelectorContainer_Transform;
		[System.NonSerialized]
		public Transform exitButtonBacking_Transform;
		[System.NonSerialized]
		public Transform exitButton_Transform;
		[System.NonSerialized]
		public Transform exitIcon_Transform;
		[System.NonSerialized]
		public UILabel LanguageTitleLabel_UILabel;
		[System.NonSerialized]
		public UIPanel PopupChangeLanguage_UIPanel;
		[System.NonSerialized]
		public UISprite Dim_UISprite;
		[System.NonSerialized]
		public UISprite LanguageTitleBacking_UISprite;
		[System.NonSerialized]
		public UISprite LanguageContainerBacking_UISprite;
		[System.NonSerialized]
		public UISprite LanguageContainerBackingInner_UISprite;
		[System.NonSerialized]
		public UISprite LanguageContainerBackingInnerLight_UISprite;
		[System.NonSerialized]
		public UISprite exitButtonBacking_UISprite;
		[System.NonSerialized]
		public UISprite exitButton_UISprite;
		[System.NonSerialized]
		public UISprite exitIcon_UISprite;

		/// <summary>
		/// Set by SetContent, and null when the popup is opened without content or with content of
		/// another type.
		/// </summary>
		private PopupChangeLanguageContent _content;
		private CmpLanguageSelector _languageSelector;

		/// <summary>
		/// Assigned in Awake, so it refers to the most recently awakened popup.
		/// </summary>
		public static PopupChangeLanguage instance;

		public void Awake() {
			Dictionary<string, Component> d;
			// Each Set below looks up its field in d using a key that matches the field's own
			// name.
			InstaFinderUtils.Dic(gameObject, out d);

			InstaFinderUtils.Set(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", d);
			InstaFinderUtils.Set(ref exitButton_BoxCollider2D, "exitButton_BoxCollider2D", d);
			InstaFinderUtils.Set(ref PopupChangeLanguage_PopupChangeLanguage, "PopupChangeLanguage_PopupChangeLanguage", d);
			InstaFinderUtils.Set(ref exitButton_TinyButton, "exitButton_TinyButton", d);
			InstaFinderUtils.Set(ref LanguageTitleLabel_TinyLabel, "LanguageTitleLabel_TinyLabel", d);
			InstaFinderUtils.Set(ref PopupChangeLanguage_Transform, "PopupChangeLanguage_Transform", d);
			InstaFinderUtils.Set(ref Dim_Transform, "Dim_Transform", d);
			InstaFinderUtils.Set(ref Window_Transform, "Window_Transform", d);
			InstaFinderUtils.Set(ref LanguageTitleBacking_Transform, "LanguageTitleBacking_Transform", d);
			InstaFinderUtils.Set(ref LanguageTitleLabel_Transform, "LanguageTitleLabel_Transform", d);
			InstaFinderUtils.Set(ref LanguageContainerBacking_Transform, "LanguageContainerBacking_Transform", d);
			InstaFinderUtils.Set(ref LanguageContainerBackingInner_Transform, "LanguageContainerBackingInner_Transform", d);
			InstaFinderUtils.Set(ref LanguageContainerBackingInnerLight_Transform, "LanguageContainerBackingInnerLight_Transform", d);
			InstaFinderUtils.Set(ref LanguageSelectorContainer_Transform, "LanguageSelectorContainer_Transform", d);
			InstaFinderUtils.Set(ref exitButtonBacking_Transform, "exitButtonBacking_Transform", d);
			InstaFinderUtils.Set(ref exitButton_Transform, "exitButton_Transform", d);
			InstaFinderUtils.Set(ref exitIcon_Transform, "exitIcon_Transform", d);
			InstaFinderUtils.Set(ref LanguageTitleLabel_UILabel, "LanguageTitleLabel_UILabel", d);
			InstaFinderUtils.Set(ref PopupChangeLanguage_UIPanel, "PopupChangeLanguage_UIPanel", d);
			InstaFinderUtils.Set(ref Dim_UISprite, "Dim_UISprite", d);
			InstaFinderUtils.Set(ref LanguageTitleBacking_UISprite, "LanguageTitleBacking_UISprite", d);
			InstaFinderUtils.Set(ref LanguageContainerBacking_UISprite, "LanguageContainerBacking_UISprite", d);
			InstaFinderUtils.Set(ref LanguageContainerBackingInner_UISprite, "LanguageContainerBackingInner_UISprite", d);
			InstaFinderUtils.Set(ref LanguageContainerBackingInnerLight_UISprite, "LanguageContainerBackingInnerLight_UISprite", d);
			InstaFinderUtils.Set(ref exitButtonBacking_UISprite, "exitButtonBacking_UISprite", d);
			InstaFinderUtils.Set(ref exitButton_UISprite, "exitButton_UISprite", d);
			InstaFinderUtils.Set(ref exitIcon_UISprite, "exitIcon_UISprite", d);

			instance = this;

			// Init calls into _languageSelector, so Awake has to have run before Init.
			_languageSelector = CmpLanguageSelector.Spawn(LanguageSelectorContainer_Transform);
		}

		/// <summary>
		/// The setting is written before SaveSettings so that the save includes it. PopupOptions is
		/// refreshed before closing so that its text matches the chosen language.
		/// </summary>
		private void LanguageSelected() {
			ArenaStars.localSettings.language = TinyLoc.currentLanguage;
			ScreenMain.instance.SaveSettings();
			PopupOptions.Refresh();

			Close();
		}

		/// <summary>
		/// Reads the localized title again, so call this after the current language changes to
		/// update the label.
		/// </summary>
		public void Refresh() {
			LanguageTitleLabel_UILabel.text = TinyLoc.GetText("ui_languages");
		}

		public override void Init() {
			base.Init();

			// The depth offset is applied before Refresh, so the refresh runs with the offset
			// already set.
			_languageSelector.SetDepthOffset(10);
			_languageSelector.Refresh();
			// Assigned in Init rather than Awake, so the exit button does nothing until Init has
			// run.
			// Opened from the options (no content), closing keeps the language picked; the first
			// launch's content callback saves it itself.
			exitButton_TinyButton.clickCallback = _content != null ? (Action)Close : LanguageSelected;
		}
		public override void Tick(float dt) {
			base.Tick(dt);
		}
		public override void Cleanup() {
			base.Cleanup();
		}
		/// <summary>
		/// A null content, or content that is not PopupChangeLanguageContent, leaves _content null,
		/// and Init then wires exit to LanguageSelected.
		/// </summary>
		public override void SetContent(object content = null) {
			base.SetContent(content);
			_content = content as PopupChangeLanguageContent;
		}

		public override IEnumerator TransInCR() {
			// The dim fade runs as its own coroutine, in parallel with the window move, and the
			// transition ends when the move ends.
			StartCoroutine(FadeInCR(Dim_UISprite, 0.75f));
			yield return MoveInCR(Window_Transform);
		}
		public override IEnumerator TransOutCR() {
			// The fade-out is started without waiting, so only MoveOutCR controls when this
			// coroutine continues.
			StartCoroutine(FadeOutCR(Dim_UISprite));

			yield return MoveOutCR(Window_Transform);

			// The content callback runs only after the window has finished moving out, so the code
			// it triggers comes after the popup has left the screen.
			if (_content != null) {
				_content.callback.SafeInvoke();
			}
		}
	}

	/// <summary>
	/// Passing an instance through SetContent makes exit simply close the popup, and its callback
	/// is invoked at the end of TransOutCR.
	/// </summary>
	public class PopupChangeLanguageContent {
		public Action callback;
	}
}
