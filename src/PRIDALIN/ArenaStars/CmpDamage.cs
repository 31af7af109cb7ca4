using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A pooled damage or heal number on the UI overlay. It keeps over the unit it follows (or
	/// where that unit was last, once it is gone), rises, scales and fades as its config says, then
	/// puts itself back in the pool.
	/// </summary>
	public class CmpDamage : TinyCmp
	{
		private const string CMP_NAME = "CmpDamage";

		private static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public Transform CmpDamage_Transform;
		[NonSerialized] public Transform Amount_Transform;
		[NonSerialized] public UILabel Amount_UILabel;

		private Coroutine _effectCR;

		private void Instafind()
		{
			Dictionary<string, Component> dicOfNameToComponents;
			InstaFinderUtils.Dic(gameObject, out dicOfNameToComponents);

			instafound = true;

			InstaFinderUtils.Set(ref CmpDamage_Transform, "CmpDamage_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref Amount_Transform, "Amount_Transform", dicOfNameToComponents);
			InstaFinderUtils.Set(ref Amount_UILabel, "Amount_UILabel", dicOfNameToComponents);
		}

		/// <summary>
		/// The amount shows rounded, after the prefix ("+" for heals). Without a config or a unit to
		/// follow nothing moves: the number waits for whoever spawned it to destroy it.
		/// </summary>
		public static CmpDamage Spawn(Transform parent, Transform followTransform, DamageNumberConfig config, float amount, Color outlineColor, int colorVariation, string prefix)
		{
			CmpDamage cmp = TinyCmp.ObjFromPrefab<CmpDamage>(ref prefab, CMP_NAME, parent);
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			cmp.Amount_UILabel.text = prefix + Mathf.RoundToInt(amount).ToString();
			cmp.Amount_UILabel.effectColor = outlineColor;
			if (config != null && followTransform != null)
			{
				cmp.Amount_UILabel.color = config.GetColor(colorVariation);
				cmp.Amount_UILabel.fontSize = config.fontSize;
				cmp._effectCR = MonoBehaviorUtility.StartCR(cmp.EffectCR(followTransform, config));
			}
			return cmp;
		}

		private IEnumerator EffectCR(Transform follow, DamageNumberConfig config)
		{
			// Each number lands at its own spot around the unit, so a burst of hits does not stack.
			Vector3 offset = (Vector3)config.spawnOffset + new Vector3(
				UnityEngine.Random.Range(-config.randomSpread.x, config.randomSpread.x),
				UnityEngine.Random.Range(-config.randomSpread.y, config.randomSpread.y), 0f);
			Vector3 anchor = TinyUI.WorldToUI(follow.position);

			float t = 0f;
			while (true)
			{
				float p = config.lifeTime > 0f ? Mathf.Clamp01(t / config.lifeTime) : 1f;
				if (follow != null && follow.gameObject.activeInHierarchy)
				{
					anchor = TinyUI.WorldToUI(follow.position);
				}
				float rise = config.riseCurve != null && config.riseCurve.length > 0 ? config.riseCurve.Evaluate(p) : p;
				float scale = config.scaleCurve != null && config.scaleCurve.length > 0 ? config.scaleCurve.Evaluate(p) : 1f;
				float alpha = config.alphaCurve != null && config.alphaCurve.length > 0 ? config.alphaCurve.Evaluate(p) : Mathf.Clamp01(2f - 2f * p);
				transform.position = anchor + offset + new Vector3(0f, config.riseAmount * rise, 0f);
				transform.localScale = Vector3.one * scale;
				Amount_UILabel.alpha = alpha;
				if (p >= 1f)
				{
					break;
				}
				t += Time.deltaTime;
				yield return null;
			}
			_effectCR = null;
			Destroy();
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
