/*
 * Shows one attribute as an icon, a name and a bar whose number and fill count up from one value
 * to another. Spawn resolves the child references once per instance and wraps every child widget
 * in tinySprites. SetContent stores the name, icon, start, end, maximum and decimal places and
 * empties the bar. FillStats then runs barFillCR, which drives the label and fill from those
 * stored values, so SetContent must come first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    public class CmpAttribProg : TinyCmp
    {
        const string CMP_NAME = "CmpAttribProg";
        static GameObject prefab;

        [NonSerialized]    public bool instafound;
        [NonSerialized]    public TinyLabel attribName_TinyLabel;
        [NonSerialized]    public TinyLabel attribValue_TinyLabel;
        [NonSerialized]    public Transform CmpAttribProg_Transform;
        [NonSerialized]    public Transform backing_Transform;
        [NonSerialized]    public Transform attributeIcon_Transform;
        [NonSerialized]    public Transform attribName_Transform;
        [NonSerialized]    public Transform attribBarBG_Transform;
        [NonSerialized]    public Transform attribValue_Transform;
        [NonSerialized]    public Transform attribBarFill_Transform;
        [NonSerialized]    public UILabel attribName_UILabel;
        [NonSerialized]    public UILabel attribValue_UILabel;
        [NonSerialized]    public UISprite backing_UISprite;
        [NonSerialized]    public UISprite attributeIcon_UISprite;
        [NonSerialized]    public UISprite attribBarBG_UISprite;
        [NonSerialized]    public UISprite attribBarFill_UISprite;

        void Instafind()
        {
            Dictionary<string, UnityEngine.Component> c;
            InstaFinderUtils.Dic(gameObject, out c);
            instafound = true;
            InstaFinderUtils.Set(ref attribName_TinyLabel, "attribName_TinyLabel", c);
            InstaFinderUtils.Set(ref attribValue_TinyLabel, "attribValue_TinyLabel", c);
            InstaFinderUtils.Set(ref CmpAttribProg_Transform, "CmpAttribProg_Transform", c);
            InstaFinderUtils.Set(ref backing_Transform, "backing_Transform", c);
            InstaFinderUtils.Set(ref attributeIcon_Transform, "attributeIcon_Transform", c);
            InstaFinderUtils.Set(ref attribName_Transform, "attribName_Transform", c);
            InstaFinderUtils.Set(ref attribBarBG_Transform, "attribBarBG_Transform", c);
            InstaFinderUtils.Set(ref attribValue_Transform, "attribValue_Transform", c);
            InstaFinderUtils.Set(ref attribBarFill_Transform, "attribBarFill_Transform", c);
            InstaFinderUtils.Set(ref attribName_UILabel, "attribName_UILabel", c);
            InstaFinderUtils.Set(ref attribValue_UILabel, "attribValue_UILabel", c);
            InstaFinderUtils.Set(ref backing_UISprite, "backing_UISprite", c);
            InstaFinderUtils.Set(ref attributeIcon_UISprite, "attributeIcon_UISprite", c);
            InstaFinderUtils.Set(ref attribBarBG_UISprite, "attribBarBG_UISprite", c);
            InstaFinderUtils.Set(ref attribBarFill_UISprite, "attribBarFill_UISprite", c);
        }

        public static CmpAttribProg Spawn(Transform parent)
        {
            CmpAttribProg cmp = ObjFromPrefab<CmpAttribProg>(ref prefab, CMP_NAME, parent);
            if (!cmp.instafound)
            {
                cmp.Instafind();
                // tinySprites spans every widget under the object, and all of them flash together
                // when the count finishes.
                cmp.tinySprites = TinySprite.Init(cmp.transform.GetComponentsInChildren<UIWidget>());
            }
            return cmp;
        }
        
        public TinySprite[] tinySprites;
        public float startVal;
        public float endVal;
        public float maxVal;
        public int decimalPlaces;
        public float fillTime;
        public void SetContent(string title, string iconName, float startVal, float endVal, int decimalPlaces, float maxVal)
        {
            attribName_UILabel.text = title;
            attributeIcon_UISprite.spriteName = iconName;
            // Only the bar is reset here; the value label keeps its old text until the count
            // starts.
            attribBarFill_UISprite.fillAmount = 0;
            this.startVal = startVal;
            this.endVal = endVal;
            this.maxVal = maxVal;
            this.decimalPlaces = decimalPlaces;
        }

        public Coroutine FillStats(float fillTime, AnimationCurve curve)
        {
            // Runs barFillCR through GAME.RunCR; callers can yield on the returned Coroutine to
            // wait for the whole fill.
            return GAME.RunCR(barFillCR(fillTime, curve));
        }
        public IEnumerator barFillCR(float fillTime, AnimationCurve curve)
        {
            yield return TinyCR.FloatCounter(newVal =>
            {
                // With zero decimal places the value is cast to int, which truncates toward zero,
                // so 7.9 shows as 7. Otherwise a fixed-point format such as F2 turns 3.14159 into
                // 3.14.
                if (decimalPlaces == 0)
                {
                    attribValue_UILabel.text = ((int)newVal).ToString();
                }
                else
                {
                    attribValue_UILabel.text = newVal.ToString("F" + decimalPlaces.ToString());
                }
                // Fill is the current value over maxVal, e.g. 50 of 200 gives 0.25; with a maxVal
                // of 0 the float ratio becomes infinite or NaN rather than throwing.
                var fillAmt = newVal / maxVal;
                attribBarFill_UISprite.fillAmount = fillAmt;
            }, startVal, endVal, fillTime, curve, 0, () =>
            {
                // On completion the final text comes from endVal itself, in the same format,
                // rather than from the last counted step; then all tinySprites flash and the value
                // label pops.
                if (decimalPlaces == 0)
                {
                    attribValue_UILabel.text = ((int)endVal).ToString();
                }
                else
                {
                    attribValue_UILabel.text = endVal.ToString("F" + decimalPlaces.ToString());
                }
                tinySprites.RunFuncOnAll(x => x.Highlight(GameDefinition.buttonClickHighlight));
                TinyCR.Pop(attribValue_Transform, 0.1f, 0.5f);
            }, false);
        }

        public override void Destroy()
        {
            base.Destroy();
            TinyObjectPooling.Despawn(this, CMP_NAME);
        }
    }
}
