/*
 * Shows one ability as an icon, a title and a description. Spawn takes an instance from the cached
 * prefab and runs Instafind only on an instance not yet searched. Instafind fills the component
 * fields and records each child widget's depth, and SetContent then copies an AbilityDef's icon
 * name, name and description into them. Destroy calls the base Destroy and then returns the object
 * to TinyObjectPooling under the same CMP_NAME that Spawn uses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
    public class CmpBundleAbility : TinyCmp
    {
        const string CMP_NAME = "CmpBundleAbility";
        static GameObject prefab;

        [NonSerialized]    public bool instafound;
        [NonSerialized]    public TinyLabel AbilityDescriptionLabel_TinyLabel;
        [NonSerialized]    public TinyLabel AbilityTitleLabel_TinyLabel;
        [NonSerialized]    public Transform CmpBundleAbility_Transform;
        [NonSerialized]    public Transform Icon_Transform;
        [NonSerialized]    public Transform Frame_Transform;
        [NonSerialized]    public Transform AbilityDescriptionLabel_Transform;
        [NonSerialized]    public Transform AbilityTitleLabel_Transform;
        [NonSerialized]    public Transform Backing_Transform;
        [NonSerialized]    public UILabel AbilityDescriptionLabel_UILabel;
        [NonSerialized]    public UILabel AbilityTitleLabel_UILabel;
        [NonSerialized]    public UISprite Icon_UISprite;
        [NonSerialized]    public UISprite Frame_UISprite;
        [NonSerialized]    public UISprite Backing_UISprite;

        void Instafind()
        {
            Dictionary<string, UnityEngine.Component> c;
            InstaFinderUtils.Dic(gameObject, out c);
            instafound = true;
            InstaFinderUtils.Set(ref AbilityDescriptionLabel_TinyLabel, "AbilityDescriptionLabel_TinyLabel", c);
            InstaFinderUtils.Set(ref AbilityTitleLabel_TinyLabel, "AbilityTitleLabel_TinyLabel", c);
            InstaFinderUtils.Set(ref CmpBundleAbility_Transform, "CmpBundleAbility_Transform", c);
            InstaFinderUtils.Set(ref Icon_Transform, "Icon_Transform", c);
            InstaFinderUtils.Set(ref Frame_Transform, "Frame_Transform", c);
            InstaFinderUtils.Set(ref AbilityDescriptionLabel_Transform, "AbilityDescriptionLabel_Transform", c);
            InstaFinderUtils.Set(ref AbilityTitleLabel_Transform, "AbilityTitleLabel_Transform", c);
            InstaFinderUtils.Set(ref Backing_Transform, "Backing_Transform", c);
            InstaFinderUtils.Set(ref AbilityDescriptionLabel_UILabel, "AbilityDescriptionLabel_UILabel", c);
            InstaFinderUtils.Set(ref AbilityTitleLabel_UILabel, "AbilityTitleLabel_UILabel", c);
            InstaFinderUtils.Set(ref Icon_UISprite, "Icon_UISprite", c);
            InstaFinderUtils.Set(ref Frame_UISprite, "Frame_UISprite", c);
            InstaFinderUtils.Set(ref Backing_UISprite, "Backing_UISprite", c);
    
            // Stores every widget under the root with its current depth in the inherited
            // _initialDepths; the instafound guard in Spawn keeps this from running twice on one
            // instance.
            var ws = CmpBundleAbility_Transform.GetComponentsInChildren<UIWidget>();
            ws.Foreach(w => _initialDepths.Add(w, w.depth));
        }
    
        public static CmpBundleAbility Spawn(Transform parent)
        {
            CmpBundleAbility cmp = ObjFromPrefab<CmpBundleAbility>(ref prefab, CMP_NAME, parent);
            if (!cmp.instafound)
            {
                cmp.Instafind();
            }
            return cmp;
        }

        public override void Destroy()
        {
            base.Destroy();
            TinyObjectPooling.Despawn(this, CMP_NAME);
        }

        /// <summary>
        /// Only the icon, title and description change; Frame and Backing keep whatever state they
        /// already have.
        /// </summary>
        public void SetContent(AbilityDef abilityDef)
        {
            Icon_UISprite.spriteName = abilityDef.uiAbilityIcon;
            AbilityTitleLabel_UILabel.text = abilityDef.Name;
            AbilityDescriptionLabel_UILabel.text = abilityDef.Desc;
        }
    }
}
