namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One princess ability slot in battle. Between two match updates the cooldown is eased from
	/// the older frame's value to the newer one's (nextCooldown) over lerpDelta seconds.
	/// </summary>
	public class PrincessAbilityButtonData
	{
		public int abilityDefId;
		public int slotIndex;
		public float cooldown;
		public bool canUse;

		public bool lerping;
		public float nextCooldown;
		public float lerpDelta;
		public float elapsed;

		/// <summary>
		/// Starts easing the cooldown from its value in the older frame to its value in the newer
		/// one, over the time between the two frames.
		/// </summary>
		public void BeginLerp(float fromCooldown, float toCooldown, float timeDiff)
		{
			cooldown = fromCooldown;
			nextCooldown = toCooldown;
			lerpDelta = timeDiff;
			elapsed = 0f;
			// A gap of no time has nothing to ease; the newer value applies at once.
			lerping = timeDiff > 0f;
			if (!lerping)
			{
				cooldown = toCooldown;
			}
		}

		/// <summary>
		/// Advances the ease by dt and returns the remaining fraction of the ability's full
		/// cooldown (1 just used, 0 ready), clamped to 0..1. The ease stops at the newer value.
		/// </summary>
		public float LerpPercent(float dt, AbilityDef def)
		{
			float current = cooldown;
			if (lerping)
			{
				elapsed += dt;
				float t = UnityEngine.Mathf.Clamp01(elapsed / lerpDelta);
				current = UnityEngine.Mathf.Lerp(cooldown, nextCooldown, t);
				if (t >= 1f)
				{
					cooldown = nextCooldown;
					lerping = false;
				}
			}
			return def.coolDown > 0f ? UnityEngine.Mathf.Clamp01(current / def.coolDown) : 1f;
		}
	}
}
