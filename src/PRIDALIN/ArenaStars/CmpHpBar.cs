/*
 * Draws a health bar that follows a battle unit or a tutorial unit on the UI layer. Spawn takes an
 * instance from the pool and resolves its child components once. SetUnit or SetTutorialUnit then
 * binds a source, picks colors and does a first refresh, and Tick or TickTutorial must be called
 * each frame with the frame time. Both tick paths feed RefreshBar, which sets the fill and places
 * the bar. On a health drop it restarts the highlight coroutine and shakes and pops the bar in
 * proportion to the damage. Destroy stops those coroutines and returns the bar to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	public class CmpHpBar : TinyCmp
	{
		/// <summary>
		/// Coroutines started by the damage highlight; they are stopped and cleared before a new
		/// highlight starts and when the bar is destroyed.
		/// </summary>
		public List<Coroutine> currentRoutines = new List<Coroutine>();
		[System.NonSerialized]
		public bool instafound = false;
		[System.NonSerialized]
		public TinyLabel Rank_TinyLabel = null;
		[System.NonSerialized]
		public Transform CmpHpBar_Transform = null;
		[System.NonSerialized]
		public Transform HpBar_Transform = null;
		[System.NonSerialized]
		public Transform BgBlack_Transform = null;
		[System.NonSerialized]
		public Transform Bg_Transform = null;
		[System.NonSerialized]
		public Transform BehindFill_Transform = null;
		[System.NonSerialized]
		public Transform Fill_Transform = null;
		[System.NonSerialized]
		public Transform GameObject_Transform = null;
		[System.NonSerialized]
		public Transform LevelBG_Transform = null;
		[System.NonSerialized]
		public Transform Rank_Transform = null;
		[System.NonSerialized]
		public Transform Selected_Transform = null;
		[System.NonSerialized]
		public UIAnimation Selected_UIAnimation = null;
		[System.NonSerialized]
		public UILabel Rank_UILabel = null;
		[System.NonSerialized]
		public UISprite BgBlack_UISprite = null;
		[System.NonSerialized]
		public UISprite Bg_UISprite = null;
		[System.NonSerialized]
		public UISprite BehindFill_UISprite = null;
		[System.NonSerialized]
		public UISprite Fill_UISprite = null;
		[System.NonSerialized]
		public UISprite LevelBG_UISprite = null;
		[System.NonSerialized]
		public UISprite Selected_UISprite = null;
		[System.NonSerialized]
		public UIWidget CmpHpBar_UIWidget = null;
		[System.NonSerialized]
		public UIWidget HpBar_UIWidget = null;
		const string CMP_NAME = "CmpHpBar";
		static GameObject prefab = null;
		private UnitAvatar _unit;
		/// <summary>
		/// Smoothing state for the fill behind, passed by reference to SmoothFillMatch so it
		/// carries over from one frame to the next.
		/// </summary>
		public float depleteBarV;
		public BarColors colors;
		public float lastHPPercent;
		/// <summary>
		/// Absolute health seen on the previous refresh, used to measure how much damage the latest
		/// refresh took.
		/// </summary>
		public float lastHp;
		public TinySprite effect;
		public ShakeParams shake;
		public GameDef gameDef;
		/// <summary>
		/// Sum of every frame time passed to RefreshBar; it drives the low-health color pulse.
		/// </summary>
		public float accumTime;
		/// <summary>
		/// Builds a name-to-component map of this object and assigns each field from the entry
		/// whose key matches the field name.
		/// </summary>
		private void Instafind()
		{
			Dictionary<string,Component> dictionary;
			InstaFinderUtils.Dic(gameObject,out dictionary);
			instafound = true;
			InstaFinderUtils.Set<TinyLabel>(ref this.Rank_TinyLabel,"Rank_TinyLabel",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.CmpHpBar_Transform,"CmpHpBar_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.HpBar_Transform,"HpBar_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.BgBlack_Transform,"BgBlack_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.Bg_Transform,"Bg_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.BehindFill_Transform,"BehindFill_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.Fill_Transform,"Fill_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.GameObject_Transform,"GameObject_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.LevelBG_Transform,"LevelBG_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.Rank_Transform,"Rank_Transform",dictionary);
			InstaFinderUtils.Set<Transform>(ref this.Selected_Transform,"Selected_Transform",dictionary);
			InstaFinderUtils.Set<UIAnimation>(ref this.Selected_UIAnimation,"Selected_UIAnimation",dictionary);
			InstaFinderUtils.Set<UILabel>(ref this.Rank_UILabel,"Rank_UILabel",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.BgBlack_UISprite,"BgBlack_UISprite",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.Bg_UISprite,"Bg_UISprite",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.BehindFill_UISprite,"BehindFill_UISprite",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.Fill_UISprite,"Fill_UISprite",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.LevelBG_UISprite,"LevelBG_UISprite",dictionary);
			InstaFinderUtils.Set<UISprite>(ref this.Selected_UISprite,"Selected_UISprite",dictionary);
			InstaFinderUtils.Set<UIWidget>(ref this.CmpHpBar_UIWidget,"CmpHpBar_UIWidget",dictionary);
			InstaFinderUtils.Set<UIWidget>(ref this.HpBar_UIWidget,"HpBar_UIWidget",dictionary);
		}
		
		public static CmpHpBar Spawn(Transform parent)
		{
			CmpHpBar newObj = TinyCmp.ObjFromPrefab<CmpHpBar>(ref prefab, CMP_NAME, parent);
			
			if(!newObj.instafound)
			{
				newObj.Instafind();
				newObj.effect = new TinySprite();
				newObj.effect.Init(newObj.Fill_UISprite);
				newObj.gameDef = ArenaStars.GameDefinition;
				newObj.shake = newObj.gameDef.onTroopHpBarShake;
			}
			
			// Runs on every spawn, new or reused: the selection marker is hidden and any leftover
			// highlight is cleared.
			newObj.Selected_Transform.SetActive(false);
			newObj.effect.highlightAmount = 0;
			newObj.effect.Apply();
			return newObj;
		}
		public override void Destroy()
		{
			// Running highlight coroutines are stopped before pooling so they no longer act on a
			// bar that will be handed out again.
			currentRoutines.RunFuncOnAll(x=>GAME.StopCR(ref x));
			currentRoutines.Clear();
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
			_unit = null;
			_tutorialUnit = null;
		}
		
		public void SetUnit(UnitAvatar unit)
		{
			_unit = unit;
			// Units of our team get ourTroopHpBarColors, and units of any other team get
			// theirTroopHpBarColors.
			colors = unit.TeamId == Game.instance.OurTeamId ? ArenaStars.GameDefinition.ourTroopHpBarColors : ArenaStars.GameDefinition.theirTroopHpBarColors;
			Fill_UISprite.fillDirection = UIBasicSprite.FillDirection.Horizontal;
			SetColors();
			// A zero-length tick draws the bar at once with the unit's current health, level and
			// position.
			Tick(0);
			lastHPPercent = _unit.healthPercent;
		}
		public void Tick(float dt)
		{
			if(_unit != null)
			{
				Rank_UILabel.text = _unit.Level.ToString();
			}
			RefreshBar(dt,_unit.healthPercent,ref lastHPPercent,_unit.lastHealth,_unit.Position,_unit.HpBarOffset,_unit.UnitDef.hpBarPerspectiveRatio);
		}
		private void RefreshBar(float dt, float hpPercent, ref float lastHPPercent, float hp,Vector3 unitPos,Vector2 hpBarOffset,float hpBarPerspectiveRatio)
		{
			GameDef gameDef = ArenaStars.GameDefinition;
			// A drop counts only when the previous percent was above zero, so a bar that was
			// already empty does not flash again.
			bool wasJustDamaged = lastHPPercent > 0 && lastHPPercent > hpPercent;
			lastHPPercent = hpPercent;
			accumTime += dt;
			// At full health the whole bar is hidden; any health below 100 percent shows it.
			HpBar_UIWidget.alpha = hpPercent < 1 ? 1 : 0;
			Fill_UISprite.fillAmount = hpPercent;
			// The front fill takes the new value at once, and the fill behind is matched to it
			// through SmoothFillMatch with the persisted depleteBarV.
			Fill_UISprite.SmoothFillMatch(BehindFill_UISprite,ref depleteBarV,gameDef.hpBarDepleteSmoothing);
			Vector3 position = TinyUI.WorldToUI(unitPos);
			// The vertical offset grows with the unit's depth: offset (0, 0.5), z 2 and ratio 0.1
			// give a y offset of 0.5 + 0.2 = 0.7.
			CmpHpBar_Transform.position = position.AddOffset(hpBarOffset.x,hpBarOffset.y+unitPos.z*hpBarPerspectiveRatio);
			// Healing gives zero here, so only health loss counts as damage.
			float damage = Mathf.Max(0,lastHp-hp);
			lastHp = hp;
			
			if(wasJustDamaged || damage > 0)
			{
				// Any running highlight is stopped before the new one starts, so repeated hits
				// restart it rather than stack.
				currentRoutines.RunFuncOnAll(x=>GAME.StopCR(ref x));
				currentRoutines.Clear();
				currentRoutines.Add(effect.Highlight(gameDef.onDamageHpBarHighlight));
				// Damage is scaled between the min and max shake thresholds: with min 10 and max
				// 50, a hit of 30 gives 0.5, 10 or less gives 0 and 50 or more gives 1.
				float shakeAmount = Mathf.Clamp01((damage - this.gameDef.minTroopDmgHpShake)/(this.gameDef.maxTroopDmgHpShake-this.gameDef.minTroopDmgHpShake));
				if(shakeAmount>0)
				{
					// Z rotation is reset before each shake so rotation left from an earlier shake
					// is not carried into the new one.
					CmpHpBar_Transform.localEulerAngles = CmpHpBar_Transform.localEulerAngles.SetZ(0);
					GAME.Shake(CmpHpBar_Transform,shake,shakeAmount);
					// The pop size is maxTroopHpBarBulge scaled by the same amount, over
					// troopHpBarBulgeTime.
					TinyCR.Pop(CmpHpBar_Transform,this.gameDef.troopHpBarBulgeTime,this.gameDef.maxTroopHpBarBulge*shakeAmount);
				}
			}
			if(hpPercent<=gameDef.hpLowGlowPercent)
			{
				// PingPong keeps the blend between 0 and 0.5, so the fill swings at most halfway
				// toward hpLowColor; accumTime times speed of 0.7 gives 0.3.
				var ping = Mathf.PingPong(accumTime*gameDef.hpLowPulseSpeed,0.5f);
				// The fill's current alpha is kept so the pulse does not change its transparency.
				Fill_UISprite.color = Color.Lerp(colors.fill,gameDef.hpLowColor,ping).SetAlpha(Fill_UISprite.alpha);
			}
			else
			{
				Fill_UISprite.color = colors.fill;
			}
		}
		public void SetColors()
		{
			Fill_UISprite.color = colors.fill;
			BehindFill_UISprite.color = colors.behindFill;
			Bg_UISprite.color = colors.bg;
		}
		private TutorialUnit _tutorialUnit;
		/// <summary>
		/// Assigns five consecutive depths back to front and advances the caller's counter by five:
		/// starting at 10, Bg gets 10, BehindFill 11, Fill 12, LevelBG 13, Rank 14, and the counter
		/// ends at 15.
		/// </summary>
		public void SetHpBarDepth(ref int currentDepth)
		{
			Bg_UISprite.depth = currentDepth;
			currentDepth++;
			BehindFill_UISprite.depth = currentDepth;
			currentDepth++;
			Fill_UISprite.depth = currentDepth;
			currentDepth++;
			LevelBG_UISprite.depth = currentDepth;
			currentDepth++;
			Rank_UILabel.depth = currentDepth;
			currentDepth++;
		}
		public void SetTutorialUnit(TutorialUnit tu)
		{
			_tutorialUnit = tu;
			// Tutorial units always use the other team's colors and show no level.
			colors = (ArenaStars.GameDefinition.theirTroopHpBarColors);
			Fill_UISprite.fillDirection = UIBasicSprite.FillDirection.Horizontal;
			SetColors();
			TickTutorial(0);
			lastHPPercent = _tutorialUnit.hpPercent;
			Rank_UILabel.text = string.Empty;
		}
		public void TickTutorial(float dt)
		{
			if(_tutorialUnit != null)
			{
				// Uses the tutorial unit's own lastHpPercent as the previous-percent slot, a fixed
				// offset of 0.4 up and no depth-based shift.
				RefreshBar(dt,_tutorialUnit.hpPercent,ref _tutorialUnit.lastHpPercent,_tutorialUnit.health,_tutorialUnit.transform.position,new Vector2(0,0.4f),0);
			}
		}
	}
}
