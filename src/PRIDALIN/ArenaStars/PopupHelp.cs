/*
 * Runs a help popup. Awake fills the component fields from a name lookup on the game object. Init
 * clears button handlers and sets up the dim backdrop, then TransInCR fades the panel in before
 * wiring the close, dim, mail, RedditButton and ping buttons. Both close and dim go through Close,
 * and TransOutCR fades the panel out. The ping button flips a locally saved setting, which Tick
 * reads back on each call to show or hide a dim overlay on that button. The mail button opens a
 * mailto link that carries the player code, device, OS and game version.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PRIDALIN;

namespace PRIDALIN.ArenaStars {
	public class PopupHelp : UIBase {
		/// <summary>
		/// These component references are found at runtime rather than stored with the scene.
		/// NonSerialized keeps Unity from saving or showing them, and each one is assigned in Awake
		/// by name lookup. Until Awake has run, these fields hold null.
		/// </summary>
		[System.NonSerialized] public BoxCollider2D Dim_BoxCollider2D;
		[System.NonSerialized] public BoxCollider2D closeButton_BoxCollider2D;
		[System.NonSerialized] public BoxCollider2D RedditButton_BoxCollider2D;
		[System.NonSerialized] public BoxCollider2D MailButton_BoxCollider2D;
		[System.NonSerialized] public BoxCollider2D PingButton_BoxCollider2D;
		[System.NonSerialized] public PopupHelp      PopupHelp_PopupHelp;
		[System.NonSerialized] public TinyButton     Dim_TinyButton;
		[System.NonSerialized] public TinyButton     closeButton_TinyButton;
		[System.NonSerialized] public TinyButton     RedditButton_TinyButton;
		[System.NonSerialized] public TinyButton     MailButton_TinyButton;
		[System.NonSerialized] public TinyButton     PingButton_TinyButton;
		[System.NonSerialized] public TinyLabel      HelpTitleLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel      RedditButtonLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel      MailButtonLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel      PingButtonLabel_TinyLabel;
		[System.NonSerialized] public Transform      PopupHelp_Transform;
		[System.NonSerialized] public Transform      Dim_Transform;
		[System.NonSerialized] public Transform      HelpContainer_Transform;
		[System.NonSerialized] public Transform      HelpContainerBacking_Transform;
		[System.NonSerialized] public Transform      HelpContainerBackingInnerLight_Transform;
		[System.NonSerialized] public Transform      HelpContainerBackingInner_Transform;
		[System.NonSerialized] public Transform      HelpTitleBacking_Transform;
		[System.NonSerialized] public Transform      HelpTitleLabel_Transform;
		[System.NonSerialized] public Transform      closeButton_Transform;
		[System.NonSerialized] public Transform      closeButtonInner_Transform;
		[System.NonSerialized] public Transform      exitIcon_Transform;
		[System.NonSerialized] public Transform      ButtonContainer_Transform;
		[System.NonSerialized] public Transform      ButtonsContainer_Transform;
		[System.NonSerialized] public Transform      RedditButtonContainer_Transform;
		[System.NonSerialized] public Transform      RedditButtonLabel_Transform;
		[System.NonSerialized] public Transform      RedditIcon_Transform;
		[System.NonSerialized] public Transform      RedditButton_Transform;
		[System.NonSerialized] public Transform      RedditButtonOn_Transform;
		[System.NonSerialized] public Transform      RedditButtonOnInner_Transform;
		[System.NonSerialized] public Transform      MailButtonContainer_Transform;
		[System.NonSerialized] public Transform      MailButtonSizeContainer_Transform;
		[System.NonSerialized] public Transform      MailIcon_Transform;
		[System.NonSerialized] public Transform      MailButtonLabel_Transform;
		[System.NonSerialized] public Transform      MailButtonOn_Transform;
		[System.NonSerialized] public Transform      MailButtonOnInner_Transform;
		[System.NonSerialized] public Transform      MailButton_Transform;
		[System.NonSerialized] public Transform      PingButtonContainer_Transform;
		[System.NonSerialized] public Transform      PingButtonLabel_Transform;
		[System.NonSerialized] public Transform      PingButtonSizeContainer_Transform;
		[System.NonSerialized] public Transform      PingButton_Transform;
		[System.NonSerialized] public Transform      PingButtonInnerDark_Transform;
		[System.NonSerialized] public Transform      PingButtonInnerDim_Transform;
		[System.NonSerialized] public Transform      PingButtonInnerLight_Transform;
		[System.NonSerialized] public UILabel        HelpTitleLabel_UILabel;
		[System.NonSerialized] public UILabel        RedditButtonLabel_UILabel;
		[System.NonSerialized] public UILabel        MailButtonLabel_UILabel;
		[System.NonSerialized] public UILabel        PingButtonLabel_UILabel;
		[System.NonSerialized] public UIPanel        PopupHelp_UIPanel;
		[System.NonSerialized] public UISprite       Dim_UISprite;
		[System.NonSerialized] public UISprite       HelpContainerBacking_UISprite;
		[System.NonSerialized] public UISprite       HelpContainerBackingInnerLight_UISprite;
		[System.NonSerialized] public UISprite       HelpContainerBackingInner_UISprite;
		[System.NonSerialized] public UISprite       HelpTitleBacking_UISprite;
		[System.NonSerialized] public UISprite       closeButton_UISprite;
		[System.NonSerialized] public UISprite       closeButtonInner_UISprite;
		[System.NonSerialized] public UISprite       exitIcon_UISprite;
		[System.NonSerialized] public UISprite       RedditIcon_UISprite;
		[System.NonSerialized] public UISprite       RedditButton_UISprite;
		[System.NonSerialized] public UISprite       RedditButtonOn_UISprite;
		[System.NonSerialized] public UISprite       RedditButtonOnInner_UISprite;
		[System.NonSerialized] public UISprite       MailButtonContainer_UISprite;
		[System.NonSerialized] public UISprite       MailIcon_UISprite;
		[System.NonSerialized] public UISprite       MailButtonOn_UISprite;
		[System.NonSerialized] public UISprite       MailButtonOnInner_UISprite;
		[System.NonSerialized] public UISprite       MailButton_UISprite;
		[System.NonSerialized] public UISprite       PingButtonContainer_UISprite;
		[System.NonSerialized] public UISprite       PingButton_UISprite;
		[System.NonSerialized] public UISprite       PingButtonInnerDark_UISprite;
		[System.NonSerialized] public UISprite       PingButtonInnerDim_UISprite;
		[System.NonSerialized] public UISprite       PingButtonInnerLight_UISprite;
		[System.NonSerialized] public UIWidget       HelpContainer_UIWidget;
		[System.NonSerialized] public UIWidget       ButtonContainer_UIWidget;
		/// <summary>
		/// ClickedReddit opens this constant, and its empty check only matters if this value is
		/// blanked.
		/// </summary>
		public const string URL_REDDIT = "https://forum.example/arena/";
		/// <summary>
		/// ClickedDiscord opens this constant under the same empty check as URL_REDDIT.
		/// </summary>
		public const string URL_DISCORD = "https://chat.example/invite";

		public PopupHelp() { }
		/// <summary>
		/// InstaFinderUtils.Dic builds one name-to-component dictionary for this game object. Each
		/// Set call then looks up the key spelled like its field and writes the match through the
		/// ref. The key strings must stay in step with the field names and the object hierarchy, so
		/// renaming a field or a child object without updating its key breaks that lookup.
		/// </summary>
		public void Awake() {
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			InstaFinderUtils.Set(ref Dim_BoxCollider2D                      , "Dim_BoxCollider2D"                     , dic);
			InstaFinderUtils.Set(ref closeButton_BoxCollider2D              , "closeButton_BoxCollider2D"             , dic);
			InstaFinderUtils.Set(ref RedditButton_BoxCollider2D             , "RedditButton_BoxCollider2D"            , dic);
			InstaFinderUtils.Set(ref MailButton_BoxCollider2D               , "MailButton_BoxCollider2D"              , dic);
			InstaFinderUtils.Set(ref PingButton_BoxCollider2D               , "PingButton_BoxCollider2D"              , dic);
			InstaFinderUtils.Set(ref PopupHelp_PopupHelp                    , "PopupHelp_PopupHelp"                   , dic);
			InstaFinderUtils.Set(ref Dim_TinyButton                         , "Dim_TinyButton"                        , dic);
			InstaFinderUtils.Set(ref closeButton_TinyButton                 , "closeButton_TinyButton"                , dic);
			InstaFinderUtils.Set(ref RedditButton_TinyButton                , "RedditButton_TinyButton"               , dic);
			InstaFinderUtils.Set(ref MailButton_TinyButton                  , "MailButton_TinyButton"                 , dic);
			InstaFinderUtils.Set(ref PingButton_TinyButton                  , "PingButton_TinyButton"                 , dic);
			InstaFinderUtils.Set(ref HelpTitleLabel_TinyLabel               , "HelpTitleLabel_TinyLabel"              , dic);
			InstaFinderUtils.Set(ref RedditButtonLabel_TinyLabel            , "RedditButtonLabel_TinyLabel"           , dic);
			InstaFinderUtils.Set(ref MailButtonLabel_TinyLabel              , "MailButtonLabel_TinyLabel"             , dic);
			InstaFinderUtils.Set(ref PingButtonLabel_TinyLabel              , "PingButtonLabel_TinyLabel"             , dic);
			InstaFinderUtils.Set(ref PopupHelp_Transform                    , "PopupHelp_Transform"                   , dic);
			InstaFinderUtils.Set(ref Dim_Transform                          , "Dim_Transform"                         , dic);
			InstaFinderUtils.Set(ref HelpContainer_Transform                , "HelpContainer_Transform"               , dic);
			InstaFinderUtils.Set(ref HelpContainerBacking_Transform         , "HelpContainerBacking_Transform"        , dic);
			InstaFinderUtils.Set(ref HelpContainerBackingInnerLight_Transform, "HelpContainerBackingInnerLight_Transform", dic);
			InstaFinderUtils.Set(ref HelpContainerBackingInner_Transform    , "HelpContainerBackingInner_Transform"   , dic);
			InstaFinderUtils.Set(ref HelpTitleBacking_Transform             , "HelpTitleBacking_Transform"            , dic);
			InstaFinderUtils.Set(ref HelpTitleLabel_Transform               , "HelpTitleLabel_Transform"              , dic);
			InstaFinderUtils.Set(ref closeButton_Transform                  , "closeButton_Transform"                 , dic);
			InstaFinderUtils.Set(ref closeButtonInner_Transform             , "closeButtonInner_Transform"            , dic);
			InstaFinderUtils.Set(ref exitIcon_Transform                     , "exitIcon_Transform"                    , dic);
			InstaFinderUtils.Set(ref ButtonContainer_Transform              , "ButtonContainer_Transform"             , dic);
			InstaFinderUtils.Set(ref ButtonsContainer_Transform             , "ButtonsContainer_Transform"            , dic);
			InstaFinderUtils.Set(ref RedditButtonContainer_Transform        , "RedditButtonContainer_Transform"       , dic);
			InstaFinderUtils.Set(ref RedditButtonLabel_Transform            , "RedditButtonLabel_Transform"           , dic);
			InstaFinderUtils.Set(ref RedditIcon_Transform                   , "RedditIcon_Transform"                  , dic);
			InstaFinderUtils.Set(ref RedditButton_Transform                 , "RedditButton_Transform"                , dic);
			InstaFinderUtils.Set(ref RedditButtonOn_Transform               , "RedditButtonOn_Transform"              , dic);
			InstaFinderUtils.Set(ref RedditButtonOnInner_Transform          , "RedditButtonOnInner_Transform"         , dic);
			InstaFinderUtils.Set(ref MailButtonContainer_Transform          , "MailButtonContainer_Transform"         , dic);
			InstaFinderUtils.Set(ref MailButtonSizeContainer_Transform      , "MailButtonSizeContainer_Transform"     , dic);
			InstaFinderUtils.Set(ref MailIcon_Transform                     , "MailIcon_Transform"                    , dic);
			InstaFinderUtils.Set(ref MailButtonLabel_Transform              , "MailButtonLabel_Transform"             , dic);
			InstaFinderUtils.Set(ref MailButtonOn_Transform                 , "MailButtonOn_Transform"                , dic);
			InstaFinderUtils.Set(ref MailButtonOnInner_Transform            , "MailButtonOnInner_Transform"           , dic);
			InstaFinderUtils.Set(ref MailButton_Transform                   , "MailButton_Transform"                  , dic);
			InstaFinderUtils.Set(ref PingButtonContainer_Transform          , "PingButtonContainer_Transform"         , dic);
			InstaFinderUtils.Set(ref PingButtonLabel_Transform              , "PingButtonLabel_Transform"             , dic);
			InstaFinderUtils.Set(ref PingButtonSizeContainer_Transform      , "PingButtonSizeContainer_Transform"     , dic);
			InstaFinderUtils.Set(ref PingButton_Transform                   , "PingButton_Transform"                  , dic);
			InstaFinderUtils.Set(ref PingButtonInnerDark_Transform          , "PingButtonInnerDark_Transform"         , dic);
			InstaFinderUtils.Set(ref PingButtonInnerDim_Transform           , "PingButtonInnerDim_Transform"          , dic);
			InstaFinderUtils.Set(ref PingButtonInnerLight_Transform         , "PingButtonInnerLight_Transform"        , dic);
			InstaFinderUtils.Set(ref HelpTitleLabel_UILabel                 , "HelpTitleLabel_UILabel"                , dic);
			InstaFinderUtils.Set(ref RedditButtonLabel_UILabel              , "RedditButtonLabel_UILabel"             , dic);
			InstaFinderUtils.Set(ref MailButtonLabel_UILabel                , "MailButtonLabel_UILabel"               , dic);
			InstaFinderUtils.Set(ref PingButtonLabel_UILabel                , "PingButtonLabel_UILabel"               , dic);
			InstaFinderUtils.Set(ref PopupHelp_UIPanel                      , "PopupHelp_UIPanel"                     , dic);
			InstaFinderUtils.Set(ref Dim_UISprite                           , "Dim_UISprite"                          , dic);
			InstaFinderUtils.Set(ref HelpContainerBacking_UISprite          , "HelpContainerBacking_UISprite"         , dic);
			InstaFinderUtils.Set(ref HelpContainerBackingInnerLight_UISprite, "HelpContainerBackingInnerLight_UISprite", dic);
			InstaFinderUtils.Set(ref HelpContainerBackingInner_UISprite     , "HelpContainerBackingInner_UISprite"    , dic);
			InstaFinderUtils.Set(ref HelpTitleBacking_UISprite              , "HelpTitleBacking_UISprite"             , dic);
			InstaFinderUtils.Set(ref closeButton_UISprite                   , "closeButton_UISprite"                  , dic);
			InstaFinderUtils.Set(ref closeButtonInner_UISprite              , "closeButtonInner_UISprite"             , dic);
			InstaFinderUtils.Set(ref exitIcon_UISprite                      , "exitIcon_UISprite"                     , dic);
			InstaFinderUtils.Set(ref RedditIcon_UISprite                    , "RedditIcon_UISprite"                   , dic);
			InstaFinderUtils.Set(ref RedditButton_UISprite                  , "RedditButton_UISprite"                 , dic);
			InstaFinderUtils.Set(ref RedditButtonOn_UISprite                , "RedditButtonOn_UISprite"               , dic);
			InstaFinderUtils.Set(ref RedditButtonOnInner_UISprite           , "RedditButtonOnInner_UISprite"          , dic);
			InstaFinderUtils.Set(ref MailButtonContainer_UISprite           , "MailButtonContainer_UISprite"          , dic);
			InstaFinderUtils.Set(ref MailIcon_UISprite                      , "MailIcon_UISprite"                     , dic);
			InstaFinderUtils.Set(ref MailButtonOn_UISprite                  , "MailButtonOn_UISprite"                 , dic);
			InstaFinderUtils.Set(ref MailButtonOnInner_UISprite             , "MailButtonOnInner_UISprite"            , dic);
			InstaFinderUtils.Set(ref MailButton_UISprite                    , "MailButton_UISprite"                   , dic);
			InstaFinderUtils.Set(ref PingButtonContainer_UISprite           , "PingButtonContainer_UISprite"          , dic);
			InstaFinderUtils.Set(ref PingButton_UISprite                    , "PingButton_UISprite"                   , dic);
			InstaFinderUtils.Set(ref PingButtonInnerDark_UISprite           , "PingButtonInnerDark_UISprite"          , dic);
			InstaFinderUtils.Set(ref PingButtonInnerDim_UISprite            , "PingButtonInnerDim_UISprite"           , dic);
			InstaFinderUtils.Set(ref PingButtonInnerLight_UISprite          , "PingButtonInnerLight_UISprite"         , dic);
			InstaFinderUtils.Set(ref HelpContainer_UIWidget                 , "HelpContainer_UIWidget"                , dic);
			InstaFinderUtils.Set(ref ButtonContainer_UIWidget               , "ButtonContainer_UIWidget"              , dic);
		}
		public override void Init() {
			base.Init();
			// Clears the handlers on the close, mail, RedditButton and dim buttons. Until
			// TransInCR has finished the fade-in and assigns them again, tapping these buttons
			// reaches no action.
			closeButton_TinyButton.clickCallback = null;
			MailButton_TinyButton .clickCallback = null;
			RedditButton_TinyButton.clickCallback = null;
			Dim_TinyButton.clickCallback = null;
			// TinyUI.SetMaxDimensions sizes Dim_UISprite. Because Dim_TinyButton is later given
			// Close, that sprite's area is where a tap dismisses the popup.
			TinyUI.SetMaxDimensions(Dim_UISprite);
			// Of the buttons shown, only the dim button has its press feedback turned off.
			Dim_TinyButton.ignoreOnPressFeedback = true;
		}
		public override void Tick(float dt) {
			base.Tick(dt);
			// The dim overlay on the ping button is active while enableShowPing is false and
			// hidden while it is true. Because the setting is read on every Tick, a toggle made by
			// ShowPing shows up on the next Tick, and the overlay also follows the setting if it
			// changes anywhere else.
			PingButtonInnerDim_Transform.SetActive(!ArenaStars.localSettings.enableShowPing);
		}
		public override void Cleanup() {
			base.Cleanup();
		}
		public override void SetContent(object content = null) {
			base.SetContent(content);
		}
		public override IEnumerator TransInCR() {
			// Waits for the panel fade-in to finish before any handler is set, so the buttons
			// cleared in Init stay inert while the popup is still appearing.
			yield return FadeInCR(panel);
			// The close button and the dim backdrop both end the popup through the same Close
			// method.
			closeButton_TinyButton.clickCallback  = Close;
			Dim_TinyButton.clickCallback   = Close;
			MailButton_TinyButton .clickCallback  = SupportEmail;
			RedditButton_TinyButton.clickCallback = ClickedReddit;
			FullFlash(RedditButtonContainer_Transform);
			FullFlash(MailButtonContainer_Transform);
			// ShowPing is static, so the toggle it performs does not depend on this popup
			// instance.
			PingButton_TinyButton.clickCallback = ShowPing;
		}
		/// <summary>
		/// Flips the ping display setting and saves it through ArenaStars.SaveSettingsLocally on
		/// every click. Tick then mirrors the new value on the ping button's dim overlay, and two
		/// clicks bring it back to where it started.
		/// </summary>
		public static void ShowPing() {
			ArenaStars.localSettings.enableShowPing = !ArenaStars.localSettings.enableShowPing;
			ArenaStars.SaveSettingsLocally();
		}
		/// <summary>
		/// Opens URL_REDDIT through Application.OpenURL. The early return only takes effect if the
		/// constant is empty, in which case the click does nothing.
		/// </summary>
		public static void ClickedReddit() {
			if(URL_REDDIT.IsNullOrEmpty()) return;
			Application.OpenURL(URL_REDDIT);
		}
		/// <summary>
		/// Same pattern as ClickedReddit, using URL_DISCORD.
		/// </summary>
		public static void ClickedDiscord() {
			if(URL_DISCORD.IsNullOrEmpty()) return;
			Application.OpenURL(URL_DISCORD);
		}
		/// <summary>
		/// Opens the device's mail handler with a prefilled support message by building a mailto
		/// link. The address comes from DefManager.globalGameDefs, and the subject and body are
		/// URL-escaped.
		/// </summary>
		public static void SupportEmail() {
			var supportEmail =  DefManager.globalGameDefs.supportEmail;
			var mailSubject = WWW.EscapeURL("Arena Stars Support Request").Replace("+", "%20");
			// The body leaves a blank area for the player's message, followed by a fenced block
			// with the player code, device model, OS and build version, so the sent mail
			// identifies the player and device. Newlines are percent-escaped as well, and the same
			// '+' to %20 swap applies.
			var mailBody = WWW.EscapeURL($"Please enter your message here\n\n\n\n______\n\nPlease Do Not Modify This\n\nPlayer ID: {PlayerManager.PlayerCode}\n\nDevice: {SystemInfo.deviceModel}\n\nOS: {SystemInfo.operatingSystem}\n\nGame Version: {BuildSettings.VersionString}\n\n______").Replace("+", "%20");
			// The subject and body become the two query parameters that follow the address in the
			// mailto link.
			Application.OpenURL("mailto:"+ supportEmail +"?subject=" + mailSubject + "&body=" + mailBody);
		}
		public override IEnumerator TransOutCR() {
			// Only fades the panel out; the button handlers set in TransInCR stay assigned while
			// it fades.
			yield return FadeOutCR(panel);
		}
	}
}
