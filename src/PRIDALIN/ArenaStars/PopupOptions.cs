/*
 * Runs the options popup. Awake binds the named components and registers the instance in a static
 * field. Init wires every button and labels the switches through Refresh. A music or sound tap
 * flips the local setting, then SettingsChanged applies it, saves it and relabels. Refresh is
 * static and works on the last registered instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars {
	/// <summary>
	/// The options: music and sound switches, and the ways to the language choice, help, news and
	/// the beta sign-up. Switches are saved as they change.
	/// </summary>
	public class PopupOptions : UIBase {

		[System.NonSerialized]
		public BoxCollider2D Dim_BoxCollider2D;
		[System.NonSerialized]
		public TinyButton exitButton_TinyButton;
		[System.NonSerialized]
		public TinyButton musicButton_TinyButton;
		[System.NonSerialized]
		public TinyButton soundButton_TinyButton;
		[System.NonSerialized]
		public TinyButton languageButton_TinyButton;
		[System.NonSerialized]
		public TinyButton helpButton_TinyButton;
		[System.NonSerialized]
		public TinyButton newsButton_TinyButton;
		[System.NonSerialized]
		public TinyButton betaButton_TinyButton;
		[System.NonSerialized]
		public Transform Window_Transform;
		[System.NonSerialized]
		public UISprite Dim_UISprite;
		[System.NonSerialized]
		public UILabel titleLabel_UILabel;
		[System.NonSerialized]
		public UILabel musicLabel_UILabel;
		[System.NonSerialized]
		public UILabel soundLabel_UILabel;
		[System.NonSerialized]
		public UILabel languageLabel_UILabel;

		/// <summary>
		/// Set in Awake and never cleared here, so it keeps pointing at the last awakened popup,
		/// even while that popup is hidden.
		/// </summary>
		public static PopupOptions instance;

		public void Awake() {
			Dictionary<string, Component> d;
			InstaFinderUtils.Dic(gameObject, out d);

			InstaFinderUtils.Set(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", d);
			InstaFinderUtils.Set(ref exitButton_TinyButton, "exitButton_TinyButton", d);
			InstaFinderUtils.Set(ref musicButton_TinyButton, "musicButton_TinyButton", d);
			InstaFinderUtils.Set(ref soundButton_TinyButton, "soundButton_TinyButton", d);
			InstaFinderUtils.Set(ref languageButton_TinyButton, "languageButton_TinyButton", d);
			InstaFinderUtils.Set(ref helpButton_TinyButton, "helpButton_TinyButton", d);
			InstaFinderUtils.Set(ref newsButton_TinyButton, "newsButton_TinyButton", d);
			InstaFinderUtils.Set(ref betaButton_TinyButton, "betaButton_TinyButton", d);
			InstaFinderUtils.Set(ref Window_Transform, "Window_Transform", d);
			InstaFinderUtils.Set(ref Dim_UISprite, "Dim_UISprite", d);
			InstaFinderUtils.Set(ref titleLabel_UILabel, "titleLabel_UILabel", d);
			InstaFinderUtils.Set(ref musicLabel_UILabel, "musicLabel_UILabel", d);
			InstaFinderUtils.Set(ref soundLabel_UILabel, "soundLabel_UILabel", d);
			InstaFinderUtils.Set(ref languageLabel_UILabel, "languageLabel_UILabel", d);

			instance = this;
		}

		public override void Init() {
			base.Init();
			// Init reassigns each callback rather than adding to it, so running Init again does
			// not stack handlers.
			exitButton_TinyButton.clickCallback = Close;
			musicButton_TinyButton.clickCallback = ToggleMusic;
			soundButton_TinyButton.clickCallback = ToggleSound;
			languageButton_TinyButton.clickCallback = () => TinyUI.Show<PopupChangeLanguage>(false);
			helpButton_TinyButton.clickCallback = () => TinyUI.Show<PopupHelp>(false);
			// ShowNews is passed as a method group, so it must take no arguments, like the other
			// click callbacks.
			newsButton_TinyButton.clickCallback = ArenaStars.ShowNews;
			betaButton_TinyButton.clickCallback = () => TinyUI.Show<PopupBeta>(false);
			Refresh();
		}

		/// <summary>
		/// Relabels the open options popup, after a switch or a language change; does nothing while
		/// it is closed.
		/// </summary>
		public static void Refresh() {
			// activeInHierarchy is also false when a parent is inactive, so a popup under a hidden
			// root is skipped too.
			if (instance == null || !instance.gameObject.activeInHierarchy) {
				return;
			}
			instance.titleLabel_UILabel.text = TinyLoc.GetText("ui_options");
			// Each label reads the setting's current value, so after a toggle it shows the new
			// state.
			instance.musicLabel_UILabel.text = TinyLoc.GetText(ArenaStars.localSettings.musicEnabled ? "ui_music_on" : "ui_music_off");
			instance.soundLabel_UILabel.text = TinyLoc.GetText(ArenaStars.localSettings.soundEnabled ? "ui_sound_on" : "ui_sound_off");
			instance.languageLabel_UILabel.text = TinyLoc.GetText("ui_languages");
		}

		void ToggleMusic() {
			ArenaStars.localSettings.musicEnabled = !ArenaStars.localSettings.musicEnabled;
			SettingsChanged();
		}

		void ToggleSound() {
			ArenaStars.localSettings.soundEnabled = !ArenaStars.localSettings.soundEnabled;
			SettingsChanged();
		}

		/// <summary>
		/// ApplySettings acts on the new value before it is saved on the device and queued for the
		/// server; the labels are refreshed last.
		/// </summary>
		void SettingsChanged() {
			ArenaStars.localSettings.ApplySettings();
			ArenaStars.SaveSettingsLocally();
			ArenaStars.QueueSaveSettingsToServer();
			Refresh();
		}

		public override IEnumerator TransInCR() {
			// The dim fade runs as its own coroutine alongside the window move; the transition
			// waits only for the move.
			StartCoroutine(FadeInCR(Dim_UISprite, 0.75f));
			yield return MoveInCR(Window_Transform);
		}

		public override IEnumerator TransOutCR() {
			// Leaving works the same way: the fade is not waited on.
			StartCoroutine(FadeOutCR(Dim_UISprite));
			yield return MoveOutCR(Window_Transform);
		}
	}
}
