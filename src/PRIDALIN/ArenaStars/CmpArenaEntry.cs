/*
 * Fills and animates one arena entry: arena image, name, tier, trophy cap and gold range, a
 * princess portrait, and a grid of troop portraits tied to that arena, all dimmed while locked.
 * Spawn takes an instance from the prefab. On an instance's first use it looks up the child
 * components and builds two TinySprite sets, one over the princess sprites and one over the image
 * container's widgets. SetContent must come next: it stores def and locked, rebuilds the troop
 * portraits into foundTroopCmps and ends in SetImageAndTitle. ShowUnlockCR relies on those fields,
 * clears locked, reruns SetImageAndTitle and plays the unlock sequence, and Destroy hands the
 * object to TinyObjectPooling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIDALIN;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    public class CmpArenaEntry : TinyCmp
    {
        const string CMP_NAME = "CmpArenaEntry";
        /// <summary>
        /// Cached prefab shared by every instance; ObjFromPrefab takes it by ref along with
        /// CMP_NAME, so it can set or reuse this one field.
        /// </summary>
        static GameObject prefab;

        /// <summary>
        /// True once Instafind has run on this instance; Spawn checks it so the lookups and
        /// TinySprite sets are built only once per instance.
        /// </summary>
        [NonSerialized]    public bool instafound;
        [NonSerialized]    public BoxCollider2D CmpArenaEntry_BoxCollider2D;
        [NonSerialized]    public TinyLabel trophyLabel_TinyLabel;
        [NonSerialized]    public TinyLabel messageLabel_TinyLabel;
        [NonSerialized]    public TinyLabel goldWinningVal_TinyLabel;
        [NonSerialized]    public TinyLabel titleLabel_TinyLabel;
        [NonSerialized]    public TinyLabel arenaTierLabel_TinyLabel;
        [NonSerialized]    public Transform CmpArenaEntry_Transform;
        [NonSerialized]    public Transform PrincessBorderBacking_Transform;
        [NonSerialized]    public Transform PrincessBorder_Transform;
        [NonSerialized]    public Transform PrincessSprite_Transform;
        [NonSerialized]    public Transform TroopUnlockedGrid_Transform;
        [NonSerialized]    public Transform ImageContainer_Transform;
        [NonSerialized]    public Transform imageWhiteBacking_Transform;
        [NonSerialized]    public Transform imageBlackBacking_Transform;
        [NonSerialized]    public Transform imageArena_Transform;
        [NonSerialized]    public Transform trophyBacking_Transform;
        [NonSerialized]    public Transform trophyIcon_Transform;
        [NonSerialized]    public Transform trophyLabel_Transform;
        [NonSerialized]    public Transform messageLabel_Transform;
        [NonSerialized]    public Transform LockIcon_Transform;
        [NonSerialized]    public Transform goldWinningBacking_Transform;
        [NonSerialized]    public Transform goldWinningVal_Transform;
        [NonSerialized]    public Transform goldIcon_Transform;
        [NonSerialized]    public Transform TitleContainer_Transform;
        [NonSerialized]    public Transform titleWhiteBacking_Transform;
        [NonSerialized]    public Transform titleBlackBacking_Transform;
        [NonSerialized]    public Transform titleLabel_Transform;
        [NonSerialized]    public Transform arenaTierLabel_Transform;
        [NonSerialized]    public UIDragScrollView CmpArenaEntry_UIDragScrollView;
        [NonSerialized]    public UIGrid TroopUnlockedGrid_UIGrid;
        [NonSerialized]    public UILabel trophyLabel_UILabel;
        [NonSerialized]    public UILabel messageLabel_UILabel;
        [NonSerialized]    public UILabel goldWinningVal_UILabel;
        [NonSerialized]    public UILabel titleLabel_UILabel;
        [NonSerialized]    public UILabel arenaTierLabel_UILabel;
        [NonSerialized]    public UISprite PrincessBorderBacking_UISprite;
        [NonSerialized]    public UISprite PrincessBorder_UISprite;
        [NonSerialized]    public UISprite PrincessSprite_UISprite;
        [NonSerialized]    public UISprite imageWhiteBacking_UISprite;
        [NonSerialized]    public UISprite imageBlackBacking_UISprite;
        [NonSerialized]    public UISprite imageArena_UISprite;
        [NonSerialized]    public UISprite trophyBacking_UISprite;
        [NonSerialized]    public UISprite trophyIcon_UISprite;
        [NonSerialized]    public UISprite LockIcon_UISprite;
        [NonSerialized]    public UISprite goldWinningBacking_UISprite;
        [NonSerialized]    public UISprite goldIcon_UISprite;
        [NonSerialized]    public UISprite titleWhiteBacking_UISprite;
        [NonSerialized]    public UISprite titleBlackBacking_UISprite;
        [NonSerialized]    public UIWidget CmpArenaEntry_UIWidget;

        void Instafind()
        {
            Dictionary<string, UnityEngine.Component> c;
            // Gathers the object's components into c; each Set below fills one field from the
            // entry whose key is that field's own name.
            InstaFinderUtils.Dic(gameObject, out c);
            instafound = true;
            InstaFinderUtils.Set(ref CmpArenaEntry_BoxCollider2D, "CmpArenaEntry_BoxCollider2D", c);
            InstaFinderUtils.Set(ref trophyLabel_TinyLabel, "trophyLabel_TinyLabel", c);
            InstaFinderUtils.Set(ref messageLabel_TinyLabel, "messageLabel_TinyLabel", c);
            InstaFinderUtils.Set(ref goldWinningVal_TinyLabel, "goldWinningVal_TinyLabel", c);
            InstaFinderUtils.Set(ref titleLabel_TinyLabel, "titleLabel_TinyLabel", c);
            InstaFinderUtils.Set(ref arenaTierLabel_TinyLabel, "arenaTierLabel_TinyLabel", c);
            InstaFinderUtils.Set(ref CmpArenaEntry_Transform, "CmpArenaEntry_Transform", c);
            InstaFinderUtils.Set(ref PrincessBorderBacking_Transform, "PrincessBorderBacking_Transform", c);
            InstaFinderUtils.Set(ref PrincessBorder_Transform, "PrincessBorder_Transform", c);
            InstaFinderUtils.Set(ref PrincessSprite_Transform, "PrincessSprite_Transform", c);
            InstaFinderUtils.Set(ref TroopUnlockedGrid_Transform, "TroopUnlockedGrid_Transform", c);
            InstaFinderUtils.Set(ref ImageContainer_Transform, "ImageContainer_Transform", c);
            InstaFinderUtils.Set(ref imageWhiteBacking_Transform, "imageWhiteBacking_Transform", c);
            InstaFinderUtils.Set(ref imageBlackBacking_Transform, "imageBlackBacking_Transform", c);
            InstaFinderUtils.Set(ref imageArena_Transform, "imageArena_Transform", c);
            InstaFinderUtils.Set(ref trophyBacking_Transform, "trophyBacking_Transform", c);
            InstaFinderUtils.Set(ref trophyIcon_Transform, "trophyIcon_Transform", c);
            InstaFinderUtils.Set(ref trophyLabel_Transform, "trophyLabel_Transform", c);
            InstaFinderUtils.Set(ref messageLabel_Transform, "messageLabel_Transform", c);
            InstaFinderUtils.Set(ref LockIcon_Transform, "LockIcon_Transform", c);
            InstaFinderUtils.Set(ref goldWinningBacking_Transform, "goldWinningBacking_Transform", c);
            InstaFinderUtils.Set(ref goldWinningVal_Transform, "goldWinningVal_Transform", c);
            InstaFinderUtils.Set(ref goldIcon_Transform, "goldIcon_Transform", c);
            InstaFinderUtils.Set(ref TitleContainer_Transform, "TitleContainer_Transform", c);
            InstaFinderUtils.Set(ref titleWhiteBacking_Transform, "titleWhiteBacking_Transform", c);
            InstaFinderUtils.Set(ref titleBlackBacking_Transform, "titleBlackBacking_Transform", c);
            InstaFinderUtils.Set(ref titleLabel_Transform, "titleLabel_Transform", c);
            InstaFinderUtils.Set(ref arenaTierLabel_Transform, "arenaTierLabel_Transform", c);
            InstaFinderUtils.Set(ref CmpArenaEntry_UIDragScrollView, "CmpArenaEntry_UIDragScrollView", c);
            InstaFinderUtils.Set(ref TroopUnlockedGrid_UIGrid, "TroopUnlockedGrid_UIGrid", c);
            InstaFinderUtils.Set(ref trophyLabel_UILabel, "trophyLabel_UILabel", c);
            InstaFinderUtils.Set(ref messageLabel_UILabel, "messageLabel_UILabel", c);
            InstaFinderUtils.Set(ref goldWinningVal_UILabel, "goldWinningVal_UILabel", c);
            InstaFinderUtils.Set(ref titleLabel_UILabel, "titleLabel_UILabel", c);
            InstaFinderUtils.Set(ref arenaTierLabel_UILabel, "arenaTierLabel_UILabel", c);
            InstaFinderUtils.Set(ref PrincessBorderBacking_UISprite, "PrincessBorderBacking_UISprite", c);
            InstaFinderUtils.Set(ref PrincessBorder_UISprite, "PrincessBorder_UISprite", c);
            InstaFinderUtils.Set(ref PrincessSprite_UISprite, "PrincessSprite_UISprite", c);
            InstaFinderUtils.Set(ref imageWhiteBacking_UISprite, "imageWhiteBacking_UISprite", c);
            InstaFinderUtils.Set(ref imageBlackBacking_UISprite, "imageBlackBacking_UISprite", c);
            InstaFinderUtils.Set(ref imageArena_UISprite, "imageArena_UISprite", c);
            InstaFinderUtils.Set(ref trophyBacking_UISprite, "trophyBacking_UISprite", c);
            InstaFinderUtils.Set(ref trophyIcon_UISprite, "trophyIcon_UISprite", c);
            InstaFinderUtils.Set(ref LockIcon_UISprite, "LockIcon_UISprite", c);
            InstaFinderUtils.Set(ref goldWinningBacking_UISprite, "goldWinningBacking_UISprite", c);
            InstaFinderUtils.Set(ref goldIcon_UISprite, "goldIcon_UISprite", c);
            InstaFinderUtils.Set(ref titleWhiteBacking_UISprite, "titleWhiteBacking_UISprite", c);
            InstaFinderUtils.Set(ref titleBlackBacking_UISprite, "titleBlackBacking_UISprite", c);
            InstaFinderUtils.Set(ref CmpArenaEntry_UIWidget, "CmpArenaEntry_UIWidget", c);
    
            // Records every widget under the root with the depth it has now, keyed by widget, in
            // the inherited _initialDepths; the instafound guard in Spawn keeps this from running
            // a second time on the same instance.
            var ws = CmpArenaEntry_Transform.GetComponentsInChildren<UIWidget>();
            ws.Foreach(w => _initialDepths.Add(w, w.depth));
        }
    
        public static CmpArenaEntry Spawn(Transform parent)
        {
            CmpArenaEntry cmp = ObjFromPrefab<CmpArenaEntry>(ref prefab, CMP_NAME, parent);
            if (!cmp.instafound)
            {
                // Lookups come first because both TinySprite.Init calls below read fields that
                // Instafind fills.
                cmp.Instafind();
                cmp.princessEffects = TinySprite.Init(cmp.PrincessBorderBacking_UISprite, cmp.PrincessBorder_UISprite, cmp.PrincessSprite_UISprite);
                // nameEffects covers every widget in the image container, and ShowUnlockCR
                // highlights them together.
                cmp.nameEffects = TinySprite.Init(cmp.ImageContainer_Transform.GetComponentsInChildren<UIWidget>());
            }
            return cmp;
        }
    
        /// <summary>
        /// Whether the entry is drawn as locked; SetContent sets it, forcing false for arena id 0,
        /// and ShowUnlockCR clears it.
        /// </summary>
        public bool locked;
        public TinySprite[] princessEffects;
        public TinySprite[] nameEffects;
        public ArenaDefinition def;
        /// <summary>
        /// Troop portraits spawned into the grid by the last SetContent; ShowUnlockCR walks this
        /// list to play their staggered effects.
        /// </summary>
        public List<CmpUnitRosterPortrait> foundTroopCmps = new List<CmpUnitRosterPortrait>();
        public void SetContent(ArenaDefinition def, bool locked)
        {
            // Arena id 0 is never shown locked, whatever the caller passes; the same id also hides
            // the tier label and uses its own troop query below.
            if (def.id == 0) locked = false;
            this.locked = locked;
            this.def = def;
            // Enabled hero cards whose arenaUnlockId matches this arena. Only the first, in
            // GetDefs order, is shown as the princess, and with none the princess border block is
            // hidden.
            var troopsUnlocked = new List<CardDef>(TinyDefinition.GetDefs<CardDef>().Where(p => p.enabled && p.arenaUnlockId == def.id && p.cardType == eCardType.Hero));
            var princessUnlocked = troopsUnlocked.Count > 0 ? troopsUnlocked[0] : null;
            PrincessBorderBacking_Transform.SetActive(princessUnlocked != null);
            
            if (princessUnlocked != null)
            {
                var inst = PlayerManager.cards.GetInst(princessUnlocked.id);
                PrincessSprite_UISprite.spriteName = princessUnlocked.IconName;
                // Greyed with DISABLED_COLOR when the player has no card instance for this hero,
                // white when one exists.
                PrincessSprite_UISprite.color = inst == null ? Colors.DISABLED_COLOR : Color.white;
            }
            // The gold range is blank when goldWinMax is zero or below; otherwise min and max go
            // through ToCommaString and are joined with a dash, e.g. min 20 and max 40 give
            // "20-40".
            goldWinningVal_UILabel.text = def.goldWinMax <= 0 ? string.Empty : string.Format("{0}-{1}", def.goldWinMin.ToCommaString(), def.goldWinMax.ToCommaString());
            var anyTrophies = def.id != 0;
            arenaTierLabel_Transform.SetActive(anyTrophies);
            // Passes the portraits from an earlier SetContent to CleanupTinyCmpList before new
            // ones are appended to the same list.
            CleanupTinyCmpList(foundTroopCmps);
            // Troop cards unlocked at this arena, sorted by ascending rarity. OrderBy is stable,
            // so equal rarities keep GetDefs order. Unlike the hero query, this one does not check
            // enabled.
            var troopDefsInThisTier = new List<CardDef>(TinyDefinition.GetDefs<CardDef>().Where(c => (c.cardType == eCardType.Troop) && (c.arenaUnlockId == def.id)).
                OrderBy(f => f.rarity));
            // For arena 0 the list is rebuilt with the extra condition that the card is enabled.
            if (def.id == 0)
            {
                var globalGameDefs = DefManager.globalGameDefs;
                troopDefsInThisTier = new List<CardDef>(TinyDefinition.GetDefs<CardDef>().
                    Where(c => (c.cardType == eCardType.Troop) && (c.arenaUnlockId == 0) && c.enabled).
                    OrderBy(f => f.rarity));
            }
            // One portrait per troop, in list order, parented under the grid; inst is null when
            // the player lacks the card and is passed on as it is.
            for (int i = 0; i < troopDefsInThisTier.Count; ++i)
            {
                var def2 = troopDefsInThisTier[i];
                var inst = PlayerManager.cards.GetInst(def2.id);
                var cmp = CmpUnitRosterPortrait.Spawn(TroopUnlockedGrid_Transform);
                // The focus delegate reads PopupArenaLadder.instance.hasFocus each time the
                // portrait invokes it, not once here.
                cmp.SetContent(def2, inst, null, null, null, true, () => PopupArenaLadder.instance.hasFocus, false, false);
                cmp.ManaCostDock_Transform.SetActive(false);
                cmp.UnitProgressDock_Transform.SetActive(false);
                foundTroopCmps.Add(cmp);
            }
            // Reposition runs once, after every portrait exists, so the grid lays them all out
            // together.
            TroopUnlockedGrid_UIGrid.Reposition();
            // Comes last because it reads the def and locked fields set above.
            SetImageAndTitle();
        }

        void SetImageAndTitle()
        {
            var tierToShowIconNow = PlayerManager.ArenaTier;
            // The white backings mark the player's current arena: they show only when
            // PlayerManager.ArenaTier equals def.tierNumber and the entry is unlocked.
            var showingCurrentArena = tierToShowIconNow == def.tierNumber;
            imageWhiteBacking_Transform.SetActive(showingCurrentArena && !locked);
            titleWhiteBacking_Transform.SetActive(showingCurrentArena && !locked);
            var desiredDisabledColor = locked ? Colors.DISABLED_COLOR : Color.white;
            imageArena_UISprite.spriteName = def.LargeImage;
            titleLabel_UILabel.text = def.Name;
            arenaTierLabel_UILabel.text = def.TierName;
            // A negative trophyUpperLimit is clamped, so -1 is formatted as 0.
            trophyLabel_UILabel.text = Mathf.Max(0, def.trophyUpperLimit).ToCommaString();
            LockIcon_Transform.SetActive(locked);
    
            // Locked entries tint the image, image backing, title, tier label and title backing
            // with DISABLED_COLOR, and unlocked ones set them back to white, so a later call after
            // unlocking restores them.
            imageArena_UISprite.color = desiredDisabledColor;
            imageWhiteBacking_UISprite.color = desiredDisabledColor;
            titleLabel_UILabel.color = desiredDisabledColor;
            arenaTierLabel_UILabel.color = desiredDisabledColor;
            titleWhiteBacking_UISprite.color = desiredDisabledColor;
        }
    
        public override void Destroy()
        {
            base.Destroy();
            // After the base Destroy, the instance goes to TinyObjectPooling under CMP_NAME, the
            // same name Spawn passes to ObjFromPrefab.
            TinyObjectPooling.Despawn(this, CMP_NAME);
        }
    
        /// <summary>
        /// Expects SetContent to have run so that def and foundTroopCmps are filled. Clearing
        /// locked before SetImageAndTitle lifts the grey tint and hides the lock icon before the
        /// pops start.
        /// </summary>
        public IEnumerator ShowUnlockCR()
        {
            locked = false;
            SetImageAndTitle();
            nameEffects.RunFuncOnAll(cmp => cmp.Highlight(GameDefinition.buttonClickHighlight));
            // The title pop is started without waiting, so it plays alongside the sound and the
            // image pop; only the image pop is awaited.
            TinyCR.Pop(TitleContainer_Transform, 0.2f, 0.2f);
            Game.PlaySound(eSoundFXType.ArenaUnlockSound, null);
            yield return TinyCR.Pop(ImageContainer_Transform, 0.2f, 0.2f);
            yield return new WaitForSeconds(0.5f);
            princessEffects.RunFuncOnAll(cmp => cmp.Highlight(GameDefinition.buttonClickHighlight));
            yield return TinyCR.Pop(PrincessBorderBacking_Transform, 0.2f, 0.2f);
            // Each troop portrait turns white at once, then its effect and fade start after 0.15 *
            // i seconds: index 0 immediately, index 3 at 0.45 s. cmp is declared inside the loop,
            // so each delayed call captures its own portrait.
            for (int i = 0; i < foundTroopCmps.Count; i++)
            {
                var cmp = foundTroopCmps[i];
                cmp.TeamFighterSprite_UISprite.color = Color.white;
                MonoBehaviorUtility.DelayedFunction(() =>
                {
                    cmp.RunEffect();
                    cmp.FadeToCurrentColor(1);
                }, 0.15f * i);
            }
            // The coroutine ends one frame later and does not wait for the delayed portrait calls.
            yield return null;
        }
    }
}
