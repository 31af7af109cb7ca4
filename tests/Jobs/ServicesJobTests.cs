/*
 * Drives the game through player taps under GameRun to check four services: settings and device
 * data that outlast a restart, reminders scheduled on pause and cancelled on resume, screen music
 * and button clicks with the music switch, and a language pick that relabels open screens and is
 * kept in local settings. TapSettled waits for screen and popup transitions to end before tapping,
 * and MainScreenShown checks that the main screen exists and is active. Each test owns one
 * GameRun, disposed at the end of its using block.
 */
using System.Linq;
using Assets.SimpleAndroidNotifications;
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>Jobs 9 to 12: persistence, local notifications, audio and the language switch, from the player's taps.</summary>
    public class ServicesJobTests
    {
        /// <summary>Taps once no screen or popup is still sliding in or out (the game ignores taps then).</summary>
        static bool TapSettled(GameRun run, string name)
        {
            // Waits up to ten seconds for both TinyUI's transition and the overlay's screen
            // transition to end. The wait's result is not checked, so after a timeout the tap
            // still goes out and the caller's assert on Tap reports it.
            run.RunUntil(() => !TinyUI.TransitionInProgress() && !ScreenOverlay.instance.inScreenTransition, 10f);
            return run.Tap(name);
        }

        static bool MainScreenShown()
        {
            // The null check comes first so that the wait loops can poll this before any main
            // screen exists.
            return ScreenMain.instance != null && ScreenMain.instance.gameObject.activeInHierarchy;
        }

        [Fact]
        public void Settings_save_file_and_device_data_survive_a_restart()
        {
            using (var run = new GameRun())
            {
                run.StartNewPlayer("Keeper");
                // Kept so that the test can check after the restart that the same device id comes
                // back.
                string guid = TinyPlatform.GetGuid();
                // A new player starts with unread news; opening the news popup below should clear
                // it, which is checked after the restart.
                Assert.True(PlayerManager.persistentDeviceData.HasNews());
                Assert.True(TapSettled(run, "SettingsButton"));
                Assert.True(TapSettled(run, "musicButton"));
                Assert.True(TapSettled(run, "exitButton"));
                Assert.True(TapSettled(run, "NewsButton"));
                Assert.True(run.RunUntil(() => GameRun.Showing<PopupDevNews>(), 5f));
                // The settings go to the server five seconds after the last change.
                Assert.True(run.RunUntil(() => run.api.state.Locked(() => !run.api.state.FindByGuid(guid).data.settings.musicEnabled), 10f));
                // One more second of frames before the restart.
                run.Run(1f); // and its answer comes back before the app closes

                // Start runs the app again over the same saved data. The wait also ends on the
                // name-entry or test-button screens, so a start that asks for a new account stops
                // early and fails the next assert instead of using all thirty seconds.
                run.Start();
                Assert.True(run.RunUntil(() => MainScreenShown() || UICamera.IsTappable("OffscreenAutomatedTestButton") || UICamera.IsTappable("EnterNameButton"), 30f));
                Assert.True(MainScreenShown());
                Assert.Equal(guid, TinyPlatform.GetGuid());
                Assert.Equal("Keeper", PlayerManager.Name);
                Assert.False(ArenaStars.localSettings.musicEnabled);
                // Music turned off must show as a music volume of exactly zero after the restart,
                // not only as the saved flag.
                Assert.Equal(0f, TinyAudio.MusicVolume);
                Assert.False(PlayerManager.persistentDeviceData.HasNews());
            }
        }

        [Fact]
        public void Going_to_the_background_schedules_reminders_and_coming_back_cancels_them()
        {
            using (var run = new GameRun())
            {
                run.StartNewPlayer();
                // Clears any reminders scheduled earlier, so that the dictionary checks below see
                // only what the pause adds.
                NotificationManager.CancelAll();

                // Pausing the engine loop is what this test treats as the app going to the
                // background.
                EngineLoop.Pause();
                Assert.True(NotificationManager.scheduled.TryGetValue((int)eTinyLocalNotifType.MissYou, out var missYou));
                var def = TinyLocalNotifDataFile.GetNotificationForType((int)eTinyLocalNotifType.MissYou);
                Assert.Equal(TinyLoc.GetText(def.titleToken), missYou.notification.Title);
                // The expected delay is the definitions' day count turned into a TimeSpan, and the
                // expected title is the localised text of the definition's title token.
                Assert.Equal(System.TimeSpan.FromDays(DefManager.localNotifDefs.firstMissYouDays), missYou.notification.Delay);
                Assert.Contains((int)eTinyLocalNotifType.WeMissYou, NotificationManager.scheduled.Keys);

                EngineLoop.Resume();
                // Resume must leave nothing scheduled, not only the two reminders checked above.
                Assert.Empty(NotificationManager.scheduled);
                run.Run(1f); // lets the time sync sent on coming back be answered before the scene goes

            }
        }

        [Fact]
        public void The_screen_music_plays_buttons_click_and_the_music_switch_silences_it()
        {
            using (var run = new GameRun())
            {
                // The second start plays the loading music on to the main screen (the first ends
                // on the scripted battle's victory music).
                run.StartNewPlayer();
                run.Start();
                Assert.True(run.RunUntil(MainScreenShown, 30f));
                // Single throws if no music source is playing or if more than one is.
                var music = TinyAudio.musicSources.Single(s => s.isPlaying);
                Assert.Same(ArenaStars.GameDefinition.loadingMusic, music.clip);
                Assert.Equal(1f, music.volume);

                Assert.True(TapSettled(run, "SettingsButton"));
                // A tenth of a second lets the click sound start before the sound sources are
                // searched.
                run.Run(0.1f);
                // The click is taken to be the first clip path of the first sound effect entry,
                // matched by clip name.
                string clickClip = TinyAudio.Data.soundFx[0].clipPaths[0];
                Assert.Contains(TinyAudio.soundFXSources, s => s.isPlaying && s.clip.name == clickClip);

                Assert.True(TapSettled(run, "musicButton"));
                // The switch mutes by volume: the source keeps playing at volume zero.
                Assert.True(music.isPlaying);
                Assert.Equal(0f, music.volume);
            }
        }

        [Fact]
        public void Picking_a_language_in_the_options_relabels_the_screens_and_is_kept()
        {
            using (var run = new GameRun())
            {
                run.StartNewPlayer();
                // English text is expected before the switch, so the French checks below show a
                // real change.
                Assert.Equal("Home", ScreenMain.instance.homeButtonLabel_UILabel.text);
                Assert.True(TapSettled(run, "SettingsButton"));
                Assert.True(TapSettled(run, "languageButton"));
                Assert.True(run.RunUntil(() => GameRun.Showing<PopupChangeLanguage>(), 5f));

                // Every flag is named "Flag"; the French one is told by its sprite.
                var french = Object.FindObjectsOfType<UISprite>().Single(s => s.spriteName == "LanguageUI_FrenchIcon");
                // The flag is tapped directly through UICamera rather than TapSettled, so the
                // popup's opening transition is waited out here first.
                run.RunUntil(() => !TinyUI.TransitionInProgress(), 5f);
                UICamera.Tap(french.gameObject);
                // The language applies on the tap itself, with no confirm, and screens that are
                // already open are relabelled.
                Assert.Equal(eTinyLocLanguage.French, TinyLoc.currentLanguage);
                Assert.Equal("Accueil", ScreenMain.instance.homeButtonLabel_UILabel.text);
                Assert.Equal("Langues", PopupChangeLanguage.instance.LanguageTitleLabel_UILabel.text);

                Assert.True(TapSettled(run, "exitButton"));
                Assert.True(run.RunUntil(() => !GameRun.Showing<PopupChangeLanguage>(), 5f));
                // Checked after the popup has closed, where the pick must already be in local
                // settings.
                Assert.Equal(eTinyLocLanguage.French, ArenaStars.localSettings.language);
                Assert.Equal("Musique : oui", PopupOptions.instance.musicLabel_UILabel.text);
                // A later switch in the options keeps the language picked.
                Assert.True(TapSettled(run, "soundButton"));
                // Toggling sound redraws the options labels; the language must not fall back to
                // English then.
                Assert.Equal(eTinyLocLanguage.French, TinyLoc.currentLanguage);
            }
        }
    }
}
