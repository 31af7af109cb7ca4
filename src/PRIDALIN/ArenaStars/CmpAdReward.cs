/*
 * One entry in a row of rewarded-ad rewards, showing a currency icon and a reward amount styled by
 * where the entry sits relative to the player's progress index. On an instance's first spawn,
 * Spawn wires the child components, records each child widget's starting depth in the inherited
 * _initialDepths map, and resets the scale to one. SetContent classifies the entry as achieved,
 * current or still available. It then sets icon colour, size, check mark, amount label and
 * highlight to match. Only the current entry can schedule the pop-and-flash gather effect, which
 * GatherEffect also plays at once.
 */
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars {

	public class CmpAdReward : TinyCmp {

		private const string CMP_NAME = "CmpAdReward";
		static UnityEngine.GameObject prefab;

		[System.NonSerialized]
		public bool instafound = false;

		[System.NonSerialized]
		public TinyLabel AmountLabel_TinyLabel;

		[System.NonSerialized]
		public UnityEngine.Transform CmpAdReward_Transform;

		[System.NonSerialized]
		public UnityEngine.Transform Highlight_Transform;

		[System.NonSerialized]
		public UnityEngine.Transform Icon_Transform;

		[System.NonSerialized]
		public UnityEngine.Transform CheckIcon_Transform;

		[System.NonSerialized]
		public UnityEngine.Transform AmountLabel_Transform;

		[System.NonSerialized]
		public UILabel AmountLabel_UILabel;

		[System.NonSerialized]
		public UISprite Highlight_UISprite;

		[System.NonSerialized]
		public UISprite Icon_UISprite;

		[System.NonSerialized]
		public UISprite CheckIcon_UISprite;

		/// <summary>
		/// The three flags are recomputed together by SetContent, and at most one of them is true
		/// for any index.
		/// </summary>
		public bool achieved;
		public bool isCurrentIndex;
		public bool available;

		void Instafind() {
			System.Collections.Generic.Dictionary<string, UnityEngine.Component> d;
			InstaFinderUtils.Dic(gameObject, out d);

			this.instafound = true;
			InstaFinderUtils.Set<TinyLabel>(ref this.AmountLabel_TinyLabel, "AmountLabel_TinyLabel", d);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref this.CmpAdReward_Transform, "CmpAdReward_Transform", d);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref this.Highlight_Transform, "Highlight_Transform", d);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref this.Icon_Transform, "Icon_Transform", d);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref this.CheckIcon_Transform, "CheckIcon_Transform", d);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref this.AmountLabel_Transform, "AmountLabel_Transform", d);
			InstaFinderUtils.Set<UILabel>(ref this.AmountLabel_UILabel, "AmountLabel_UILabel", d);
			InstaFinderUtils.Set<UISprite>(ref this.Highlight_UISprite, "Highlight_UISprite", d);
			InstaFinderUtils.Set<UISprite>(ref this.Icon_UISprite, "Icon_UISprite", d);
			InstaFinderUtils.Set<UISprite>(ref this.CheckIcon_UISprite, "CheckIcon_UISprite", d);
			// Depths are captured only on this first wiring, so they reflect the prefab rather
			// than any later changes.
			UIWidget[] widgets = this.CmpAdReward_Transform.GetComponentsInChildren<UIWidget>();
            widgets.Foreach(w => {
                this._initialDepths.Add(w, w.depth);
            });
		}

		public static CmpAdReward Spawn(UnityEngine.Transform parent) {
			CmpAdReward cmp = TinyCmp.ObjFromPrefab<CmpAdReward>(ref prefab, CMP_NAME, parent);

			if (!cmp.instafound) {
				cmp.Instafind();
				cmp.transform.localScale = UnityEngine.Vector3.one;
			}

			return cmp;
		}

		public void SetContent(AdRewardContent content, int index, int playersCurrentIndex = -1, bool showGatherEffect = false) {
			bool oldAchieved = this.achieved;
			bool oldAvailable = this.available;

			int amount = DefManager.shopDefsFile.rewardedAdsConfig.GetGrowthValue(content);
			AmountLabel_UILabel.text = amount.ToCommaString();
			// With playersCurrentIndex 2, indexes 0 and 1 are achieved, 2 is current and 3 onward
			// are available. With the default -1, every non-negative index is available.
			achieved = playersCurrentIndex > index;
			isCurrentIndex = index == playersCurrentIndex;
			available = !achieved && index > playersCurrentIndex;
			bool shouldGatherEffect = this.isCurrentIndex;

			Icon_UISprite.spriteName = content.currency.IconName();
			// Achieved entries are drawn in the disabled colour, while available and current ones
			// stay white.
			Icon_UISprite.color = available || isCurrentIndex ? UnityEngine.Color.white : Colors.DISABLED_COLOR;
			float scale = 1.5f;
			// The current entry's icon is enlarged to 1.5, and all others are reset to normal size
			// so that reused instances do not keep an old scale.
			Icon_Transform.localScale = isCurrentIndex ? new UnityEngine.Vector3(scale, scale, scale) : UnityEngine.Vector3.one;
			CheckIcon_Transform.SetActive(achieved);
			AmountLabel_Transform.SetActive(available || isCurrentIndex);
			Highlight_Transform.SetActive(isCurrentIndex);
			// Achieved entries show only the check mark, so the amount text set above is cleared.
			if (achieved) {
				AmountLabel_UILabel.text = string.Empty;
			}

			// The effect is scheduled only for the current entry and runs after the delay value 2
			// passed to DelayedFunction.
			if (showGatherEffect && shouldGatherEffect) {
				MonoBehaviorUtility.DelayedFunction(() => {
					TinyCR.Pop(this.transform, 0.2f, 0.2f);
					ScreenMain.instance.FullFlash(this.transform, GameDefinition.fullFlashHighlight);
				}, 2);
			}
		}
		/// <summary>
		/// Plays the same pop and full-screen flash as the delayed effect in SetContent, but
		/// immediately and without checking the entry's state.
		/// </summary>
		public void GatherEffect() {
			TinyCR.Pop(this.transform, 0.2f, 0.2f);
			ScreenMain.instance.FullFlash(this.transform, GameDefinition.fullFlashHighlight);
		}

		public override void Destroy() {
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}

}
