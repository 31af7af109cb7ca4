/*
 * Drives a pooled level-and-progress bar for a unit: a level number in one of two label sets, a
 * filling bar with a count such as 150/200, and a yellow maxed state. Spawn builds or reuses the
 * instance and fills its component fields once per object. SetContent stores progress, reqProgress
 * and the derived finalProgress on the instance. SetEmpty and FillEffect read those stored values,
 * so they need a prior SetContent call. Calling SetEmpty and then FillEffect zeroes the bar and
 * animates it back up to finalProgress.
 */
#pragma warning disable CS0108
using UnityEngine;
using System.Collections.Generic;
using System;

namespace PRIDALIN.ArenaStars
{
  public class CmpUnitProgressBar : TinyCmp
  {
    const string CMP_NAME = "CmpUnitProgressBar";
    static GameObject prefab;
    [NonSerialized] public bool instafound = false;
    [NonSerialized] public TinyLabel progressText_TinyLabel;
    [NonSerialized] public TinyLabel lvLabel_TinyLabel;
    [NonSerialized] public TinyLabel levelLabel_TinyLabel;
    [NonSerialized] public TinyLabel lvLabelAlt_TinyLabel;
    [NonSerialized] public TinyLabel levelLabelAlt_TinyLabel;
    [NonSerialized] public Transform CmpUnitProgressBar_Transform;
    [NonSerialized] public Transform progressText_Transform;
    [NonSerialized] public Transform lvLabel_Transform;
    [NonSerialized] public Transform levelLabel_Transform;
    [NonSerialized] public Transform AlternateLevel_Transform;
    [NonSerialized] public Transform lvLabelAlt_Transform;
    [NonSerialized] public Transform levelLabelAlt_Transform;
    [NonSerialized] public Transform MaxLevelContainer_Transform;
    [NonSerialized] public Transform maxBarGlow_Transform;
    [NonSerialized] public Transform progressBorder_Transform;
    [NonSerialized] public Transform progressFillingBacking_Transform;
    [NonSerialized] public Transform progressFilling_Transform;
    [NonSerialized] public UILabel progressText_UILabel;
    [NonSerialized] public UILabel lvLabel_UILabel;
    [NonSerialized] public UILabel levelLabel_UILabel;
    [NonSerialized] public UILabel lvLabelAlt_UILabel;
    [NonSerialized] public UILabel levelLabelAlt_UILabel;
    [NonSerialized] public UILiveEffect maxBarGlow_UILiveEffect;
    [NonSerialized] public UILiveEffect progressFilling_UILiveEffect;
    [NonSerialized] public UISprite maxBarGlow_UISprite;
    [NonSerialized] public UISprite progressBorder_UISprite;
    [NonSerialized] public UISprite progressFillingBacking_UISprite;
    [NonSerialized] public UISprite progressFilling_UISprite;
    [NonSerialized] public UIWidget AlternateLevel_UIWidget;

    /// <summary>
    /// progress and reqProgress hold the last counts passed to SetContent. finalProgress is their
    /// ratio clamped to 0..1 and is the end point of FillEffect.
    /// </summary>
    public int progress;
    public float finalProgress;
    public int reqProgress;
    public bool useAlternateLevel;

    /// <summary>
    /// Reads each component reference from the dictionary built from this GameObject, keyed by the
    /// field's own name. It then stores every child UIWidget's depth in the inherited
    /// _initialDepths.
    /// </summary>
    void Instafind()
    {
      Dictionary<string, Component> dic;
      InstaFinderUtils.Dic(gameObject, out dic);
      instafound = true;
      InstaFinderUtils.Set(ref progressText_TinyLabel, "progressText_TinyLabel", dic);
      InstaFinderUtils.Set(ref lvLabel_TinyLabel, "lvLabel_TinyLabel", dic);
      InstaFinderUtils.Set(ref levelLabel_TinyLabel, "levelLabel_TinyLabel", dic);
      InstaFinderUtils.Set(ref lvLabelAlt_TinyLabel, "lvLabelAlt_TinyLabel", dic);
      InstaFinderUtils.Set(ref levelLabelAlt_TinyLabel, "levelLabelAlt_TinyLabel", dic);
      InstaFinderUtils.Set(ref CmpUnitProgressBar_Transform, "CmpUnitProgressBar_Transform", dic);
      InstaFinderUtils.Set(ref progressText_Transform, "progressText_Transform", dic);
      InstaFinderUtils.Set(ref lvLabel_Transform, "lvLabel_Transform", dic);
      InstaFinderUtils.Set(ref levelLabel_Transform, "levelLabel_Transform", dic);
      InstaFinderUtils.Set(ref AlternateLevel_Transform, "AlternateLevel_Transform", dic);
      InstaFinderUtils.Set(ref lvLabelAlt_Transform, "lvLabelAlt_Transform", dic);
      InstaFinderUtils.Set(ref levelLabelAlt_Transform, "levelLabelAlt_Transform", dic);
      InstaFinderUtils.Set(ref MaxLevelContainer_Transform, "MaxLevelContainer_Transform", dic);
      InstaFinderUtils.Set(ref maxBarGlow_Transform, "maxBarGlow_Transform", dic);
      InstaFinderUtils.Set(ref progressBorder_Transform, "progressBorder_Transform", dic);
      InstaFinderUtils.Set(ref progressFillingBacking_Transform, "progressFillingBacking_Transform", dic);
      InstaFinderUtils.Set(ref progressFilling_Transform, "progressFilling_Transform", dic);
      InstaFinderUtils.Set(ref progressText_UILabel, "progressText_UILabel", dic);
      InstaFinderUtils.Set(ref lvLabel_UILabel, "lvLabel_UILabel", dic);
      InstaFinderUtils.Set(ref levelLabel_UILabel, "levelLabel_UILabel", dic);
      InstaFinderUtils.Set(ref lvLabelAlt_UILabel, "lvLabelAlt_UILabel", dic);
      InstaFinderUtils.Set(ref levelLabelAlt_UILabel, "levelLabelAlt_UILabel", dic);
      InstaFinderUtils.Set(ref maxBarGlow_UILiveEffect, "maxBarGlow_UILiveEffect", dic);
      InstaFinderUtils.Set(ref progressFilling_UILiveEffect, "progressFilling_UILiveEffect", dic);
      InstaFinderUtils.Set(ref maxBarGlow_UISprite, "maxBarGlow_UISprite", dic);
      InstaFinderUtils.Set(ref progressBorder_UISprite, "progressBorder_UISprite", dic);
      InstaFinderUtils.Set(ref progressFillingBacking_UISprite, "progressFillingBacking_UISprite", dic);
      InstaFinderUtils.Set(ref progressFilling_UISprite, "progressFilling_UISprite", dic);
      InstaFinderUtils.Set(ref AlternateLevel_UIWidget, "AlternateLevel_UIWidget", dic);

      // Needs CmpUnitProgressBar_Transform, so it must run after the Set calls above.
      UIWidget[] widgets = CmpUnitProgressBar_Transform.GetComponentsInChildren<UIWidget>();
      widgets.Foreach(w => { _initialDepths.Add(w, w.depth); });
    }

    public static CmpUnitProgressBar Spawn(Transform parent)
    {
      CmpUnitProgressBar cmp = ObjFromPrefab<CmpUnitProgressBar>(ref prefab, CMP_NAME, parent);
      // A pooled instance that was looked up before keeps its fields, so the lookup and depth
      // recording run once per object.
      if (!cmp.instafound) cmp.Instafind();
      return cmp;
    }

    /// <summary>
    /// Sets the level, count and bar at once with no animation. maxed switches to the yellow
    /// full-bar look and drops the required count from the text.
    /// </summary>
    public void SetContent(int level, int progress, int reqProgress, bool maxed, eRarityType rarity = eRarityType.Null, Func<bool> effectVisible = null, bool useAlternateLevel = false)
    {
      this.progress = progress;
      this.reqProgress = reqProgress;

      // Only one of the two level displays is visible: either the alternate container or the
      // normal lv and level labels.
      AlternateLevel_Transform.SetActive(useAlternateLevel);
      lvLabel_Transform.SetActive(!useAlternateLevel);
      levelLabel_Transform.SetActive(!useAlternateLevel);

      // The filling effect and max container are reset first, so a reused instance that showed a
      // maxed or full bar does not keep that look when given lower values.
      progressFilling_UILiveEffect.SetEnabledIfNot(false);
      MaxLevelContainer_Transform.SetActive(false);

      var def = ArenaStars.GameDefinition;
      var levelString = level.ToString();
      // Both label sets receive the level, so whichever set is visible shows the same number.
      levelLabel_UILabel.text = levelString;
      levelLabelAlt_UILabel.text = levelString;

      // The float cast keeps the fraction: 150 of 200 gives 0.75, while 250 of 200 gives 1.25 and
      // is clamped to 1.
      finalProgress = Mathf.Clamp01(progress / (float)reqProgress);

      if (!maxed)
      {
        progressText_TinyLabel.SetColorAndStroke(eLabelColorType.White, eLabelStrokeType.None);
        progressText_UILabel.text = string.Format("{0}/{1}", progress.ToCommaString(), reqProgress.ToCommaString());
        progressFilling_UISprite.color = ArenaStars.GameDefinition.GetNamedColor(eColorName.PrincessPurple);
        progressFilling_UISprite.fillAmount = finalProgress;

        // A non-maxed bar that is full, for example 200 of 200, also turns on the filling effect.
        if (progressFilling_UISprite.fillAmount >= 1)
          progressFilling_UILiveEffect.SetEnabledIfNot(true);
      }
      else
      {
        // When maxed, reqProgress is not used for the bar: it is drawn full in yellow and the text
        // shows only the progress count.
        MaxLevelContainer_Transform.SetActive(true);
        progressFilling_UISprite.color = ArenaStars.GameDefinition.GetNamedColor(eColorName.RoyalYellow);
        progressFilling_UISprite.fillAmount = 1;
        progressText_UILabel.text = progress.ToCommaString();
        progressText_TinyLabel.SetColorAndStroke(eLabelColorType.RoyalYellow, eLabelStrokeType.Orange);
      }
    }

    public void SetEmpty()
    {
      // Uses reqProgress from the last SetContent. finalProgress is left unchanged, so a following
      // FillEffect still animates to the stored value.
      progressText_UILabel.text = string.Format("{0}/{1}", 0, reqProgress.ToCommaString());
      progressFilling_UISprite.fillAmount = 0;
    }

    /// <summary>
    /// Animates the bar from 0 to finalProgress over fillTime seconds on the slowToFast curve. It
    /// returns the running coroutine so a caller can wait for it.
    /// </summary>
    public Coroutine FillEffect(float fillTime = 2f, eSoundFXType onFullSound = eSoundFXType.None)
    {
      return GAME.RunCR(TinyCR.FloatCounter(
        // Per frame
        (newProgress) =>
      {
        // The counter scales the stored progress by the current bar value: with progress 150 and a
        // value of 0.5, the label reads 75.
        progressText_UILabel.text = string.Format("{0}/{1}", Mathf.RoundToInt(progress * newProgress).ToCommaString(), reqProgress.ToCommaString());
        progressFilling_UISprite.fillAmount = Mathf.Clamp01(newProgress);
      },
      // From - To - time
      0f, finalProgress, fillTime, TinyUI.curves.slowToFast, 0f,
      // On finish
      () =>
      {
        // On finishing, the exact stored count and fill are set, so the end state does not depend
        // on the last frame's value; then the text pops.
        progressText_UILabel.text = string.Format("{0}/{1}", progress.ToCommaString(), reqProgress.ToCommaString());
        progressFilling_UISprite.fillAmount = finalProgress;
        TinyCR.Pop(progressText_Transform, 0.2f, 0.2f);
        // The sound plays only when the count has reached the requirement and a sound other than
        // None was passed.
        if (progress >= reqProgress && onFullSound != eSoundFXType.None) Game.PlaySound(onFullSound);
      }, false)); // End TinyCR.FloatCounter()
    }

    public override void Destroy()
    {
      // The base teardown runs before the instance goes back to the pool keyed by CMP_NAME.
      base.Destroy();
      TinyObjectPooling.Despawn(this, CMP_NAME);
    }
  }
}
