using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The game's tuning asset, set in the inspector of the ArenaStars object: UI art and colours,
	/// highlights and shakes, team and bar colours, battle camera and timing values, ping limits,
	/// and the music of the loading screen. Lookups by rarity, colour name, currency or
	/// leaderboard rank index into arrays ordered like their enum; an index off the end gives a
	/// plain default.
	/// </summary>
	[CreateAssetMenu]
	public class GameDef : ScriptableObject
	{
		[Header("UI")]
		public UIAtlas uiAtlas;
		public AudioClip loadingMusic;
		public eSoundFXType closeWindowSoundEffect = eSoundFXType.None;

		[Header("Highlights")]
		public TinySprite.HighlightArgs buttonClickHighlight = new TinySprite.HighlightArgs();
		public TinySprite.HighlightArgs fullFlashHighlight = new TinySprite.HighlightArgs();
		public TinySprite.HighlightArgs fullFlashLongHighlight = new TinySprite.HighlightArgs { time = 0.6f };
		public TinySprite.HighlightArgs onDamageHpBarHighlight = new TinySprite.HighlightArgs();
		public TinySprite.HighlightArgs manaGainHighlight = new TinySprite.HighlightArgs();

		[Header("Shakes")]
		public ShakeParams largeCamShake = new ShakeParams { shakeAmount = 8f, time = 0.5f };
		public ShakeParams mediumCamShake = new ShakeParams { shakeAmount = 5f, time = 0.3f };
		public ShakeParams smallCamShake = new ShakeParams { shakeAmount = 2f, time = 0.2f };
		public ShakeParams princessKOShake = new ShakeParams { shakeAmount = 10f, time = 0.8f };
		public ShakeParams chestOpenShake = new ShakeParams { shakeAmount = 5f, time = 0.3f };
		public ShakeParams onDamageHpBarShake = new ShakeParams { shakeAmount = 4f, time = 0.2f };
		public ShakeParams onTroopHpBarShake = new ShakeParams { shakeAmount = 3f, time = 0.15f };

		[Header("Floating numbers")]
		public DamageNumberConfig defaultDamageNumbers = new DamageNumberConfig();
		public DamageNumberConfig healNumbers = new DamageNumberConfig { colorVariations = new Color[] { Color.green, Color.green } };

		/// <summary>By eRarityType: Common, Rare, Epic, Legendary, Heroic.</summary>
		[Header("Rarity and store colours")]
		public Color[] rarityColors = new Color[] {
			new Color(0.85f, 0.85f, 0.85f), new Color(0.25f, 0.55f, 1f), new Color(0.7f, 0.3f, 1f),
			new Color(1f, 0.6f, 0.1f), new Color(1f, 0.85f, 0.2f) };
		public Gradient[] rarityGradients = new Gradient[0];
		public StoreItemColorLookupEntry[] storeItemColors = new StoreItemColorLookupEntry[0];
		/// <summary>By eCurrencyType: SoftCurrency, HardCurrency.</summary>
		public StoreItemColorLookupEntry[] storeCurrencyItemColors = new StoreItemColorLookupEntry[0];
		/// <summary>By eColorName.</summary>
		public Color[] namedColors = new Color[0];
		/// <summary>By leaderboard rank, from the top; ranks past the end take the last entry.</summary>
		public LBColorLookupEntry[] lbColors = new LBColorLookupEntry[0];
		public Color Legendary = new Color(1f, 0.6f, 0.1f);
		public Color Magic = new Color(0.25f, 0.55f, 1f);
		public Color Hero = new Color(0.7f, 0.3f, 1f);
		public Color Goddess = new Color(1f, 0.85f, 0.2f);
		public Gradient hardCurrencyGradient = new Gradient();
		public Gradient softCurrencyGradient = new Gradient();
		public Color teamEditColorHighlight = Color.white;
		/// <summary>The team edit highlight's alpha swings between these at this speed.</summary>
		public float teamEditHighlightMin = 0.2f;
		public float teamEditHighlightMax = 0.6f;
		public float teamEditHighlightSpeed = 4f;

		[Header("Team and bar colours")]
		public TeamColorDef ourColors = new TeamColorDef();
		public TeamColorDef theirColors = new TeamColorDef();
		public BarColors ourPrincessColors = new BarColors();
		public BarColors theirPrincessColors = new BarColors { fill = Color.red };
		public BarColors ourEngineColors = new BarColors();
		public BarColors theirEngineColors = new BarColors { fill = Color.red };
		public BarColors ourTroopHpBarColors = new BarColors();
		public BarColors theirTroopHpBarColors = new BarColors { fill = Color.red };
		public BarColors manaBarColors = new BarColors { fill = new Color(0.7f, 0.3f, 1f) };

		[Header("Health bars")]
		public float hpBarDepleteSmoothing = 0.2f;
		/// <summary>At or below this share of health (0 to 1) the fill pulses towards hpLowColor.</summary>
		public float hpLowGlowPercent = 0.25f;
		public float hpLowPulseSpeed = 2f;
		public Color hpLowColor = Color.red;
		public float minTroopDmgHpShake = 0f;
		public float maxTroopDmgHpShake = 100f;
		public float troopHpBarBulgeTime = 0.1f;
		public float maxTroopHpBarBulge = 0.2f;

		[Header("Engine death")]
		public float engineDeadTransTime = 1f;
		public float engineDeadPulseSpeed = 2f;
		public Color engineDeadColorTint = Color.gray;
		public float engineDeadSparkTime = 0.3f;

		[Header("Battle timer")]
		public Color normalTimerVal = Color.white;
		public Color normalTimerStar = Color.white;
		public Color increasedManaVal = Color.white;
		public Color increasedManaStar = Color.white;
		public Color overTimeVal = Color.red;
		public Color overTimeStar = Color.red;

		[Header("Battle")]
		public float battleCameraSpeed = 10f;
		public float holdToForceMoveTime = 0.5f;
		public float gameOverAnimationMinDelay = 0f;
		public float gameOverAnimationMaxDelay = 0.5f;
		public float resultPopupDelay = 2f;
		public Vector3 initialCameraOffset = new Vector3(0f, -5f, 0f);
		public float initialCameraMoveTime = 1.5f;
		public AnimationCurve initialCameraMoveCurve;
		public float overlayFadeInTime = 0.5f;

		/// <summary>Round trips (ms) from which the connection warning shows.</summary>
		[Header("Ping")]
		public float warningPing = 250f;
		public float minPing = 50f;
		public float maxPing = 500f;
		/// <summary>Evaluated at where the ping lies between minPing and maxPing.</summary>
		public Gradient pingPacketLossGrad = new Gradient();

		public Color GetRarityColor(eRarityType rarity)
		{
			int i = (int)rarity;
			return i >= 0 && i < rarityColors.Length ? rarityColors[i] : Color.white;
		}

		/// <summary>
		/// A rarity without a gradient of its own gets one that holds its rarity colour.
		/// </summary>
		public Gradient GetRarityColorGrad(eRarityType rarity)
		{
			int i = (int)rarity;
			if (i >= 0 && i < rarityGradients.Length && rarityGradients[i] != null)
			{
				return rarityGradients[i];
			}
			Color c = GetRarityColor(rarity);
			var grad = new Gradient();
			grad.SetKeys(new GradientColorKey[] { new GradientColorKey(c, 0f), new GradientColorKey(c, 1f) },
				new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
			return grad;
		}

		public StoreItemColorLookupEntry GetStoreItemColors(eRarityType rarity)
		{
			int i = (int)rarity;
			return i >= 0 && i < storeItemColors.Length && storeItemColors[i] != null ? storeItemColors[i] : new StoreItemColorLookupEntry();
		}

		public StoreItemColorLookupEntry GetStoreCurrencyItemColors(eCurrencyType currency)
		{
			int i = (int)currency;
			return i >= 0 && i < storeCurrencyItemColors.Length && storeCurrencyItemColors[i] != null ? storeCurrencyItemColors[i] : new StoreItemColorLookupEntry();
		}

		public Color GetNamedColor(eColorName colorName)
		{
			int i = (int)colorName;
			return i >= 0 && i < namedColors.Length ? namedColors[i] : Color.white;
		}

		/// <summary>
		/// index 0 is the top rank. Ranks past the list share its last entry, so a list of four
		/// colours the top three apart and every other rank alike.
		/// </summary>
		public LBColorLookupEntry GetLBColors(int index)
		{
			if (lbColors.Length == 0)
			{
				return new LBColorLookupEntry();
			}
			return lbColors[Mathf.Clamp(index, 0, lbColors.Length - 1)] ?? new LBColorLookupEntry();
		}

		[Header("Battle effects")]
		public PrefabEffects[] prefabEffects = new PrefabEffects[0];
		public ParticleSystemLookupEntry[] particleSystems = new ParticleSystemLookupEntry[0];
		public TracerEffect tracerPrefab;
		public LastKOData lastKOData = new LastKOData();

		[Header("Particle and pip effects")]
		public ParticleEffectArgs epicChestExplosion = new ParticleEffectArgs();
		public ParticleEffectArgs epicChestSparkles = new ParticleEffectArgs();
		public ParticleEffectArgs legChestBurn = new ParticleEffectArgs();
		public ParticleEffectArgs legChestExplosion = new ParticleEffectArgs();
		public ParticleEffectArgs legChestSparkles = new ParticleEffectArgs();
		public ParticleEffectArgs manaJarExplosion = new ParticleEffectArgs();
		public ParticleEffectArgs uiSparks = new ParticleEffectArgs();
		public ChestPipArgs chestPipArgs = new ChestPipArgs();
		public ChestPipArgs currencyPipArgs = new ChestPipArgs();
		public ChestPipArgs cardPipArgs = new ChestPipArgs();

		/// <summary>The effect's entry; null when the type has none.</summary>
		public PrefabEffects GetEffectDef(ePrefabEffectType type)
		{
			return Array.Find(prefabEffects, e => e.type == type);
		}

		/// <summary>The effect's prefab, or its variant for the other team when it has one.</summary>
		public PrefabEffect GetEffectPrefab(ePrefabEffectType type, bool otherTeam)
		{
			PrefabEffects entry = GetEffectDef(type);
			if (entry == null)
				return null;
			return otherTeam && entry.otherTeamPrefab != null ? entry.otherTeamPrefab : entry.prefab;
		}

		/// <summary>The particle system's entry; null when the type has none.</summary>
		public ParticleSystemLookupEntry ParticleSystemPrefab(eParticleSystemType type)
		{
			return Array.Find(particleSystems, e => e.type == type);
		}
	}
}
