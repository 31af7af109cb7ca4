using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A pooled floating text on the UI overlay: it drifts, scales and fades as its config says,
	/// then puts itself back in the pool. Without a config it stays put until whoever spawned it
	/// (the preloading) destroys it.
	/// </summary>
	public class CmpText : TinyCmp
	{
		private const string CMP_NAME = "CmpText";

		private static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public Transform CmpText_Transform;
		[NonSerialized] public Transform Text_Transform;
		[NonSerialized] public UILabel Text_UILabel;

		private Coroutine _effectCR;

		private void Instafind()
		{
			Dictionary<string, Component> dicOfNameToComponents;
			InstaFinderUtils.Dic(gameObject, out dicOfNameToComponents);

			instafound = true;

			InstaFinderUtils.Set(ref CmpText_Transform, "CmpText_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref Text_Transform, "Text_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref Text_UILabel, "Text_UILabel", dicOfNameToComponents);
		}

		/// <summary>
		/// uiPos is a point in UI space; TinyUI.WorldToUI turns a scene point into one.
		/// </summary>
		public static CmpText Spawn(Transform parent, Vector3 uiPos, TextEffectConfig config, string text)
		{
			CmpText cmp = TinyCmp.ObjFromPrefab<CmpText>(ref prefab, CMP_NAME, parent);
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			cmp.transform.position = uiPos;
			cmp.Text_UILabel.text = text ?? string.Empty;
			if (config != null)
			{
				cmp._effectCR = MonoBehaviorUtility.StartCR(cmp.EffectCR(uiPos, config));
			}
			return cmp;
		}

		private IEnumerator EffectCR(Vector3 start, TextEffectConfig config)
		{
			Text_UILabel.color = config.color;
			Text_UILabel.effectColor = config.outlineColor;
			Text_UILabel.fontSize = config.fontSize;

			Vector3 end = start + (Vector3)config.moveOffset;
			float t = 0f;
			while (t < config.lifeTime)
			{
				float p = Mathf.Clamp01(t / config.lifeTime);
				Apply(start, end, p, config);
				t += Time.deltaTime;
				yield return null;
			}
			Apply(start, end, 1f, config);
			_effectCR = null;
			Destroy();
		}

		/// <summary>
		/// Without curves the text drifts evenly, keeps its size and fades over the last half of
		/// its life.
		/// </summary>
		private void Apply(Vector3 start, Vector3 end, float p, TextEffectConfig config)
		{
			float move = config.moveCurve != null && config.moveCurve.length > 0 ? config.moveCurve.Evaluate(p) : p;
			float scale = config.scaleCurve != null && config.scaleCurve.length > 0 ? config.scaleCurve.Evaluate(p) : 1f;
			float alpha = config.alphaCurve != null && config.alphaCurve.length > 0 ? config.alphaCurve.Evaluate(p) : Mathf.Clamp01(2f - 2f * p);
			transform.position = Vector3.LerpUnclamped(start, end, move);
			transform.localScale = Vector3.one * scale;
			Text_UILabel.alpha = alpha;
		}

		public override void Destroy()
		{
			if (_effectCR != null)
			{
				MonoBehaviorUtility.StopCR(_effectCR);
				_effectCR = null;
			}
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
