/*
 * Shows one card reward row as a pooled UI component: its child components are looked up by name
 * once, then filled with a rarity label, a card icon and an amount range computed from the
 * reward's growth and variance. Spawn creates or reuses the instance and runs the lookup only if
 * it has not yet run; SetContent writes the labels; Destroy hands the instance back to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
public class CmpCardInfo : TinyCmp {
	
	private const string CMP_NAME = "CmpCardInfo";
	private static GameObject prefab;
	
	// Prefab Components //
	
	[System.NonSerialized]
	public bool instafound;
	[System.NonSerialized]
	public TinyLabel CardTypeLabel_TinyLabel;
	[System.NonSerialized]
	public TinyLabel CardAmountLabel_TinyLabel;
	[System.NonSerialized]
	public Transform CmpCardInfo_Transform;
	[System.NonSerialized]
	public Transform CardIcon_Transform;
	[System.NonSerialized]
	public Transform CardTypeLabel_Transform;
	[System.NonSerialized]
	public Transform CardAmountLabel_Transform;
	[System.NonSerialized]
	public UILabel CardTypeLabel_UILabel;
	[System.NonSerialized]
	public UILabel CardAmountLabel_UILabel;
	[System.NonSerialized]
	public UISprite CardIcon_UISprite;
	[System.NonSerialized]
	public UIWidget CmpCardInfo_UIWidget;
	
	/// <summary>
	/// Fills each cached field from the name-keyed component map and records every child widget's
	/// starting depth; the instafound flag lets Spawn skip this on an instance that has already run
	/// it.
	/// </summary>
	void Instafind() {
		//===INSTAFINDER START - DO NOT CHANGE OR MOVE THIS LINE!===//
		Dictionary<string, Component> comps;
		InstaFinderUtils.Dic( this.gameObject, out comps );
		instafound = true;
		
		InstaFinderUtils.Set( ref CardTypeLabel_TinyLabel, "CardTypeLabel_TinyLabel", comps );
		InstaFinderUtils.Set( ref CardAmountLabel_TinyLabel, "CardAmountLabel_TinyLabel", comps );
		InstaFinderUtils.Set( ref CmpCardInfo_Transform, "CmpCardInfo_Transform", comps );
		InstaFinderUtils.Set( ref CardIcon_Transform, "CardIcon_Transform", comps );
		InstaFinderUtils.Set( ref CardTypeLabel_Transform, "CardTypeLabel_Transform", comps );
		InstaFinderUtils.Set( ref CardAmountLabel_Transform, "CardAmountLabel_Transform", comps );
		InstaFinderUtils.Set( ref CardTypeLabel_UILabel, "CardTypeLabel_UILabel", comps );
		InstaFinderUtils.Set( ref CardAmountLabel_UILabel, "CardAmountLabel_UILabel", comps );
		InstaFinderUtils.Set( ref CardIcon_UISprite, "CardIcon_UISprite", comps );
		InstaFinderUtils.Set( ref CmpCardInfo_UIWidget, "CmpCardInfo_UIWidget", comps );
		//===INSTAFINDER END===//
		
		
		UIWidget[] widgets = CmpCardInfo_Transform.GetComponentsInChildren<UIWidget>();
		widgets.Foreach( w=>{ _initialDepths.Add( w, w.depth ); } );
	}

	public static CmpCardInfo Spawn( Transform parent )
	{
		var obj = ObjFromPrefab<CmpCardInfo>( ref prefab, CMP_NAME, parent );
		if( !obj.instafound ) {
			obj.Instafind();
		}
		return obj;
	}
	
	public void SetContent( ChestCardReward rwd, float tier, eRarityType rarity ) {
		string cardType =  rarity.LocalizedName(); 
		Color c = GameDefinition.GetRarityColor( rarity );
		
		// Sprite names are one-based, so the enum value 0 maps to Card_1.
		CardIcon_UISprite.spriteName = "Card_" + ( ( (int)rarity ) + 1 ).ToString() ;
		
		// Worked example: baseAmount 10, growthAmount 5 and tier 3 give 10 + 5*2 = 20; a variance
		// of 0.4 makes varVal 0.2, so low = 16 and high = 24, and a maxAmount of 22 cuts high to
		// 22, which shows as x16 - 22.
		float baseVal = rwd.baseAmount + ( rwd.growthAmount * (tier-1) );
		float varVal = rwd.variance/2; 
		// Low never drops below 1, and a maxAmount of zero or less leaves high uncapped; when both
		// ends round to the same value only a single amount is shown.
		float lowVal = Mathf.Max(1, Mathf.Round( baseVal * (1-varVal) ));
		float highVal = Mathf.Round( baseVal * (1+varVal) );
		if( rwd.maxAmount > 0 )
		{
			highVal = Mathf.Min( rwd.maxAmount, highVal );
		}
		CardTypeLabel_UILabel.text = cardType;
		string cardAmount = lowVal != highVal ? string.Format("x{0} - {1}",(int)lowVal,(int)highVal) : string.Format("x{0}",(int)lowVal);
		// A hero chance of 1 or more replaces both texts with the hero rarity label and the
		// guaranteed string, and the range is not shown.
		if( rwd.heroChance >= 1f )
		{
			CardTypeLabel_UILabel.text = TinyLoc.GetText("ui_rarity_hero").Replace("{RARITY}",cardType);
			cardAmount = TinyLoc.GetText("ui_guarenteed");
		}
		CardAmountLabel_UILabel.text = cardAmount;
		// Only the amount label takes the rarity color; the type label keeps its own.
		CardAmountLabel_UILabel.color = c;
	}
	
	public override void Destroy()
	{
		base.Destroy();
		TinyObjectPooling.Despawn(this,CMP_NAME);
	}
}

}
