/*
 * Shows the arena tiers as a horizontally scrolling ladder popup, with one spawned entry per
 * non-null enabled arena definition in tier order, and centers it on the player's current tier.
 * Awake resolves the UI components by name and hooks the center-on-child finish and center events.
 * Init spawns the entries, records the current and previous entries' transforms, and sizes the
 * grid and drag area from the screen width. TransInCR takes one of two paths, chosen by the device
 * flag showUnlockedTier: a plain open that enables dragging and closing at once, or an unlock
 * reveal that snaps to the previous arena, scrolls to the new one, plays its unlock animation and
 * then clears and saves the flag. The waitingOnCenterOn flag links TransInCR to
 * OnFinishedScrolling. TransOutCR restores the overlay mask captured in SetContent and may queue a
 * tutorial dialog that the reveal armed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PRIDALIN.ArenaStars
{
    #region ACTUAL
    public class PopupArenaLadder : UIBase
    {
        /// <summary>
        /// These component references are not serialized by Unity; Awake fills each one by looking
        /// up its name in the map built from this object's hierarchy.
        /// </summary>
        [System.NonSerialized]
        public BoxCollider2D Dim_BoxCollider2D;
        [System.NonSerialized]
        public BoxCollider2D ArenasGrid_BoxCollider2D;
        [System.NonSerialized]
        public PopupArenaLadder PopupArenaLadder_PopupArenaLadder;
        [System.NonSerialized]
        public TinyButton Dim_TinyButton;
        [System.NonSerialized]
        public Transform PopupArenaLadder_Transform;
        [System.NonSerialized]
        public Transform Dim_Transform;
        [System.NonSerialized]
        public Transform Arenas_Transform;
        [System.NonSerialized]
        public Transform ArenasGrid_Transform;
        [System.NonSerialized]
        public UICenterOnChild ArenasGrid_UICenterOnChild;
        [System.NonSerialized]
        public UIDragScrollView ArenasGrid_UIDragScrollView;
        [System.NonSerialized]
        public UIGrid ArenasGrid_UIGrid;
        [System.NonSerialized]
        public UIPanel PopupArenaLadder_UIPanel;
        [System.NonSerialized]
        public UIPanel Arenas_UIPanel;
        [System.NonSerialized]
        public UIScrollView Arenas_UIScrollView;
        [System.NonSerialized]
        public UISprite Dim_UISprite;

        /// <summary>
        /// Overlay mask that was active when SetContent ran; TransOutCR passes it back to
        /// ShowOverlayBits, so the overlay state from before the popup returns on close.
        /// </summary>
        private OverlayElementType _previousMask;

        /// <summary>
        /// Transform of the entry whose tier equals PlayerManager.ArenaTier, set in Init; it stays
        /// as it was if no enabled definition matches that tier.
        /// </summary>
        [System.NonSerialized]
        public Transform centerOnT;
        /// <summary>
        /// Percentage of the inner screen width taken off each grid cell: at 20, each cell is 80%
        /// of the screen width.
        /// </summary>
        public float arenaXPercent = 20;

        /// <summary>
        /// Set in Awake, so it refers to whichever instance woke last.
        /// </summary>
        public static PopupArenaLadder instance;
        /// <summary>
        /// Spawned entries in ascending tier order; their list index matches the sibling index
        /// given in Init.
        /// </summary>
        public List<CmpArenaEntry> cmpArenas = new List<CmpArenaEntry>();

        /// <summary>
        /// Spring strength of the center-on-child component as read in Awake.
        /// </summary>
        [System.NonSerialized]
        public float originalSpringStrength;
        /// <summary>
        /// Set true by TransInCR before it waits, and cleared by OnFinishedScrolling when a
        /// centering scroll reports it has finished.
        /// </summary>
        [System.NonSerialized]
        public bool waitingOnCenterOn;
        /// <summary>
        /// Entry spawned just before the current-tier entry; the unlock reveal snaps here first, so
        /// the scroll then runs from the previous arena to the new one.
        /// </summary>
        [System.NonSerialized]
        public Transform previousArenaT;

        /// <summary>
        /// Armed at the end of the unlock reveal when the new tier is 1, and consumed once in
        /// TransOutCR.
        /// </summary>
        bool _shouldShowTutorialEndDialog;
        /// <summary>
        /// The size of the ladder's drag area, one screen width per arena.
        /// </summary>
        Vector2 dimensions;

        /// <summary>
        /// Registers OnFinishedScrolling and OnCentering on the center-on-child component here,
        /// once per instance, rather than in Init, which runs again on every screen size change.
        /// </summary>
        public void Awake()
        {
            var nameToComponentMap = new Dictionary<string, Component>();
            InstaFinderUtils.Dic(gameObject, out nameToComponentMap);
            InstaFinderUtils.Set<BoxCollider2D>(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", nameToComponentMap);
            InstaFinderUtils.Set<BoxCollider2D>(ref ArenasGrid_BoxCollider2D, "ArenasGrid_BoxCollider2D", nameToComponentMap);
            InstaFinderUtils.Set<PopupArenaLadder>(ref PopupArenaLadder_PopupArenaLadder, "PopupArenaLadder_PopupArenaLadder", nameToComponentMap);
            InstaFinderUtils.Set<TinyButton>(ref Dim_TinyButton, "Dim_TinyButton", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref PopupArenaLadder_Transform, "PopupArenaLadder_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref Dim_Transform, "Dim_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref Arenas_Transform, "Arenas_Transform", nameToComponentMap);
            InstaFinderUtils.Set<Transform>(ref ArenasGrid_Transform, "ArenasGrid_Transform", nameToComponentMap);
            InstaFinderUtils.Set<UICenterOnChild>(ref ArenasGrid_UICenterOnChild, "ArenasGrid_UICenterOnChild", nameToComponentMap);
            InstaFinderUtils.Set<UIDragScrollView>(ref ArenasGrid_UIDragScrollView, "ArenasGrid_UIDragScrollView", nameToComponentMap);
            InstaFinderUtils.Set<UIGrid>(ref ArenasGrid_UIGrid, "ArenasGrid_UIGrid", nameToComponentMap);
            InstaFinderUtils.Set<UIPanel>(ref PopupArenaLadder_UIPanel, "PopupArenaLadder_UIPanel", nameToComponentMap);
            InstaFinderUtils.Set<UIPanel>(ref Arenas_UIPanel, "Arenas_UIPanel", nameToComponentMap);
            InstaFinderUtils.Set<UIScrollView>(ref Arenas_UIScrollView, "Arenas_UIScrollView", nameToComponentMap);
            InstaFinderUtils.Set<UISprite>(ref Dim_UISprite, "Dim_UISprite", nameToComponentMap);
            instance = this;
            // Captured before any centering call can run.
            originalSpringStrength = ArenasGrid_UICenterOnChild.springStrength;
            ArenasGrid_UICenterOnChild.onFinished += OnFinishedScrolling;
            ArenasGrid_UICenterOnChild.onCenter += OnCentering;
        }

        /// <summary>
        /// Rebuilds the whole ladder, and it also runs again from OnScreenSizeChange. The existing
        /// entries go through CleanupTinyCmpList before the new ones are spawned and appended.
        /// </summary>
        public override void Init()
        {
            base.Init();

            TinyCmp.CleanupTinyCmpList(cmpArenas);
            
            // Clearing the dim click here leaves closing disabled until TransInCR sets Close
            // again, which it does at once on a plain open and only after the unlock animation on
            // a reveal.
            Dim_TinyButton.clickCallback = null;
            int currentTier = PlayerManager.ArenaTier;
            // Disabled arenas are dropped and the rest sorted by ascending tierNumber, so list
            // position, sibling index and scroll order all follow the tier.
            List<ArenaDefinition> defList = DefManager.arenaDefs.arenas.ToList().Where(a => a.enabled).OrderBy(a => a.tierNumber).ToList();
            // -1 acts as the tier to reveal when no unlock is pending. The unlock fanfare plays as
            // the ladder is built, before the transition starts.
            int tierToShow = PlayerManager.persistentDeviceData.showUnlockedTier ? currentTier : -1;
            if(PlayerManager.persistentDeviceData.showUnlockedTier) Game.PlaySound(eSoundFXType.ArenaUnlockFanfare);
            for(int i = 0; i < defList.Count; i++)
            {
                var def = defList[i];
                if(def == null) continue;
                CmpArenaEntry cmp = CmpArenaEntry.Spawn(ArenasGrid_Transform);
                TinyUI.SetMaxDimensions(cmp.CmpArenaEntry_UIWidget);
                // The flag is true for the tier being revealed and for every tier above
                // PlayerManager.HighestArenaTier. For example, with HighestArenaTier 3 and a
                // pending reveal of tier 3, tiers 3, 4, 5 and up get true and tiers 1 and 2 get
                // false.
                cmp.SetContent(def, def.tierNumber == tierToShow || def.tierNumber > PlayerManager.HighestArenaTier);
                cmp.transform.SetSiblingIndex(i);

                // The first entry, the lowest enabled tier, hides its trophy backing, label and
                // icon; every later entry shows them.
                bool showTrophy = i != 0;
                cmp.trophyBacking_Transform.SetActive(showTrophy);
                cmp.trophyLabel_Transform.SetActive(showTrophy);
                cmp.trophyIcon_Transform.SetActive(showTrophy);
                cmpArenas.Add(cmp);
                if(currentTier == def.tierNumber)
                {
                    centerOnT = cmp.transform;
                    // Clamped so the first entry asks for entry 0 instead of -1. The index is
                    // looked up among the entries spawned so far, the current one being last, and
                    // is kept only when that many entries exist.
                    int prevIndex = Mathf.Max(0, cmpArenas.Count - 2);
                    if(prevIndex < cmpArenas.Count)
                    {
                        // For example, if the current tier is the third entry spawned, the count
                        // is 3, prevIndex is 1, and this stores the second entry. If the current
                        // tier is the first entry, prevIndex is 0, so the previous and current
                        // transforms are the same entry.
                        previousArenaT = cmpArenas[prevIndex].transform;
                    }
                }
            }

            // Runs after the loop because the drag width depends on how many entries were spawned.
            // AlphaHide is paired with the AlphaShow in TransOutCR.
            SetScrollViewToCurrentScreen();
            ScreenMain.instance.AlphaHide();
        }

        /// <summary>
        /// Snaps without animation to the first entry whose definition tier equals
        /// PlayerManager.ArenaTier, and does nothing if none matches.
        /// </summary>
        private void CenterOnCurrentTier()
        {
            for (int i = 0; i < cmpArenas.Count; i++)
            {
                CmpArenaEntry cmp = cmpArenas[i];
                if (cmp.def.tierNumber == PlayerManager.ArenaTier)
                {
                    ArenasGrid_UICenterOnChild.InstaCenterOn(cmp.transform);
                    break;
                }
            }
        }

        void OnFinishedScrolling()
        {
            waitingOnCenterOn = false;
        }

        /// <summary>
        /// Plays the swipe sound on each center event, for snaps and scrolls alike.
        /// </summary>
        void OnCentering(GameObject obj)
        {
            Game.PlaySound(eSoundFXType.UI_SwipeHorizontal);
        }

        /// <summary>
        /// Calls Init again so entry sizes, cell width and drag area are recomputed for the new
        /// screen size.
        /// </summary>
        public override void OnScreenSizeChange()
        {
            base.OnScreenSizeChange();
            Init();
        }

        /// <summary>
        /// The grid is enabled only around the Reposition call and disabled again right after. The
        /// scroll view is then restricted and reset to the new bounds.
        /// </summary>
        private void SetScrollViewToCurrentScreen()
        {
            ArenasGrid_UIGrid.enabled = true;
            // Drag collider width is the inner screen width times the entry count; for example,
            // 1000 wide with 6 arenas gives 6000. Cell width uses arenaXPercent, so the same
            // screen with 20% gives cells 800 apart, and the grid spans less than the collider.
            ArenasGrid_BoxCollider2D.size = new Vector2(ScreenMain.finalLocalInnerScreenSize.x * cmpArenas.Count, ArenasGrid_BoxCollider2D.size.y);
            dimensions = ArenasGrid_BoxCollider2D.size;
            ArenasGrid_UIGrid.cellWidth = ScreenMain.finalLocalInnerScreenSize.x * (1f - (arenaXPercent / 100));
            ArenasGrid_UIGrid.Reposition();
            ArenasGrid_UIGrid.enabled = false;
            Arenas_UIScrollView.RestrictWithinBounds(true);
            Arenas_UIScrollView.ResetPosition();
            Arenas_UIScrollView.UpdatePosition();
        }

        /// <summary>
        /// Runs every frame and forces each entry's portrait colliders off, so anything that
        /// switches them back on lasts at most until the next Tick.
        /// </summary>
        public override void Tick(float dt)
        {
            base.Tick(dt);

            //not sure why these are randomly turning on
            for(int i=0; i<cmpArenas.Count; i++)
            {
                CmpArenaEntry cmp = cmpArenas[i];
                for(int c=0; c<cmp.foundTroopCmps.Count; c++)
                {
                    CmpUnitRosterPortrait unitCmp = cmp.foundTroopCmps[c];
                    unitCmp.TeamFighterSprite_BoxCollider2D.enabled = false;
                }
            }

            // Backspace snaps the ladder back to the current tier.
            if (Input.GetKeyUp(KeyCode.Backspace))
            {
                CenterOnCurrentTier();
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }

        public override void SetContent(object content = null)
        {
            base.SetContent(content);
            // Reads the mask here, before TransInCR changes the overlay with
            // ShowOverlayBitsAndBack.
            _previousMask = ScreenOverlay.currentMask;
        }

        /// <summary>
        /// Dragging is locked first on both paths. A plain open unlocks it and wires back and
        /// dim-click to Close straight away. The reveal path keeps everything locked until the
        /// unlock animation finishes.
        /// </summary>
        public override IEnumerator TransInCR()
        {
            ArenasGrid_BoxCollider2D.enabled = false;
            Arenas_UIScrollView.enabled = false;
            if(!PlayerManager.persistentDeviceData.showUnlockedTier)
            {
                ArenasGrid_BoxCollider2D.enabled = true;
                Arenas_UIScrollView.enabled = true;
                GAME.ShowOverlayBitsAndBack(OverlayElementType.arenaContainer, TinyLoc.GetText("ui_arenas"), Close);
                Dim_TinyButton.clickCallback = Close;
            }

            yield return new WaitForEndOfFrame();

            // On a reveal, the view starts on the previous arena so the later CenterOn call
            // scrolls forward to the new tier; a plain open snaps straight to the current tier
            // instead.
            if (PlayerManager.persistentDeviceData.showUnlockedTier)
                ArenasGrid_UICenterOnChild.InstaCenterOn(previousArenaT);

            if (!PlayerManager.persistentDeviceData.showUnlockedTier)
                CenterOnCurrentTier();

            yield return FadeInCR(panel, 1, 0f);

            // Uses the animated CenterOn path, after the fade, so the scroll to the new tier can
            // be seen.
            if (PlayerManager.persistentDeviceData.showUnlockedTier)
                CenterOnCurrent(false);

            // Steps after this loop run only once OnFinishedScrolling clears the flag, so they
            // depend on the center-on-child component reporting a finished centering.
            waitingOnCenterOn = true;
            while (waitingOnCenterOn)
            {
                yield return null;
            }

            if(PlayerManager.persistentDeviceData.showUnlockedTier)
            {
                for(int i=0; i<cmpArenas.Count; i++)
                {
                    CmpArenaEntry cmp = cmpArenas[i];
                    if(cmp.def.tierNumber == PlayerManager.ArenaTier)
                    {
                        // Sets the entry's flag back to true before the unlock animation plays;
                        // the loop stops at the first matching tier.
                        cmp.SetContent(cmp.def, true);
                        yield return cmp.ShowUnlockCR();
                        break;
                    }
                }
                // The flag is cleared and saved right after the animation, so the reveal plays
                // once. A later open takes the plain path.
                PlayerManager.persistentDeviceData.showUnlockedTier = false;
                PlayerManager.persistentDeviceData.Save();

                ScreenOverlay.instance.EnableTutorialClickShield(false);

                GAME.ShowOverlayBitsAndBack(OverlayElementType.arenaContainer, TinyLoc.GetText("ui_arenas"), Close);
                Dim_TinyButton.clickCallback = Close;
                ArenasGrid_BoxCollider2D.enabled = true;
                Arenas_UIScrollView.enabled = true;
                // Only reaching tier 1 arms the tutorial-end dialog, which TransOutCR queues on
                // close.
                _shouldShowTutorialEndDialog = PlayerManager.ArenaTier == 1;
            }
        }

        /// <summary>
        /// Without centerOnT, meaning no entry matched the current tier during Init, it falls back
        /// to the first spawned entry. GetValueClampedAt(0) is used to pick that entry.
        /// </summary>
        public void CenterOnCurrent(bool instant = false)
        {
            if (centerOnT != null)
            {
                if (instant)
                    ArenasGrid_UICenterOnChild.InstaCenterOn(centerOnT);
                else
                    ArenasGrid_UICenterOnChild.CenterOn(centerOnT);
            }
            else
            {
                if (instant)
                    ArenasGrid_UICenterOnChild.InstaCenterOn(cmpArenas.GetValueClampedAt(0).transform);
                else
                    ArenasGrid_UICenterOnChild.InstaCenterOn(cmpArenas.GetValueClampedAt(0).transform);
            }
        }

        /// <summary>
        /// Restores the overlay and main screen before fading out. Any queued tutorial dialog and
        /// the offer check follow the fade, and the offer check runs on every close.
        /// </summary>
        public override IEnumerator TransOutCR()
        {
            GAME.ShowOverlayBits(_previousMask);
            ScreenMain.instance.AlphaShow();
            yield return FadeOutCR(panel, 0f);
            if(_shouldShowTutorialEndDialog)
            {
                // Cleared before queueing, so the dialog is queued at most once per reveal.
                _shouldShowTutorialEndDialog = false;
                PopupTutorialDialogContent content = new PopupTutorialDialogContent
                {
                    dialog = new List<DialogData> { new DialogData("tutorial_dialog_8", eSoundFXType.ArenaMaster_Dialog_9) },
                    waitForNewAccount = false,
                    tutorialTrackingId = -1,
                };
                TinyUI.Queue<PopupTutorialDialog>(true, content);
            }
            ArenaStars.instance.CheckForNewOffers();
        }
    }
    #endregion ACTUAL
}
