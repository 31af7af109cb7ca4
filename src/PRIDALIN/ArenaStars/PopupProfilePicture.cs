/*
 * Shows a popup where the player picks a profile icon from a scrolling grid and sends the choice
 * to the server. Awake looks up every named child component and then builds the grid, while Init
 * saves and hides the screen overlay, rebuilds the grid and resets the preview sprite. Close, dim
 * and change buttons are cleared in Init and wired again only once TransInCR has finished moving
 * the window in, and TransOutCR restores the saved overlay mask. Refresh, ChooseProfilePicture and
 * ChangeToCurrentSelection share the spawned cell list and currentSelection, and the spinner
 * container's active state marks a server request in flight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace PRIDALIN.ArenaStars
{
    public class PopupProfilePicture : UIBase
    {
        /// <summary>
        /// Every field in this block is filled in Awake by a name lookup rather than by the
        /// inspector; NonSerialized keeps Unity from saving or showing them.
        /// </summary>
        [System.NonSerialized]
        public UnityEngine.BoxCollider2D Dim_BoxCollider2D;
        [System.NonSerialized]
        public UnityEngine.BoxCollider2D closeButton_BoxCollider2D;
        [System.NonSerialized]
        public UnityEngine.BoxCollider2D scrollCollider_BoxCollider2D;
        [System.NonSerialized]
        public UnityEngine.BoxCollider2D changeButton_BoxCollider2D;
        [System.NonSerialized]
        public PopupProfilePicture PopupProfilePicture_PopupProfilePicture;
        [System.NonSerialized]
        public TinyButton Dim_TinyButton;
        [System.NonSerialized]
        public TinyButton closeButton_TinyButton;
        [System.NonSerialized]
        public TinyButton changeButton_TinyButton;
        [System.NonSerialized]
        public TinyLabel PictureTitleLabel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel changeLabel_TinyLabel;
        [System.NonSerialized]
        public UnityEngine.Transform PopupProfilePicture_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform Dim_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform backingBorder_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform backingBorderLight_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform backing_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform closeButton_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform closeButtonInner_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform exitIcon_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform pictureBorder_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform pictureSprite_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform gridScrollView_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform pictureGrid_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform scrollCollider_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform BlackLine_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform PictureTitleBacking_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform PictureTitleLabel_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform changeButton_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform changeBorder_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform changeBorderLight_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform changeLabel_Transform;
        /// <summary>
        /// Parent of the spinner; ChangeToCurrentSelection treats its being active as "request
        /// pending" and returns early, and the response callback and Init deactivate it.
        /// </summary>
        [System.NonSerialized]
        public UnityEngine.Transform SpinnerContainer_Transform;
        [System.NonSerialized]
        public UIDragScrollView scrollCollider_UIDragScrollView;
        [System.NonSerialized]
        public UIGrid pictureGrid_UIGrid;
        [System.NonSerialized]
        public UILabel PictureTitleLabel_UILabel;
        [System.NonSerialized]
        public UILabel changeLabel_UILabel;
        [System.NonSerialized]
        public UIPanel PopupProfilePicture_UIPanel;
        [System.NonSerialized]
        public UIPanel gridScrollView_UIPanel;
        [System.NonSerialized]
        public UIScrollView gridScrollView_UIScrollView;
        [System.NonSerialized]
        public UISprite Dim_UISprite;
        [System.NonSerialized]
        public UISprite backingBorder_UISprite;
        [System.NonSerialized]
        public UISprite backingBorderLight_UISprite;
        [System.NonSerialized]
        public UISprite backing_UISprite;
        [System.NonSerialized]
        public UISprite closeButton_UISprite;
        [System.NonSerialized]
        public UISprite closeButtonInner_UISprite;
        [System.NonSerialized]
        public UISprite exitIcon_UISprite;
        [System.NonSerialized]
        public UISprite pictureBorder_UISprite;
        [System.NonSerialized]
        public UISprite pictureSprite_UISprite;
        [System.NonSerialized]
        public UISprite BlackLine_UISprite;
        [System.NonSerialized]
        public UISprite PictureTitleBacking_UISprite;
        [System.NonSerialized]
        public UISprite changeButton_UISprite;
        [System.NonSerialized]
        public UISprite changeBorder_UISprite;
        [System.NonSerialized]
        public UISprite changeBorderLight_UISprite;
        [System.NonSerialized]
        public UIWidget pictureGrid_UIWidget;
        [System.NonSerialized]
        public UIWidget scrollCollider_UIWidget;

        /// <summary>
        /// Set by Refresh when a listed icon's id equals PlayerManager.ProfileIconId and by
        /// ChooseProfilePicture on a pick; it stays null only if neither has happened, which
        /// ChangeToCurrentSelection checks.
        /// </summary>
        public ProfilePictureContent currentSelection;
        /// <summary>
        /// Cells spawned into the grid; Refresh hands this list to TinyCmp.CleanupTinyCmpList
        /// before adding new cells, and ChooseProfilePicture walks it to move the highlight.
        /// </summary>
        private List<CmpProfilePicture> profilePictures = new List<CmpProfilePicture>();

        /// <summary>
        /// Public so it can be assigned ahead of time; Awake spawns one under
        /// SpinnerContainer_Transform only when it is still null, and Tick advances it every frame.
        /// </summary>
        public CmpSpinner spinner;

        /// <summary>
        /// Overlay mask captured in Init before it is cleared, and put back at the end of
        /// TransOutCR.
        /// </summary>
        OverlayElementType prevMask;
        
        /// <summary>
        /// Each Set call reads the component stored under the key "&lt;object&gt;_&lt;component
        /// type&gt;", which here always equals the field name, so renaming a child object or field
        /// means changing the key string too. The lookups must stay ahead of Refresh, because
        /// Refresh uses the grid, scroll view and collider fields.
        /// </summary>
        public void Awake()
        {
            Dictionary<string, Component> cmpDic;
            InstaFinderUtils.Dic(gameObject, out cmpDic);
            InstaFinderUtils.Set(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", cmpDic);
            InstaFinderUtils.Set(ref closeButton_BoxCollider2D, "closeButton_BoxCollider2D", cmpDic);
            InstaFinderUtils.Set(ref scrollCollider_BoxCollider2D, "scrollCollider_BoxCollider2D", cmpDic);
            InstaFinderUtils.Set(ref changeButton_BoxCollider2D, "changeButton_BoxCollider2D", cmpDic);
            InstaFinderUtils.Set(ref PopupProfilePicture_PopupProfilePicture, "PopupProfilePicture_PopupProfilePicture", cmpDic);
            InstaFinderUtils.Set(ref Dim_TinyButton, "Dim_TinyButton", cmpDic);
            InstaFinderUtils.Set(ref closeButton_TinyButton, "closeButton_TinyButton", cmpDic);
            InstaFinderUtils.Set(ref changeButton_TinyButton, "changeButton_TinyButton", cmpDic);
            InstaFinderUtils.Set(ref PictureTitleLabel_TinyLabel, "PictureTitleLabel_TinyLabel", cmpDic);
            InstaFinderUtils.Set(ref changeLabel_TinyLabel, "changeLabel_TinyLabel", cmpDic);
            InstaFinderUtils.Set(ref PopupProfilePicture_Transform, "PopupProfilePicture_Transform", cmpDic);
            InstaFinderUtils.Set(ref Dim_Transform, "Dim_Transform", cmpDic);
            InstaFinderUtils.Set(ref backingBorder_Transform, "backingBorder_Transform", cmpDic);
            InstaFinderUtils.Set(ref backingBorderLight_Transform, "backingBorderLight_Transform", cmpDic);
            InstaFinderUtils.Set(ref backing_Transform, "backing_Transform", cmpDic);
            InstaFinderUtils.Set(ref closeButton_Transform, "closeButton_Transform", cmpDic);
            InstaFinderUtils.Set(ref closeButtonInner_Transform, "closeButtonInner_Transform", cmpDic);
            InstaFinderUtils.Set(ref exitIcon_Transform, "exitIcon_Transform", cmpDic);
            InstaFinderUtils.Set(ref pictureBorder_Transform, "pictureBorder_Transform", cmpDic);
            InstaFinderUtils.Set(ref pictureSprite_Transform, "pictureSprite_Transform", cmpDic);
            InstaFinderUtils.Set(ref gridScrollView_Transform, "gridScrollView_Transform", cmpDic);
            InstaFinderUtils.Set(ref pictureGrid_Transform, "pictureGrid_Transform", cmpDic);
            InstaFinderUtils.Set(ref scrollCollider_Transform, "scrollCollider_Transform", cmpDic);
            InstaFinderUtils.Set(ref BlackLine_Transform, "BlackLine_Transform", cmpDic);
            InstaFinderUtils.Set(ref PictureTitleBacking_Transform, "PictureTitleBacking_Transform", cmpDic);
            InstaFinderUtils.Set(ref PictureTitleLabel_Transform, "PictureTitleLabel_Transform", cmpDic);
            InstaFinderUtils.Set(ref changeButton_Transform, "changeButton_Transform", cmpDic);
            InstaFinderUtils.Set(ref changeBorder_Transform, "changeBorder_Transform", cmpDic);
            InstaFinderUtils.Set(ref changeBorderLight_Transform, "changeBorderLight_Transform", cmpDic);
            InstaFinderUtils.Set(ref changeLabel_Transform, "changeLabel_Transform", cmpDic);
            InstaFinderUtils.Set(ref SpinnerContainer_Transform, "SpinnerContainer_Transform", cmpDic);
            InstaFinderUtils.Set(ref scrollCollider_UIDragScrollView, "scrollCollider_UIDragScrollView", cmpDic);
            InstaFinderUtils.Set(ref pictureGrid_UIGrid, "pictureGrid_UIGrid", cmpDic);
            InstaFinderUtils.Set(ref PictureTitleLabel_UILabel, "PictureTitleLabel_UILabel", cmpDic);
            InstaFinderUtils.Set(ref changeLabel_UILabel, "changeLabel_UILabel", cmpDic);
            InstaFinderUtils.Set(ref PopupProfilePicture_UIPanel, "PopupProfilePicture_UIPanel", cmpDic);
            InstaFinderUtils.Set(ref gridScrollView_UIPanel, "gridScrollView_UIPanel", cmpDic);
            InstaFinderUtils.Set(ref gridScrollView_UIScrollView, "gridScrollView_UIScrollView", cmpDic);
            InstaFinderUtils.Set(ref Dim_UISprite, "Dim_UISprite", cmpDic);
            InstaFinderUtils.Set(ref backingBorder_UISprite, "backingBorder_UISprite", cmpDic);
            InstaFinderUtils.Set(ref backingBorderLight_UISprite, "backingBorderLight_UISprite", cmpDic);
            InstaFinderUtils.Set(ref backing_UISprite, "backing_UISprite", cmpDic);
            InstaFinderUtils.Set(ref closeButton_UISprite, "closeButton_UISprite", cmpDic);
            InstaFinderUtils.Set(ref closeButtonInner_UISprite, "closeButtonInner_UISprite", cmpDic);
            InstaFinderUtils.Set(ref exitIcon_UISprite, "exitIcon_UISprite", cmpDic);
            InstaFinderUtils.Set(ref pictureBorder_UISprite, "pictureBorder_UISprite", cmpDic);
            InstaFinderUtils.Set(ref pictureSprite_UISprite, "pictureSprite_UISprite", cmpDic);
            InstaFinderUtils.Set(ref BlackLine_UISprite, "BlackLine_UISprite", cmpDic);
            InstaFinderUtils.Set(ref PictureTitleBacking_UISprite, "PictureTitleBacking_UISprite", cmpDic);
            InstaFinderUtils.Set(ref changeButton_UISprite, "changeButton_UISprite", cmpDic);
            InstaFinderUtils.Set(ref changeBorder_UISprite, "changeBorder_UISprite", cmpDic);
            InstaFinderUtils.Set(ref changeBorderLight_UISprite, "changeBorderLight_UISprite", cmpDic);
            InstaFinderUtils.Set(ref pictureGrid_UIWidget, "pictureGrid_UIWidget", cmpDic);
            InstaFinderUtils.Set(ref scrollCollider_UIWidget, "scrollCollider_UIWidget", cmpDic);

            // A clickSoundId of 0 is taken as "not configured", so only then is the close-window
            // sound filled in; a value set on the prefab is left alone.
            if (closeButton_TinyButton.clickSoundId == 0)
            {
                closeButton_TinyButton.clickSoundId = (int)GameDefinition.closeWindowSoundEffect;
            }

            // The grid is built here once and rebuilt on every Init.
            Refresh();
            
            if (spinner == null)
            {
                spinner = CmpSpinner.Spawn(SpinnerContainer_Transform);
            }
        }

        private void Refresh()
        {
            TinyCmp.CleanupTinyCmpList(profilePictures);
            // Only definitions whose enabled flag is true are listed, in the order GetDefs returns
            // them.
            List<PlayerProfileIconDef> profileIcons = TinyDefinition.GetDefs<PlayerProfileIconDef>().Where(x => x.enabled == true).ToList();

            // BeforePopulate and AfterPopulate bracket the spawn loop, so any cell added for the
            // grid belongs between these two calls.
            gridScrollView_UIScrollView.BeforePopulate(scrollCollider_UIWidget, scrollCollider_BoxCollider2D);
            for (int i = 0; i < profileIcons.Count; i++)
            {
                PlayerProfileIconDef iconDef = profileIcons[i];

                string unlockColor = string.Empty;
                // Rewarded icons appear only if PlayerOwns returns true; icons with any other
                // unlock type are always listed. For example, three enabled defs with one unowned
                // Rewarded icon give two cells.
                if (iconDef.unlockType == ePlayerProfileUnlockType.Rewarded && iconDef.PlayerOwns(out unlockColor) == false) continue;

                CmpProfilePicture profilePicture = CmpProfilePicture.Spawn(pictureGrid_Transform);
                // ChooseProfilePicture goes in as the second argument; the content carries the def
                // because selection is matched by def.id.
                profilePicture.SetContent(new ProfilePictureContent { spriteName = iconDef.SpriteName, def = iconDef }, ChooseProfilePicture);
                profilePictures.Add(profilePicture);

                // Highlights the cell for the icon the player already has. If several listed defs
                // share that id, each is highlighted and currentSelection ends on the last one.
                if (iconDef.id == PlayerManager.ProfileIconId)
                {
                    profilePicture.SetSelected(true);
                    currentSelection = profilePicture.content;
                }
            }
            gridScrollView_UIScrollView.AfterPopulate(pictureGrid_UIGrid, scrollCollider_UIWidget, scrollCollider_BoxCollider2D);
        }

        /// <summary>
        /// Only records the pick and moves the highlight; nothing reaches the server until the
        /// change button calls ChangeToCurrentSelection. Every cell whose def.id equals the picked
        /// one is selected and all others are cleared.
        /// </summary>
        private void ChooseProfilePicture(ProfilePictureContent content)
        {
            currentSelection = content;
            for (int i = 0; i < profilePictures.Count; i++)
            {
                CmpProfilePicture pic = profilePictures[i];
                pic.SetSelected(pic.content.def.id == content.def.id);
            }
        }

        public void ChangeToCurrentSelection()
        {
            // Blocks a second tap while the previous request has not answered yet.
            if (SpinnerContainer_Transform.gameObject.activeInHierarchy) return;

            // Nothing is sent with no selection, or when the selection already equals the player's
            // current icon id.
            if (currentSelection == null || PlayerManager.ProfileIconId == currentSelection.def.id) return;

            // Activated before sending so the guard above holds until the callback runs.
            SpinnerContainer_Transform.SetActive(true);
            ChangeProfileIconIdRequest request = new ChangeProfileIconIdRequest();
            request.newId = currentSelection.def.id;

            TinyApiServer.SendRequest("player/changeProfileIcon", request, (jsonData) =>
            {
                ChangeProfileIconIdResponse response = JsonUtility.FromJson<ChangeProfileIconIdResponse>(jsonData);

                // The spinner container is hidden whether or not the response reports success.
                SpinnerContainer_Transform.SetActive(false);
                if (response.success)
                {
                    // Stores finalIconId from the response rather than the requested newId, then
                    // reads the sprite name back through PlayerManager.PlayerProfileIcon.
                    PlayerManager.playerData.profileIconId = response.finalIconId;
                    string newSpriteName = PlayerManager.PlayerProfileIcon;
                    pictureSprite_UISprite.spriteName = newSpriteName;
                    pictureSprite_UISprite.FlashAndPop(0.2f, 0.2f, null);

                    // The profile popup's own picture is updated too, so it shows the new icon
                    // without a refresh of its own.
                    PopupProfile.instance.pictureSprite_UISprite.spriteName = newSpriteName;
                }
            }, null);
        }

        /// <summary>
        /// Close and dim callbacks are cleared before base.Init so they cannot fire during the
        /// move-in; TransInCR sets them again afterwards.
        /// </summary>
        public override void Init()
        {
            closeButton_TinyButton.clickCallback = null;
            Dim_TinyButton.clickCallback = null;
            base.Init();

            // Must be read before ShowOverlayBits(None) replaces it, or TransOutCR would restore
            // the cleared mask.
            prevMask = ScreenOverlay.currentMask;
            GAME.ShowOverlayBits(OverlayElementType.None);
            Refresh();

            // Hidden here so a state left over from a previous opening cannot keep
            // ChangeToCurrentSelection returning early.
            SpinnerContainer_Transform.SetActive(false);
            // The change button stays inert until TransInCR assigns it.
            changeButton_TinyButton.clickCallback = null;

            // The large preview shows the icon the player currently has, not the grid selection.
            pictureSprite_UISprite.spriteName = PlayerManager.PlayerProfileIcon;
        }

        /// <summary>
        /// Besides the base tick, it drives the spinner's animation with the same dt.
        /// </summary>
        public override void Tick(float dt)
        {
            base.Tick(dt);

            if (spinner != null)
            {
                spinner.Tick(dt);
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }

        public override void SetContent(object content = null)
        {
            base.SetContent(content);
        }

        public override IEnumerator TransInCR()
        {
            // The dim fade runs as its own coroutine, in parallel with the window move that this
            // coroutine waits on.
            StartCoroutine(FadeInCR(Dim_UISprite, 0.75f, 0.0f, null));
            yield return MoveInCR(backingBorder_Transform);
            // Buttons are wired only after MoveInCR completes, so a tap during the animation does
            // nothing.
            closeButton_TinyButton.clickCallback = Close;
            Dim_TinyButton.clickCallback = Close;

            changeButton_TinyButton.clickCallback = ChangeToCurrentSelection;
        }

        public override IEnumerator TransOutCR()
        {
            StartCoroutine(FadeOutCR(Dim_UISprite, 0.0f, null));
            // The overlay mask is restored only after the window has fully moved out.
            yield return MoveOutCR(backingBorder_Transform);

            GAME.ShowOverlayBits(prevMask);
        }
    }

    /// <summary>
    /// Payload for "player/changeProfileIcon"; newId is taken from currentSelection.def.id.
    /// </summary>
    [System.Serializable]
    public class ChangeProfileIconIdRequest : AuthenticatedServerRequest
    {
        public int newId;
    }

    /// <summary>
    /// Parsed with JsonUtility.FromJson; the success flag read in the callback comes from
    /// BaseServerResponse, and finalIconId becomes playerData.profileIconId on success.
    /// </summary>
    [System.Serializable]
    public class ChangeProfileIconIdResponse : BaseServerResponse
    {
        public int finalIconId;
    }
}
