/*
 * Fills and runs the end-of-match popup. Awake binds the prefab's named components to the public
 * fields and wires the continue button. SetContent stores the match end data, which Init reads to
 * start the rewards fetch, pick the title and fill our KOs, their KOs and our trophy change.
 * Showing slides the window in; leaving slides it out and only then tears the battle down and
 * opens the home tab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// The end of a match: victory, defeat or draw, each side's hero KOs and the trophies we won or
    /// lost. Its content is the match's MatchUpdate.MatchEndData. Continue closes it, tears the
    /// battle down and goes back to the main screen's home tab.
    /// </summary>
    public class PopupMatchResults : UIBase
    {
        /// <summary>
        /// These fields are not serialized; Awake fills each one by its name from the component map
        /// built on this object.
        /// </summary>
        [System.NonSerialized]
        public BoxCollider2D continueButton_BoxCollider2D;
        [System.NonSerialized]
        public PopupMatchResults PopupMatchResults_PopupMatchResults;
        [System.NonSerialized]
        public TinyButton continueButton_TinyButton;
        [System.NonSerialized]
        public TinyLabel titleLabel_TinyLabel;
        [System.NonSerialized]
        public Transform PopupMatchResults_Transform;
        [System.NonSerialized]
        public Transform Window_Transform;
        [System.NonSerialized]
        public Transform continueButton_Transform;
        [System.NonSerialized]
        public UILabel titleLabel_UILabel;
        [System.NonSerialized]
        public UILabel ourKOsLabel_UILabel;
        [System.NonSerialized]
        public UILabel theirKOsLabel_UILabel;
        [System.NonSerialized]
        public UILabel trophiesLabel_UILabel;
        [System.NonSerialized]
        public UILabel continueButtonLabel_UILabel;
        [System.NonSerialized]
        public UIPanel PopupMatchResults_UIPanel;

        /// <summary>
        /// Null until SetContent gets a MatchEndData; content of any other type also leaves it
        /// null.
        /// </summary>
        MatchUpdate.MatchEndData _results;

        public void Awake()
        {
            var nameToComponentMap = new Dictionary<string, Component>();
            InstaFinderUtils.Dic(gameObject, out nameToComponentMap);
            InstaFinderUtils.Set<BoxCollider2D>(ref continueButton_BoxCollider2D, "continueButton_BoxCollider2D", nameToComponentMap);
            InstaFinderUtils.Set<PopupMatchResults>(ref PopupMatchResults_PopupMatchResults, "PopupMatchResults_PopupMatchResults", nameToComponentMap);
            InstaFinderUtils.Set<TinyButton>(ref continueButton_TinyButton, "continueButton_TinyButton", nameToComponentMap);
            InstaFinderUtils.Set<TinyLabel>(ref titleLabel_TinyLabel, "titleLabel_TinyLabel", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref PopupMatchResults_Transform, "PopupMatchResults_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref Window_Transform, "Window_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref continueButton_Transform, "continueButton_Transform", nameToComponentMap);
            InstaFinderUtils.Set<UILabel>(ref titleLabel_UILabel, "titleLabel_UILabel", nameToComponentMap);
            InstaFinderUtils.Set<UILabel>(ref ourKOsLabel_UILabel, "ourKOsLabel_UILabel", nameToComponentMap);
            InstaFinderUtils.Set<UILabel>(ref theirKOsLabel_UILabel, "theirKOsLabel_UILabel", nameToComponentMap);
            InstaFinderUtils.Set<UILabel>(ref trophiesLabel_UILabel, "trophiesLabel_UILabel", nameToComponentMap);
            InstaFinderUtils.Set<UILabel>(ref continueButtonLabel_UILabel, "continueButtonLabel_UILabel", nameToComponentMap);
            InstaFinderUtils.Set<UIPanel>(ref PopupMatchResults_UIPanel, "PopupMatchResults_UIPanel", nameToComponentMap);
            // Closing the popup is the continue button's only action.
            continueButton_TinyButton.clickCallback = Close;
        }

        public override void SetContent(object content = null)
        {
            base.SetContent(content);
            // The as cast gives null for content of another type instead of throwing, so Init then
            // sets just the button label.
            _results = content as MatchUpdate.MatchEndData;
        }

        public override void Init()
        {
            base.Init();
            continueButtonLabel_UILabel.text = TinyLoc.GetText("ui_common_ok");
            // With no results, the title, KO and trophy labels keep whatever text they had before.
            if (_results == null)
            {
                return;
            }
            // The match's rewards (trophies, a chest, crowns) are fetched while the results show,
            // so the main screen has them once the popup closes. The scripted battle has none.
            if (!TutorialManager.InScriptedBattle)
            {
                PlayerDataMediator.CheckMatchResults(null);
            }
            // Without a running game, our team counts as 0.
            int ourTeam = Game.instance != null ? Game.instance.OurTeamId : 0;
            // A winning team of -1 is a draw.
            if (_results.WinningTeam == -1)
            {
                titleLabel_UILabel.text = TinyLoc.GetText("ui_battle_draw");
            }
            else
            {
                titleLabel_UILabel.text = TinyLoc.GetText(_results.WinningTeam == ourTeam ? "ui_screen_game_victory" : "ui_screen_game_defeat");
            }
            // Team0Data is ours only when its team matches ourTeam; in every other case Team1Data
            // is taken as ours.
            MatchUpdate.MatchEndTeamData ours = _results.Team0Data.Team == ourTeam ? _results.Team0Data : _results.Team1Data;
            // This is a reference comparison: theirs is whichever of the two entries ours is not.
            MatchUpdate.MatchEndTeamData theirs = ours == _results.Team0Data ? _results.Team1Data : _results.Team0Data;
            ourKOsLabel_UILabel.text = ours.HeroKOs.ToString();
            theirKOsLabel_UILabel.text = theirs.HeroKOs.ToString();
            // Only a gain gets a plus sign: a delta of 12 shows "+12", -8 shows "-8" from
            // ToString, and 0 shows "0".
            trophiesLabel_UILabel.text = (ours.TrophyDelta > 0 ? "+" : string.Empty) + ours.TrophyDelta.ToString();
        }

        public override IEnumerator TransInCR()
        {
            // Only the window moves in; this popup has no dim fade.
            yield return MoveInCR(Window_Transform);
        }

        /// <summary>
        /// The battle is torn down only once the window is out, so the results stay over the
        /// arena until then.
        /// </summary>
        public override IEnumerator TransOutCR()
        {
            yield return MoveOutCR(Window_Transform);
            // CleanupGame runs before ShowMainScreen, so the home tab opens after the battle is
            // already torn down.
            ArenaStars.instance.CleanupGame();
            ArenaStars.instance.ShowMainScreen(eMainSelectionType.Home);
        }
    }
}
