using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A target dummy of the scripted tutorial: it has health and a health bar and takes the hits
	/// the tutorial deals it, without a server behind it.
	/// </summary>
	public class TutorialUnit : MonoBehaviour
	{
		public float maxHealth = 100f;
		public float health;
		/// <summary>
		/// The health bar's last shown percent; the bar keeps it here.
		/// </summary>
		public float lastHpPercent;

		private CmpHpBar _hpBar;

		public float hpPercent
		{
			get { return maxHealth > 0f ? Mathf.Clamp01(health / maxHealth) : 0f; }
		}

		public void SetContent(float startHealth)
		{
			maxHealth = startHealth;
			health = startHealth;
			if (_hpBar == null)
			{
				_hpBar = CmpHpBar.Spawn(TinyUI.uiOverlayT);
			}
			_hpBar.SetTutorialUnit(this);
		}

		public void TakeDamage(float amount)
		{
			health = Mathf.Max(0f, health - amount);
		}

		void Update()
		{
			if (_hpBar != null)
			{
				_hpBar.TickTutorial(Time.deltaTime);
			}
		}

		void OnDisable()
		{
			if (_hpBar != null)
			{
				_hpBar.Destroy();
				_hpBar = null;
			}
		}
	}
}
