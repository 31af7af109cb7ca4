using UnityEngine;
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A pooled busy indicator: its sprite turns a step each tick while the container that holds
	/// it is shown. Owners call Tick from their own Tick.
	/// </summary>
	public class CmpSpinner : TinyCmp
	{
		private const string CMP_NAME = "CmpSpinner";

		/// <summary>
		/// Degrees per second, clockwise.
		/// </summary>
		private const float SPIN_SPEED = 360f;

		private static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public Transform CmpSpinner_Transform;
		[NonSerialized] public Transform Spinner_Transform;
		[NonSerialized] public UISprite Spinner_UISprite;
		[NonSerialized] public UIWidget CmpSpinner_UIWidget;

		private float _angle;

		private void Instafind()
		{
			Dictionary<string, Component> dicOfNameToComponents;
			InstaFinderUtils.Dic(gameObject, out dicOfNameToComponents);

			instafound = true;

			InstaFinderUtils.Set(ref CmpSpinner_Transform, "CmpSpinner_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref Spinner_Transform, "Spinner_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref Spinner_UISprite, "Spinner_UISprite", dicOfNameToComponents);
			InstaFinderUtils.Set(ref CmpSpinner_UIWidget, "CmpSpinner_UIWidget", dicOfNameToComponents);

			UIWidget[] widgets = CmpSpinner_Transform.GetComponentsInChildren<UIWidget>(true);
			widgets.Foreach(w => { _initialDepths.Add(w, w.depth); });
		}

		public static CmpSpinner Spawn(Transform parent)
		{
			CmpSpinner cmp = TinyCmp.ObjFromPrefab<CmpSpinner>(ref prefab, CMP_NAME, parent);
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			cmp._angle = 0f;
			cmp.Spinner_Transform.localEulerAngles = Vector3.zero;
			return cmp;
		}

		/// <summary>
		/// Places every widget of the spinner at this depth, keeping their order among themselves.
		/// </summary>
		public void SetDepth(int depth)
		{
			SetDepthOffset(depth);
		}

		/// <summary>
		/// Turns only while the spinner is visible in the hierarchy; a hidden one keeps its angle.
		/// </summary>
		public void Tick(float dt)
		{
			if (gameObject == null || !gameObject.activeInHierarchy)
			{
				return;
			}
			// Negative z turns clockwise; the angle wraps so it never grows without bound.
			_angle = Mathf.Repeat(_angle + SPIN_SPEED * dt, 360f);
			Spinner_Transform.localEulerAngles = new Vector3(0f, 0f, -_angle);
		}

		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
