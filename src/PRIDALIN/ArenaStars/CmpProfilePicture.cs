/*
 * A pooled profile-picture tile: Spawn creates it under a parent and fills its child-component
 * fields once, then SetContent binds a ProfilePictureContent and wires the button to
 * PictureClicked or PictureLocked. Ownership, from content.def.PlayerOwns, sets the sprite's tint
 * and which handler runs. Owned icons whose id is missing from
 * PlayerManager.persistentDeviceData.currentIcons show a "new" badge until first clicked. Destroy
 * returns the tile to TinyObjectPooling under the same name that Spawn uses.
 */
using UnityEngine;
using System;

namespace PRIDALIN.ArenaStars
{
    public class CmpProfilePicture : TinyCmp
    {
        private const string CMP_NAME = "CmpProfilePicture";

        [NonSerialized]
        public bool instafound;

        [NonSerialized]
        public BoxCollider2D pictureBorder_BoxCollider2D;

        [NonSerialized]
        public TinyButton pictureBorder_TinyButton;

        [NonSerialized]
        public Transform CmpProfilePicture_Transform;

        [NonSerialized]
        public Transform NewIconUnlocked_Transform;

        [NonSerialized]
        public Transform NewIconUnlockedNotif_Transform;

        [NonSerialized]
        public Transform pictureBorder_Transform;

        [NonSerialized]
        public Transform pictureSprite_Transform;

        [NonSerialized]
        public Transform selectedFrame_Transform;

        [NonSerialized]
        public UIDragScrollView pictureBorder_UIDragScrollView;

        [NonSerialized]
        public UISprite NewIconUnlockedNotif_UISprite;

        [NonSerialized]
        public UISprite pictureBorder_UISprite;

        [NonSerialized]
        public UISprite pictureSprite_UISprite;

        [NonSerialized]
        public UISprite selectedFrame_UISprite;

        /// <summary>
        /// Cached prefab, shared by every instance and passed by ref to TinyCmp.ObjFromPrefab.
        /// </summary>
        private static GameObject prefab;

        private Action<ProfilePictureContent> clickCallback;

        public ProfilePictureContent content;

        public bool owns;

        /// <summary>
        /// Filled by PlayerOwns in SetContent and shown by PictureLocked.
        /// </summary>
        public string lockedText;

        private void Instafind()
        {
            // Filled by InstaFinderUtils.Dic from this GameObject, then read by each Set call
            // below under the same name as its field.
            System.Collections.Generic.Dictionary<string, Component> dictionary;
            InstaFinderUtils.Dic(gameObject, out dictionary);
            instafound = true;
            InstaFinderUtils.Set<BoxCollider2D>(ref pictureBorder_BoxCollider2D, "pictureBorder_BoxCollider2D", dictionary);
            InstaFinderUtils.Set<TinyButton>(ref pictureBorder_TinyButton, "pictureBorder_TinyButton", dictionary);
            InstaFinderUtils.Set<Transform>(ref CmpProfilePicture_Transform, "CmpProfilePicture_Transform", dictionary);
            InstaFinderUtils.Set<Transform>(ref NewIconUnlocked_Transform, "NewIconUnlocked_Transform", dictionary);
            InstaFinderUtils.Set<Transform>(ref NewIconUnlockedNotif_Transform, "NewIconUnlockedNotif_Transform", dictionary);
            InstaFinderUtils.Set<Transform>(ref pictureBorder_Transform, "pictureBorder_Transform", dictionary);
            InstaFinderUtils.Set<Transform>(ref pictureSprite_Transform, "pictureSprite_Transform", dictionary);
            InstaFinderUtils.Set<Transform>(ref selectedFrame_Transform, "selectedFrame_Transform", dictionary);
            InstaFinderUtils.Set<UIDragScrollView>(ref pictureBorder_UIDragScrollView, "pictureBorder_UIDragScrollView", dictionary);
            InstaFinderUtils.Set<UISprite>(ref NewIconUnlockedNotif_UISprite, "NewIconUnlockedNotif_UISprite", dictionary);
            InstaFinderUtils.Set<UISprite>(ref pictureBorder_UISprite, "pictureBorder_UISprite", dictionary);
            InstaFinderUtils.Set<UISprite>(ref pictureSprite_UISprite, "pictureSprite_UISprite", dictionary);
            InstaFinderUtils.Set<UISprite>(ref selectedFrame_UISprite, "selectedFrame_UISprite", dictionary);
            
            // Records each UIWidget under the root with the depth it had at lookup time, in
            // _initialDepths.
            var things = CmpProfilePicture_Transform.GetComponentsInChildren<UIWidget>();
            things.Foreach(w => _initialDepths.Add(w, w.depth));
        }

        public static CmpProfilePicture Spawn(Transform parent)
        {
            CmpProfilePicture cmpProfilePicture = (TinyCmp.ObjFromPrefab<CmpProfilePicture>(ref prefab, CMP_NAME, parent));
            
            // The instafound flag keeps Instafind, with its lookups and depth recording, to one
            // run per instance. It must have run before SetDepth, SetContent or the click handlers
            // use the fields.
            if (!cmpProfilePicture.instafound)
                cmpProfilePicture.Instafind();
            return cmpProfilePicture;
        }
        
        public override void Destroy()
        {
            base.Destroy();
 
            TinyObjectPooling.Despawn(this, CMP_NAME);
        }

        /// <summary>
        /// The picture is always one above its border, so it draws over the frame; SetDepth(10)
        /// gives border 10 and picture 11.
        /// </summary>
        public void SetDepth(int depth)
        {
            pictureBorder_UISprite.depth = depth;
            pictureSprite_UISprite.depth = depth + 1;
        }

        public void SetContent(ProfilePictureContent content, Action<ProfilePictureContent> clickCallback)
        {
            this.content = content;
            this.clickCallback = clickCallback;
            pictureSprite_UISprite.spriteName = content.spriteName;
            // PlayerOwns also writes lockedText, so a later PictureLocked shows the text from this
            // content.
            owns = content.def.PlayerOwns(out lockedText);
            pictureSprite_UISprite.color = owns ? Color.white: Colors.DISABLED_COLOR;
            pictureBorder_TinyButton.playSoundDirectFromCode = !owns;

            if (owns)
            {
                pictureBorder_TinyButton.clickCallback = PictureClicked;
            }
            else
            {
                pictureBorder_TinyButton.clickCallback = PictureLocked;
            }

            // The badge appears only for owned icons that are not yet in currentIcons; locked
            // icons never show it.
            var showNewIconUnlocked =
                owns &&
                !PlayerManager.persistentDeviceData.currentIcons.Contains(content.def.id);

            NewIconUnlocked_Transform.SetActive(showNewIconUnlocked);
            // Each new binding starts unselected, whatever state the tile had before.
            SetSelected(false);
        }

        public void SetSelected(bool selected)
        {
            selectedFrame_Transform.SetActive(selected);   
        }

        public void PictureClicked()
        {
            Game.PlaySound(eSoundFXType.UI_Click);
            // The callback gets the bound content; it runs before the badge check below.
            clickCallback.SafeInvoke(content);
            // Only the first click on a badged icon runs this block, because the badge is hidden
            // right away. The id is then added to currentIcons and saved, so the badge stays
            // hidden on later binds and sessions. The main screen flags and the profile popup are
            // refreshed afterwards.
            if (owns && NewIconUnlocked_Transform.gameObject.activeInHierarchy)
            {
                NewIconUnlocked_Transform.SetActive(false);
                PlayerManager.persistentDeviceData.currentIcons.Add(content.def.id);
                PlayerManager.persistentDeviceData.Save();
                ScreenMain.instance.RefreshNotifFlags();
                PopupProfile.instance.RefreshNewIcon();
            }
        }
        
        public void PictureLocked()
        {
            Game.PlaySound(eSoundFXType.UIUnitLocked);
            // Shows lockedText from the last SetContent at this tile's world position.
            ScreenOverlay.instance.ShowScrollingText(lockedText, transform.position, eLabelColorType.White, null);
        }
	}
}
