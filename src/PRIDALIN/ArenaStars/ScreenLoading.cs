/*
 * Drives the loading screen. Awake binds child components from a name-to-component map, records
 * the static instance, spawns the spinner, starts the loading music and shows the build version.
 * DetectLanguage either loads the system language at once or queues a language popup with
 * LanguagePopupClosed as its callback, hiding the loading labels meanwhile. LanguagePopupClosed
 * restores the labels, saves the language and sets languageSelected. Each Tick advances the
 * spinner, refreshes the player code and, while a bundle loads with non-empty text, shows that
 * text with a whole-percent progress. Both transitions finish after one frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    public class ScreenLoading : UIBase
    {
        [NonSerialized]public ScreenLoading ScreenLoading_ScreenLoading;
        [NonSerialized]public TinyLabel LoadingLabel_TinyLabel;
        [NonSerialized]public TinyLabel InfoLabel_TinyLabel;
        [NonSerialized]public TinyLabel playerIdLabel_TinyLabel;
        [NonSerialized]public TinyLabel versionLabel_TinyLabel;
        [NonSerialized]public Transform ScreenLoading_Transform;
        [NonSerialized]public Transform SpinnerContainer_Transform;
        [NonSerialized]public Transform PrincessLogo_Transform;
        [NonSerialized]public Transform TopBorder_Transform;
        [NonSerialized]public Transform BottomBorder_Transform;
        [NonSerialized]public Transform BottomPiece_Transform;
        [NonSerialized]public Transform BottomPieceLeft_Transform;
        [NonSerialized]public Transform LoadingLabel_Transform;
        [NonSerialized]public Transform InfoLabel_Transform;
        [NonSerialized]public Transform playerIdLabel_Transform;
        [NonSerialized]public Transform versionLabel_Transform;
        [NonSerialized]public UILabel LoadingLabel_UILabel;
        [NonSerialized]public UILabel InfoLabel_UILabel;
        [NonSerialized]public UILabel playerIdLabel_UILabel;
        [NonSerialized]public UILabel versionLabel_UILabel;
        [NonSerialized]public UIPanel ScreenLoading_UIPanel;
        [NonSerialized]public UISprite SpinnerContainer_UISprite;
        [NonSerialized]public UISprite PrincessLogo_UISprite;
        [NonSerialized]public UISprite TopBorder_UISprite;
        [NonSerialized]public UISprite BottomBorder_UISprite;
        [NonSerialized]public UISprite BottomPiece_UISprite;
        [NonSerialized]public UISprite BottomPieceLeft_UISprite;
        /// <summary>
        /// Assigned in Awake, so it refers to the most recently awakened loading screen.
        /// </summary>
        public static ScreenLoading instance;
        /// <summary>
        /// Set to true only in LanguagePopupClosed, after the settings are saved; other code can
        /// poll it to learn that a language has been chosen.
        /// </summary>
        public bool languageSelected;

        #region Components
        CmpSpinner _spinner;
        #endregion
        #region methods
        public void Awake()
        {
            Dictionary<string, Component> d;
            // Builds the lookup map once; each Set below reads the entry whose key is the same
            // string as the target field's name.
            InstaFinderUtils.Dic(gameObject, out d);
            InstaFinderUtils.Set(ref ScreenLoading_ScreenLoading, "ScreenLoading_ScreenLoading", d);
            InstaFinderUtils.Set(ref LoadingLabel_TinyLabel, "LoadingLabel_TinyLabel", d);
            InstaFinderUtils.Set(ref InfoLabel_TinyLabel, "InfoLabel_TinyLabel", d);
            InstaFinderUtils.Set(ref playerIdLabel_TinyLabel, "playerIdLabel_TinyLabel", d);
            InstaFinderUtils.Set(ref versionLabel_TinyLabel, "versionLabel_TinyLabel", d);
            InstaFinderUtils.Set(ref ScreenLoading_Transform, "ScreenLoading_Transform", d);
            InstaFinderUtils.Set(ref SpinnerContainer_Transform, "SpinnerContainer_Transform", d);
            InstaFinderUtils.Set(ref PrincessLogo_Transform, "PrincessLogo_Transform", d);
            InstaFinderUtils.Set(ref TopBorder_Transform, "TopBorder_Transform", d);
            InstaFinderUtils.Set(ref BottomBorder_Transform, "BottomBorder_Transform", d);
            InstaFinderUtils.Set(ref BottomPiece_Transform, "BottomPiece_Transform", d);
            InstaFinderUtils.Set(ref BottomPieceLeft_Transform, "BottomPieceLeft_Transform", d);
            InstaFinderUtils.Set(ref LoadingLabel_Transform, "LoadingLabel_Transform", d);
            InstaFinderUtils.Set(ref InfoLabel_Transform, "InfoLabel_Transform", d);
            InstaFinderUtils.Set(ref playerIdLabel_Transform, "playerIdLabel_Transform", d);
            InstaFinderUtils.Set(ref versionLabel_Transform, "versionLabel_Transform", d);
            InstaFinderUtils.Set(ref LoadingLabel_UILabel, "LoadingLabel_UILabel", d);
            InstaFinderUtils.Set(ref InfoLabel_UILabel, "InfoLabel_UILabel", d);
            InstaFinderUtils.Set(ref playerIdLabel_UILabel, "playerIdLabel_UILabel", d);
            InstaFinderUtils.Set(ref versionLabel_UILabel, "versionLabel_UILabel", d);
            InstaFinderUtils.Set(ref ScreenLoading_UIPanel, "ScreenLoading_UIPanel", d);
            InstaFinderUtils.Set(ref SpinnerContainer_UISprite, "SpinnerContainer_UISprite", d);
            InstaFinderUtils.Set(ref PrincessLogo_UISprite, "PrincessLogo_UISprite", d);
            InstaFinderUtils.Set(ref TopBorder_UISprite, "TopBorder_UISprite", d);
            InstaFinderUtils.Set(ref BottomBorder_UISprite, "BottomBorder_UISprite", d);
            InstaFinderUtils.Set(ref BottomPiece_UISprite, "BottomPiece_UISprite", d);
            InstaFinderUtils.Set(ref BottomPieceLeft_UISprite, "BottomPieceLeft_UISprite", d);
            instance = this;
            // The spinner is parented under SpinnerContainer_Transform, so this must run after
            // that field is bound above.
            _spinner = CmpSpinner.Spawn(SpinnerContainer_Transform);
            Game.PlayMusic(eMusicType.LoadingScreen, ArenaStars.GameDefinition.loadingMusic, eMusicType.None, false, false, false);
            // Uses the bound label directly, so versionLabel_UILabel must have been found in the
            // map.
            versionLabel_UILabel.text = BuildSettings.VersionString;
        }
        public override void SetContent(object content = null)
        {
            base.SetContent(content);
        }
        public void DetectLanguage()
        {
            var systemLanguage = Application.systemLanguage;
            // This initial value is never used: TryGetValue assigns lang on both outcomes, and
            // lang is read only when the lookup succeeds.
            var lang = eTinyLocLanguage.Count;
            if (TinyLoc.availableLanguages.TryGetValue(systemLanguage,out lang))
            {
                TinyLoc.LoadLanguage(lang, false);
                // Calls the same handler the popup receives, so both paths restore the labels and
                // save settings in the same way.
                LanguagePopupClosed();
            }
            else
            {
                var pcl = new PopupChangeLanguageContent { callback = LanguagePopupClosed };
                TinyUI.Queue<PopupChangeLanguage>(true, pcl);
                // The labels stay hidden until LanguagePopupClosed shows them again.
                ShowLoadingLabels(false);
            }
        }
        public void SetLoadingMessage(string token)
        {
            // The argument is a localization key, not display text. Tick overwrites this label
            // while a bundle is loading with non-empty text.
            InfoLabel_UILabel.text = TinyLoc.GetText(token);
        }
        public void ShowLoadingLabels(bool show)
        {
            LoadingLabel_Transform.gameObject.SetActive(show);
            InfoLabel_Transform.gameObject.SetActive(show);
        }
        void LanguagePopupClosed()
        {
            ShowLoadingLabels(true);
            ArenaStars.localSettings.initialLanguageSelected = true;
            // Saves whatever TinyLoc has loaded, either the detected language or the one picked in
            // the popup.
            ArenaStars.localSettings.language = TinyLoc.currentLanguage;
            ArenaStars.SaveSettingsLocally();
            // Set last, so a poller sees true only once the settings have been saved locally.
            languageSelected = true;
        }
        public override void Init()
        {
            base.Init();
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);
            if (_spinner != null)
                _spinner.Tick(dt);
            // Rewritten on every tick, so a player code that changes during loading appears
            // without any extra call.
            playerIdLabel_UILabel.text = PlayerManager.PlayerCode;
            if (TinyRes.bundleLoadingState.loading && !string.IsNullOrEmpty(TinyRes.bundleLoadingState.loadingText))
            {
                // P0 multiplies by 100 and rounds to whole percent using the current culture; for
                // example, progress 0.456 gives " 46%" under en-US, which is appended to the
                // loading text.
                string prog = string.Format(" {0:P0}", TinyRes.bundleLoadingState.progress);
                InfoLabel_UILabel.text = TinyRes.bundleLoadingState.loadingText + prog;
            }
        }
        public override void Cleanup()
        {
            base.Cleanup();
        }
        public override System.Collections.IEnumerator TransInCR()
        {
            // Yielding null only waits one frame, so the screen appears with no animated
            // transition.
            yield return null;
        }
        public override System.Collections.IEnumerator TransOutCR()
        {
            yield return null;
        }
        #endregion 
    }
}
