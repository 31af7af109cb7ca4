/*
 * Takes a pooled row from the pool and shows a currency's name, its icon, and the amount range a
 * chest of a given tier pays. On first use Instafind fills the component fields and records each
 * child widget's depth in the inherited _initialDepths. SetContent computes the range from the
 * reward's base, growth, variance and optional cap, then colours the amount label. Destroy hands
 * the row back to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
public class CmpCurrencyInfo : TinyCmp {
	
	private const string CMP_NAME = "CmpCurrencyInfo";
	private static GameObject prefab;
	
	// Prefab Components //
	
	[System.NonSerialized]
	public bool instafound;
	[System.NonSerialized]
	public TinyLabel CurrencyTypeLabel_TinyLabel;
	[System.NonSerialized]
	public TinyLabel CurrencyAmountLabel_TinyLabel;
	[System.NonSerialized]
	public Transform CmpCurrencyInfo_Transform;
	[System.NonSerialized]
	public Transform CurrencyIcon_Transform;
	[System.NonSerialized]
	public Transform CurrencyTypeLabel_Transform;
	[System.NonSerialized]
	public Transform CurrencyAmountLabel_Transform;
	[System.NonSerialized]
	public UILabel CurrencyTypeLabel_UILabel;
	[System.NonSerialized]
	public UILabel CurrencyAmountLabel_UILabel;
	[System.NonSerialized]
	public UISprite CurrencyIcon_UISprite;
	[System.NonSerialized]
	public UIWidget CmpCurrencyInfo_UIWidget;
	
	void Instafind() {
		Dictionary<string, Component> comps;
		InstaFinderUtils.Dic( this.gameObject, out comps );
		instafound = true;
		
		InstaFinderUtils.Set( ref CurrencyTypeLabel_TinyLabel, "CurrencyTypeLabel_TinyLabel", comps );
		InstaFinderUtils.Set( ref CurrencyAmountLabel_TinyLabel, "CurrencyAmountLabel_TinyLabel", comps );
		InstaFinderUtils.Set( ref CmpCurrencyInfo_Transform, "CmpCurrencyInfo_Transform", comps );
		InstaFinderUtils.Set( ref CurrencyIcon_Transform, "CurrencyIcon_Transform", comps );
		InstaFinderUtils.Set( ref CurrencyTypeLabel_Transform, "CurrencyTypeLabel_Transform", comps );
		InstaFinderUtils.Set( ref CurrencyAmountLabel_Transform, "CurrencyAmountLabel_Transform", comps );
		InstaFinderUtils.Set( ref CurrencyTypeLabel_UILabel, "CurrencyTypeLabel_UILabel", comps );
		InstaFinderUtils.Set( ref CurrencyAmountLabel_UILabel, "CurrencyAmountLabel_UILabel", comps );
		InstaFinderUtils.Set( ref CurrencyIcon_UISprite, "CurrencyIcon_UISprite", comps );
		InstaFinderUtils.Set( ref CmpCurrencyInfo_UIWidget, "CmpCurrencyInfo_UIWidget", comps );
		
		// This runs only inside Instafind, so each widget's depth is recorded once per object, at
		// its value when first found.
		UIWidget[] widgets = CmpCurrencyInfo_Transform.GetComponentsInChildren<UIWidget>();
		widgets.Foreach( w=>{ _initialDepths.Add( w, w.depth ); } );
	}

	public static CmpCurrencyInfo Spawn( Transform parent )
	{
		var obj = ObjFromPrefab<CmpCurrencyInfo>( ref prefab, CMP_NAME, parent );
		if( !obj.instafound ) {
			// A reused row skips this step, so its fields and recorded depths stay from its first
			// spawn.
			obj.Instafind();
		}
		return obj;
	}
	
	/// <summary>
	/// Shows the currency's name and icon and the range a chest of this tier gives, the amount in
	/// the given label colour. The range is worked out as CmpCardInfo does for cards.
	/// </summary>
	public void SetContent( ChestCurrencyReward rwd, float tier, string currencyName, string icon, eLabelColorType color ) {
		CurrencyIcon_UISprite.spriteName = icon;
		CurrencyTypeLabel_UILabel.text = currencyName;
		
		// Expected amount grows linearly from tier 1, and variance is the full width of the
		// spread, half on each side.
		float baseVal = rwd.baseAmount + ( rwd.growthAmount * (tier-1) );
		// Example: base 100, growth 20 and tier 3 give baseVal 140. Variance 0.5 gives varVal
		// 0.25, so low is round(105) = 105 and high is round(175) = 175.
		float varVal = rwd.variance/2; 
		// The low end is held to at least 1, so a tiny reward never shows a zero.
		float lowVal = Mathf.Max(1, Mathf.Round( baseVal * (1-varVal) ));
		float highVal = Mathf.Round( baseVal * (1+varVal) );
		// maxAmount of zero or less means no cap.
		if( rwd.maxAmount > 0 )
		{
			// Example: with maxAmount 150, the high end of 175 from above drops to 150, and the
			// label reads x105 - 150.
			highVal = Mathf.Min( rwd.maxAmount, highVal );
		}
		// Equal ends, such as with zero variance, print a single amount like x140 instead of a
		// range. Both values are cast to int after rounding.
		CurrencyAmountLabel_UILabel.text = lowVal != highVal ? string.Format("x{0} - {1}",(int)lowVal,(int)highVal) : string.Format("x{0}",(int)lowVal);
		// The colour is applied through the TinyLabel, not directly on the UILabel.
		CurrencyAmountLabel_TinyLabel.SetColor( color );
	}
	
	public override void Destroy()
	{
		base.Destroy();
		// Returns the row to the pool under CMP_NAME.
		TinyObjectPooling.Despawn(this,CMP_NAME);
	}
}

}
