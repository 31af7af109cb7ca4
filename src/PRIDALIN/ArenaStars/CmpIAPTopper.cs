/*
 * Builds a pooled header strip for store panels showing a title and an optional time row. Spawn
 * takes an instance from the cached prefab and resolves its references only the first time, but on
 * every spawn it hides the time row and sets the title, so a reused instance starts clean.
 * SetTimeString later reveals the row with a string the caller has already formatted, and Destroy
 * returns the instance to the pool.
 */
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class CmpIAPTopper : TinyCmp
	{
		/// <summary>
		/// Key used for both prefab loading and pooling, so the two must match.
		/// </summary>
		const string CMP_NAME = "CmpIAPTopper";
		
		static GameObject prefab;
		
		/// <summary>
		/// Stays true on a reused instance, which makes Spawn skip Instafind.
		/// </summary>
		[System.NonSerialized]public bool instafound;
		[System.NonSerialized]public TinyLabel title_TinyLabel;
		[System.NonSerialized]public TinyLabel timeVal_TinyLabel;
		[System.NonSerialized]public TinyLabel timeLabel_TinyLabel;
		[System.NonSerialized]public Transform CmpIAPTopper_Transform;
		[System.NonSerialized]public Transform BG_Transform;
		[System.NonSerialized]public Transform title_Transform;
		[System.NonSerialized]public Transform LeftIcon1_Transform;
		[System.NonSerialized]public Transform LeftIcon2_Transform;
		[System.NonSerialized]public Transform RightIcon1_Transform;
		[System.NonSerialized]public Transform RightIcon2_Transform;
		[System.NonSerialized]public Transform timeContainer_Transform;
		[System.NonSerialized]public Transform timeBG_Transform;
		[System.NonSerialized]public Transform timeVal_Transform;
		[System.NonSerialized]public Transform timeLabel_Transform;
		[System.NonSerialized]public UILabel title_UILabel;
		[System.NonSerialized]public UILabel timeVal_UILabel;
		[System.NonSerialized]public UILabel timeLabel_UILabel;
		[System.NonSerialized]public UISprite BG_UISprite;
		[System.NonSerialized]public UISprite LeftIcon1_UISprite;
		[System.NonSerialized]public UISprite LeftIcon2_UISprite;
		[System.NonSerialized]public UISprite RightIcon1_UISprite;
		[System.NonSerialized]public UISprite RightIcon2_UISprite;
		[System.NonSerialized]public UISprite timeBG_UISprite;
		[System.NonSerialized]public UIWidget CmpIAPTopper_UIWidget;

		/// <summary>
		/// The two heights differ by 50, the room the time row takes.
		/// </summary>
		public const float TOPPER_HEIGHT = 250f;
		public const float TOPPER_HEIGHT_PLUS_TIME = 300f;

		
		/// <summary>
		/// Looks up each reference by name, then stores every child UIWidget's starting depth; the
		/// root transform must be set first.
		/// </summary>
		void Instafind()
		{
			System.Collections.Generic.Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			
			instafound = true;
			InstaFinderUtils.Set(ref title_TinyLabel, "title_TinyLabel", dic);
			InstaFinderUtils.Set(ref timeVal_TinyLabel, "timeVal_TinyLabel", dic);
			InstaFinderUtils.Set(ref timeLabel_TinyLabel, "timeLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref CmpIAPTopper_Transform, "CmpIAPTopper_Transform", dic);
			InstaFinderUtils.Set(ref BG_Transform, "BG_Transform", dic);
			InstaFinderUtils.Set(ref title_Transform, "title_Transform", dic);
			InstaFinderUtils.Set(ref LeftIcon1_Transform, "LeftIcon1_Transform", dic);
			InstaFinderUtils.Set(ref LeftIcon2_Transform, "LeftIcon2_Transform", dic);
			InstaFinderUtils.Set(ref RightIcon1_Transform, "RightIcon1_Transform", dic);
			InstaFinderUtils.Set(ref RightIcon2_Transform, "RightIcon2_Transform", dic);
			InstaFinderUtils.Set(ref timeContainer_Transform, "timeContainer_Transform", dic);
			InstaFinderUtils.Set(ref timeBG_Transform, "timeBG_Transform", dic);
			InstaFinderUtils.Set(ref timeVal_Transform, "timeVal_Transform", dic);
			InstaFinderUtils.Set(ref timeLabel_Transform, "timeLabel_Transform", dic);
			InstaFinderUtils.Set(ref title_UILabel, "title_UILabel", dic);
			InstaFinderUtils.Set(ref timeVal_UILabel, "timeVal_UILabel", dic);
			InstaFinderUtils.Set(ref timeLabel_UILabel, "timeLabel_UILabel", dic);
			InstaFinderUtils.Set(ref BG_UISprite, "BG_UISprite", dic);
			InstaFinderUtils.Set(ref LeftIcon1_UISprite, "LeftIcon1_UISprite", dic);
			InstaFinderUtils.Set(ref LeftIcon2_UISprite, "LeftIcon2_UISprite", dic);
			InstaFinderUtils.Set(ref RightIcon1_UISprite, "RightIcon1_UISprite", dic);
			InstaFinderUtils.Set(ref RightIcon2_UISprite, "RightIcon2_UISprite", dic);
			InstaFinderUtils.Set(ref timeBG_UISprite, "timeBG_UISprite", dic);
			InstaFinderUtils.Set(ref CmpIAPTopper_UIWidget, "CmpIAPTopper_UIWidget", dic);

			UIWidget[] widgets = CmpIAPTopper_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach(w => _initialDepths.Add(w, w.depth));
		}

		/// <summary>
		/// The time row is hidden here on every spawn, so a topper reused from the pool does not
		/// keep an old time string visible.
		/// </summary>
		public static CmpIAPTopper Spawn(Transform parent, string title)
		{
			CmpIAPTopper cmp = ObjFromPrefab<CmpIAPTopper>(ref prefab, CMP_NAME, parent);
			
			if(!cmp.instafound)
			{
				cmp.Instafind();
			}
			
			cmp.timeContainer_Transform.SetActive(false);
			cmp.title_UILabel.text = title;
			return cmp;
		}

		/// <summary>
		/// Shows the time row only if hidden, then overwrites the value each call; the caller
		/// formats the string.
		/// </summary>
		public void SetTimeString(string timeLeft)
		{
			timeContainer_Transform.SetActiveIfNot(true);
			timeVal_UILabel.text = timeLeft;
		}

		/// <summary>
		/// Base cleanup runs before the instance goes back to the pool under CMP_NAME.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
