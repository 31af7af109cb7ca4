/*
 * Inner screen that resolves its child references by name in Awake. Init then fits the background
 * sprite to the screen, refits it on each resize, and turns on the currency and profile-tab
 * overlay.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars {
	public class InnerScreenGuild : UIInnerScreen
	{
		#region instafind
		[System.NonSerialized] public InnerScreenGuild Guild_InnerScreenGuild;
		[System.NonSerialized] public UnityEngine.Transform Guild_Transform;
		[System.NonSerialized] public UnityEngine.Transform BG_Transform;
		[System.NonSerialized] public UIPanel Guild_UIPanel;
		[System.NonSerialized] public UISprite BG_UISprite;

		#endregion

		private void Awake()
		{
			Dictionary<string, UnityEngine.Component> d ;
			InstaFinderUtils.Dic(gameObject, out d);
			InstaFinderUtils.Set(ref Guild_InnerScreenGuild, "Guild_InnerScreenGuild", d);
			InstaFinderUtils.Set(ref Guild_Transform, "Guild_Transform", d);
			InstaFinderUtils.Set(ref BG_Transform, "BG_Transform", d);
			InstaFinderUtils.Set(ref Guild_UIPanel, "Guild_UIPanel", d);
			InstaFinderUtils.Set(ref BG_UISprite, "BG_UISprite", d);

			
		}

		#region api
		public override void Init()
		{
			base.Init();
			// Subscribing before the first sizing call means later resizes refit the background
			// too. Repeated Init calls each add another handler.
			TinyUI.OnScreenResize += SetBGSize;
			SetBGSize();
			GAME.ShowOverlayBits(OverlayElementType.currencies | OverlayElementType.playerProfileTab);
		}

		private void SetBGSize()
		{
			TinyUI.SetMaxDimensions(BG_UISprite);
		}

		/// <summary>
		/// Adds nothing beyond the base screen's tick.
		/// </summary>
		public override void Tick(float dt)
		{
			base.Tick(dt);
		}
		#endregion
	}
}
