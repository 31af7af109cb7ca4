/*
 * Inner screen whose Awake resolves its child references by name. Its Init sizes the background to
 * the screen, keeps it sized on screen resizes, and shows the currency and profile-tab overlay.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIDALIN.ArenaStars;

namespace PRIDALIN.ArenaStars
{
	public class InnerScreenEvents :  UIInnerScreen
	{
		#region instafind
		[System.NonSerialized] public InnerScreenEvents Events_InnerScreenEvents;
		[System.NonSerialized] public UnityEngine.Transform Events_Transform;
		[System.NonSerialized] public UnityEngine.Transform BG_Transform;
		[System.NonSerialized] public UIPanel Events_UIPanel;
		[System.NonSerialized] public UISprite BG_UISprite;

		#endregion

		private void Awake()
		{
			Dictionary<string, UnityEngine.Component> d ;
			InstaFinderUtils.Dic(gameObject, out d);
			InstaFinderUtils.Set(ref Events_InnerScreenEvents, "Events_InnerScreenEvents", d);
			InstaFinderUtils.Set(ref Events_Transform, "Events_Transform", d);
			InstaFinderUtils.Set(ref BG_Transform, "BG_Transform", d);
			InstaFinderUtils.Set(ref Events_UIPanel, "Events_UIPanel", d);
			InstaFinderUtils.Set(ref BG_UISprite, "BG_UISprite", d);

			
		}

		#region api
		public override void Init()
		{
			base.Init();
			// Subscribing before the first call keeps the background sized both now and after
			// later resizes. Each Init call adds one more subscription.
			TinyUI.OnScreenResize += SetBGSize;
			SetBGSize();
			GAME.ShowOverlayBits(OverlayElementType.currencies | OverlayElementType.playerProfileTab);
		}

		private void SetBGSize()
		{
			TinyUI.SetMaxDimensions(BG_UISprite);
		}

		/// <summary>
		/// Defers entirely to the base screen's tick.
		/// </summary>
		public override void Tick(float dt)
		{
			base.Tick(dt);
		}
		#endregion
	}
}
