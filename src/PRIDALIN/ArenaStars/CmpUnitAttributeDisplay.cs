/*
 * Drives a pooled UI element that shows one unit attribute as an icon, a caption, an amount and an
 * optional added amount. Spawn builds or reuses the instance from a static prefab field shared by
 * the class. Only on an object's first use, Instafind fills the component fields from a name-keyed
 * lookup and records each child widget's starting depth. SetContent writes through those fields,
 * so it must follow Spawn. Destroy returns the instance to the pool under the same name Spawn
 * uses.
 */
#pragma warning disable CS0108
using UnityEngine;
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
  public class CmpUnitAttributeDisplay : TinyCmp
  {
    /// <summary>
    /// One name serves both ends: prefab loading in Spawn and pool return in Destroy.
    /// </summary>
    const string CMP_NAME = "CmpUnitAttributeDisplay";
    static GameObject prefab;
    [NonSerialized] public bool instafound = false;
    [NonSerialized] public TinyLabel amountLabel_TinyLabel;
    [NonSerialized] public TinyLabel label_TinyLabel;
    [NonSerialized] public Transform CmpUnitAttributeDisplay_Transform;
    [NonSerialized] public Transform backing_Transform;
    [NonSerialized] public Transform attributeIcon_Transform;
    [NonSerialized] public Transform amountLabel_Transform;
    [NonSerialized] public Transform addedAmountLabel_Transform;
    [NonSerialized] public Transform label_Transform;
    [NonSerialized] public UILabel amountLabel_UILabel;
    [NonSerialized] public UILabel addedAmountLabel_UILabel;
    [NonSerialized] public UILabel label_UILabel;
    [NonSerialized] public UILiveEffect backing_UILiveEffect;
    [NonSerialized] public UILiveEffect addedAmountLabel_UILiveEffect;
    [NonSerialized] public UISprite backing_UISprite;
    [NonSerialized] public UISprite attributeIcon_UISprite;

    /// <summary>
    /// Reads every component reference from the dictionary built from this GameObject, using the
    /// field's own name as the key. It then stores the depth of each UIWidget under the root
    /// transform in the inherited _initialDepths.
    /// </summary>
    void Instafind()
    {
      Dictionary<string, Component> dic;
      InstaFinderUtils.Dic(gameObject, out dic);
      instafound = true;
      InstaFinderUtils.Set(ref amountLabel_TinyLabel, "amountLabel_TinyLabel", dic);
      InstaFinderUtils.Set(ref label_TinyLabel, "label_TinyLabel", dic);
      InstaFinderUtils.Set(ref CmpUnitAttributeDisplay_Transform, "CmpUnitAttributeDisplay_Transform", dic);
      InstaFinderUtils.Set(ref backing_Transform, "backing_Transform", dic);
      InstaFinderUtils.Set(ref attributeIcon_Transform, "attributeIcon_Transform", dic);
      InstaFinderUtils.Set(ref amountLabel_Transform, "amountLabel_Transform", dic);
      InstaFinderUtils.Set(ref addedAmountLabel_Transform, "addedAmountLabel_Transform", dic);
      InstaFinderUtils.Set(ref label_Transform, "label_Transform", dic);
      InstaFinderUtils.Set(ref amountLabel_UILabel, "amountLabel_UILabel", dic);
      InstaFinderUtils.Set(ref addedAmountLabel_UILabel, "addedAmountLabel_UILabel", dic);
      InstaFinderUtils.Set(ref label_UILabel, "label_UILabel", dic);
      InstaFinderUtils.Set(ref backing_UILiveEffect, "backing_UILiveEffect", dic);
      InstaFinderUtils.Set(ref addedAmountLabel_UILiveEffect, "addedAmountLabel_UILiveEffect", dic);
      InstaFinderUtils.Set(ref backing_UISprite, "backing_UISprite", dic);
      InstaFinderUtils.Set(ref attributeIcon_UISprite, "attributeIcon_UISprite", dic);

      // Needs CmpUnitAttributeDisplay_Transform, so it must run after the Set calls above.
      UIWidget[] widgets = CmpUnitAttributeDisplay_Transform.GetComponentsInChildren<UIWidget>();
      widgets.Foreach(w => { _initialDepths.Add(w, w.depth); });
    }

    public static CmpUnitAttributeDisplay Spawn(Transform parent)
    {
      // prefab is passed by ref so the helper can work with the one static field shared by all
      // instances of this class.
      CmpUnitAttributeDisplay cmp = ObjFromPrefab<CmpUnitAttributeDisplay>(ref prefab, CMP_NAME, parent);
      // A pooled instance that was looked up before keeps its fields, so the lookup and depth
      // recording run once per object.
      if (!cmp.instafound) cmp.Instafind();
      return cmp;
    }

    public void SetContent(string iconName, string lineOne, string lineTwo, string lineThree = "")
    {
      attributeIcon_UISprite.spriteName = iconName;
      label_UILabel.text = lineOne;
      amountLabel_UILabel.text = lineTwo;

      // A null or empty lineThree hides the added-amount label and turns off the backing effect;
      // any text in it shows both.
      bool isAdding = !string.IsNullOrEmpty(lineThree);
      addedAmountLabel_UILabel.SetActiveIfNot(isAdding);
      backing_UISprite.color = Color.black;
      backing_UILiveEffect.SetEnabledIfNot(isAdding);
      addedAmountLabel_UILabel.text = lineThree;

      // A numeric amount such as "12.5" lets the label resize freely. Text that fails to parse is
      // shrunk to fit a fixed 263 by 40 box instead.
      var val = 0f;
      if (!float.TryParse(lineTwo, out val))
      {
        amountLabel_UILabel.overflowMethod = UILabel.Overflow.ShrinkContent;
        amountLabel_UILabel.SetDimensions(263, 40);
      }
      else
      {
        amountLabel_UILabel.overflowMethod = UILabel.Overflow.ResizeFreely;
      }
    }

    public override void Destroy()
    {
      // The base teardown runs before the instance goes back to the pool keyed by CMP_NAME.
      base.Destroy();
      TinyObjectPooling.Despawn(this, CMP_NAME);
    }
  }
}
