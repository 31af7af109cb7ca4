/*
 * Fills the profile popup. Awake binds the named components and registers the instance in a static
 * field. Init wires the exit and picture buttons, reads the player's picture, name, code, level,
 * trophies and win ratio from PlayerManager once, and sets the new-icon marker. RefreshNewIcon is
 * public, so the marker can be redone without rerunning Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars {
	/// <summary>
	/// The player's profile: picture, name, code, level, trophies and win ratio. Tapping the
	/// picture opens the profile picture chooser, whose choice updates this popup's picture.
	/// </summary>
	public class PopupProfile : UIBase {

		[System.NonSerialized]
		public BoxCollider2D Dim_BoxCollider2D;
		[System.NonSerialized]
		public TinyButton exitButton_TinyButton;
		[System.NonSerialized]
		public TinyButton picture_TinyButton;
		[System.NonSerialized]
		public Transform Window_Transform;
		[System.NonSerialized]
		public Transform NewIconNotif_Transform;
		[System.NonSerialized]
		public UISprite Dim_UISprite;
		[System.NonSerialized]
		public UISprite pictureSprite_UISprite;
		[System.NonSerialized]
		public UILabel nameLabel_UILabel;
		[System.NonSerialized]
		public UILabel playerCodeLabel_UILabel;
		[System.NonSerialized]
		public UILabel levelLabel_UILabel;
		[System.NonSerialized]
		public UILabel trophiesLabel_UILabel;
		[System.NonSerialized]
		public UILabel winRatioLabel_UILabel;

		/// <summary>
		/// Set in Awake and never cleared here; it holds the last awakened profile popup.
		/// </summary>
		public static PopupProfile instance;

		public void Awake() {
			Dictionary<string, Component> d;
			InstaFinderUtils.Dic(gameObject, out d);

			InstaFinderUtils.Set(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", d);
			InstaFinderUtils.Set(ref exitButton_TinyButton, "exitButton_TinyButton", d);
			InstaFinderUtils.Set(ref picture_TinyButton, "picture_TinyButton", d);
			InstaFinderUtils.Set(ref Window_Transform, "Window_Transform", d);
			InstaFinderUtils.Set(ref NewIconNotif_Transform, "NewIconNotif_Transform", d);
			InstaFinderUtils.Set(ref Dim_UISprite, "Dim_UISprite", d);
			InstaFinderUtils.Set(ref pictureSprite_UISprite, "pictureSprite_UISprite", d);
			InstaFinderUtils.Set(ref nameLabel_UILabel, "nameLabel_UILabel", d);
			InstaFinderUtils.Set(ref playerCodeLabel_UILabel, "playerCodeLabel_UILabel", d);
			InstaFinderUtils.Set(ref levelLabel_UILabel, "levelLabel_UILabel", d);
			InstaFinderUtils.Set(ref trophiesLabel_UILabel, "trophiesLabel_UILabel", d);
			InstaFinderUtils.Set(ref winRatioLabel_UILabel, "winRatioLabel_UILabel", d);

			instance = this;
		}

		public override void Init() {
			base.Init();
			exitButton_TinyButton.clickCallback = Close;
			picture_TinyButton.clickCallback = () => TinyUI.Show<PopupProfilePicture>(false);

			// These values are copied in when Init runs and are not watched afterwards.
			pictureSprite_UISprite.spriteName = PlayerManager.PlayerProfileIcon;
			nameLabel_UILabel.text = PlayerManager.Name;
			playerCodeLabel_UILabel.text = PlayerManager.PlayerCode;
			levelLabel_UILabel.text = PlayerManager.PlayerLevel.ToString();
			trophiesLabel_UILabel.text = PlayerManager.Trophies.ToString();
			winRatioLabel_UILabel.text = PlayerManager.WinRatioString;
			RefreshNewIcon();
		}

		/// <summary>
		/// Shows the new-icon marker while an owned icon has not been looked at yet.
		/// </summary>
		public void RefreshNewIcon() {
			bool anyNew = false;
			// Walks every profile icon def and stops at the first enabled, owned one whose id is
			// not among the device's current icons.
			foreach (PlayerProfileIconDef def in TinyDefinition.GetDefs<PlayerProfileIconDef>()) {
				string lockedText;
				// PlayerOwns also builds a locked text, which is unused here. Example: an owned
				// icon with id 7 missing from currentIcons turns the marker on; one that is
				// listed, or is not owned, does not.
				if (def.enabled && def.PlayerOwns(out lockedText) && !PlayerManager.persistentDeviceData.currentIcons.Contains(def.id)) {
					anyNew = true;
					break;
				}
			}
			// With no defs, or with every owned icon already listed, the marker is hidden.
			NewIconNotif_Transform.SetActive(anyNew);
		}

		public override IEnumerator TransInCR() {
			// The dim fades on its own coroutine, while the transition waits only for the window.
			StartCoroutine(FadeInCR(Dim_UISprite, 0.75f));
			yield return MoveInCR(Window_Transform);
		}

		public override IEnumerator TransOutCR() {
			StartCoroutine(FadeOutCR(Dim_UISprite));
			yield return MoveOutCR(Window_Transform);
		}
	}
}
