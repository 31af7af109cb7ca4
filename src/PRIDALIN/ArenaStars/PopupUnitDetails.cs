/*
 * Shows and upgrades one card. SetContent takes a PopupUnitDetailsRequest, keeps its card and
 * calls Refresh. Refresh reads the current and next level progressions, fills the labels and the
 * progress bar, and hides the upgrade button at max level. TryUpgrade checks the in-flight flag,
 * the copies and the currency, snapshots the card's level, count and progressions, and calls
 * PlayerDataMediator.UpgradeCard. OnUpgraded then closes the popup, builds the stat increases from
 * that snapshot and shows ScreenLevelUp with the request's callback as its close action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A card's details: name, rarity, level, the copies collected against the copies the next
	/// level needs, and its attributes now and at the next level. The upgrade button spends the
	/// level's soft currency cost through the server; on success the popup closes and the level-up
	/// screen plays over the card's unit in the diorama, after which the request's
	/// onLevelUpCallback runs.
	/// </summary>
	public class PopupUnitDetails : UIBase
	{
		#region instafind
		[System.NonSerialized] public PopupUnitDetails PopupUnitDetails_PopupUnitDetails;
		[System.NonSerialized] public Transform PopupUnitDetails_Transform;
		[System.NonSerialized] public UIPanel PopupUnitDetails_UIPanel;
		[System.NonSerialized] public TinyButton Dim_TinyButton;
		[System.NonSerialized] public TinyButton exitButton_TinyButton;
		[System.NonSerialized] public Transform Main_Transform;
		[System.NonSerialized] public UIWidget Main_UIWidget;
		[System.NonSerialized] public UILabel Name_UILabel;
		[System.NonSerialized] public UILabel Rarity_UILabel;
		[System.NonSerialized] public UILabel Level_UILabel;
		[System.NonSerialized] public UISprite Icon_UISprite;
		[System.NonSerialized] public UILabel Progress_UILabel;
		[System.NonSerialized] public UISprite ProgressFill_UISprite;
		[System.NonSerialized] public UILabel Health_UILabel;
		[System.NonSerialized] public UILabel Power_UILabel;
		[System.NonSerialized] public UILabel Speed_UILabel;
		[System.NonSerialized] public UILabel Defense_UILabel;
		[System.NonSerialized] public Transform UpgradeButton_Transform;
		[System.NonSerialized] public TinyButton UpgradeButton_TinyButton;
		[System.NonSerialized] public UILabel UpgradeButtonLabel_UILabel;
		[System.NonSerialized] public UILabel UpgradeCost_UILabel;
		#endregion

		/// <summary>
		/// The request passed to SetContent; its card, sceneProp and callbacks are read again when
		/// the upgrade answers.
		/// </summary>
		PopupUnitDetailsRequest _request;
		CardInst _card;
		/// <summary>
		/// Progression for the card's current level: amount is the copies needed to upgrade, and
		/// cost is the soft currency the upgrade takes.
		/// </summary>
		UnitLevelRarityProgression _currentProgression;
		/// <summary>
		/// Null when the card is at max level.
		/// </summary>
		UnitLevelRarityProgression _nextProgression;
		bool _maxed;
		/// <summary>
		/// True from the server request until its answer, so repeated taps send only one request.
		/// </summary>
		bool _upgrading;

		public void Awake()
		{
			Dictionary<string, Component> d;
			InstaFinderUtils.Dic(gameObject, out d);
			InstaFinderUtils.Set(ref PopupUnitDetails_PopupUnitDetails, "PopupUnitDetails_PopupUnitDetails", d);
			InstaFinderUtils.Set(ref PopupUnitDetails_Transform, "PopupUnitDetails_Transform", d);
			InstaFinderUtils.Set(ref PopupUnitDetails_UIPanel, "PopupUnitDetails_UIPanel", d);
			InstaFinderUtils.Set(ref Dim_TinyButton, "Dim_TinyButton", d);
			InstaFinderUtils.Set(ref exitButton_TinyButton, "exitButton_TinyButton", d);
			InstaFinderUtils.Set(ref Main_Transform, "Main_Transform", d);
			InstaFinderUtils.Set(ref Main_UIWidget, "Main_UIWidget", d);
			InstaFinderUtils.Set(ref Name_UILabel, "Name_UILabel", d);
			InstaFinderUtils.Set(ref Rarity_UILabel, "Rarity_UILabel", d);
			InstaFinderUtils.Set(ref Level_UILabel, "Level_UILabel", d);
			InstaFinderUtils.Set(ref Icon_UISprite, "Icon_UISprite", d);
			InstaFinderUtils.Set(ref Progress_UILabel, "Progress_UILabel", d);
			InstaFinderUtils.Set(ref ProgressFill_UISprite, "ProgressFill_UISprite", d);
			InstaFinderUtils.Set(ref Health_UILabel, "Health_UILabel", d);
			InstaFinderUtils.Set(ref Power_UILabel, "Power_UILabel", d);
			InstaFinderUtils.Set(ref Speed_UILabel, "Speed_UILabel", d);
			InstaFinderUtils.Set(ref Defense_UILabel, "Defense_UILabel", d);
			InstaFinderUtils.Set(ref UpgradeButton_Transform, "UpgradeButton_Transform", d);
			InstaFinderUtils.Set(ref UpgradeButton_TinyButton, "UpgradeButton_TinyButton", d);
			InstaFinderUtils.Set(ref UpgradeButtonLabel_UILabel, "UpgradeButtonLabel_UILabel", d);
			InstaFinderUtils.Set(ref UpgradeCost_UILabel, "UpgradeCost_UILabel", d);

			// A tap outside the card closes it like the exit button.
			Dim_TinyButton.clickCallback = Close;
			exitButton_TinyButton.clickCallback = Close;
			UpgradeButton_TinyButton.clickCallback = TryUpgrade;
		}

		/// <summary>
		/// content must be a PopupUnitDetailsRequest; its card is read at once.
		/// </summary>
		public override void SetContent(object content = null)
		{
			base.SetContent(content);
			_request = content as PopupUnitDetailsRequest;
			_card = _request.card;
			// Cleared so that a reused popup accepts the upgrade tap again.
			_upgrading = false;
			Refresh();
		}

		void Refresh()
		{
			CardDef def = _card.CardDef;
			bool ignore;
			int countIfUpgraded;
			// The copy count from MaxLevel is not used here.
			_maxed = _card.MaxLevel(out countIfUpgraded);
			_currentProgression = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(_card.level, def.rarity, out ignore);
			_nextProgression = _maxed ? null : DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(_card.level + 1, def.rarity, out ignore);

			Name_UILabel.text = def.Name;
			Rarity_UILabel.text = def.rarity.LocalizedName();
			Level_UILabel.text = TinyLoc.GetText("generic_level").Replace("{LEVEL}", _card.level.ToString());
			Icon_UISprite.spriteName = def.IconName;

			// With no progression, the needed count is 0.
			int needed = _currentProgression != null ? _currentProgression.amount : 0;
			// Example: 7 copies of 10 needed show "7/10" and fill the bar to 0.7; at max level
			// only the count shows and the bar is full.
			Progress_UILabel.text = _maxed ? _card.progress.ToString() : _card.progress + "/" + needed;
			// A needed count of 0 or less also gives a full bar and keeps the division from
			// running.
			ProgressFill_UISprite.fillAmount = _maxed || needed <= 0 ? 1f : (float)_card.progress / needed;

			UnitDef unit = def.TypeDef;
			Health_UILabel.text = AttribText(unit, Attrib.Health, 0);
			Power_UILabel.text = AttribText(unit, Attrib.Power, 0);
			Speed_UILabel.text = AttribText(unit, Attrib.Speed, 1);
			Defense_UILabel.text = AttribText(unit, Attrib.SpeedRandomOffset, 0);

			UpgradeButtonLabel_UILabel.text = TinyLoc.GetText("ui_common_upgrade");
			UpgradeCost_UILabel.text = _currentProgression != null ? _currentProgression.cost.ToString() : string.Empty;
			// The button hides at max level; CanUpgrade still checks for it.
			UpgradeButton_Transform.SetActive(!_maxed);
		}

		/// <summary>The value now, and at the next level after an arrow when there is one.</summary>
		string AttribText(UnitDef unit, Attrib attrib, int decimals)
		{
			if (unit == null)
				return string.Empty;
			// Example with decimals 1: values of 2.46 at this level and 2.71 at the next give "2.5
			// > 2.7"; at max level only "2.5" shows.
			string format = "F" + decimals;
			string now = unit.GetAttribVal(attrib, _card.level).ToString(format);
			if (_maxed)
				return now;
			return now + " > " + unit.GetAttribVal(attrib, _card.level + 1).ToString(format);
		}

		bool CanUpgrade()
		{
			// Ready only below max level, with a progression, and with at least as many copies as
			// it needs: 10 of 10 passes, 9 of 10 does not.
			return !_maxed && _currentProgression != null && _card.progress >= _currentProgression.amount;
		}

		/// <summary>
		/// Too few copies: nothing but the negative click. Too little soft currency: the not-enough
		/// popup. Otherwise the server is asked, once, until it answers.
		/// </summary>
		void TryUpgrade()
		{
			if (_upgrading)
				return;
			if (!CanUpgrade())
			{
				Game.PlaySound(eSoundFXType.UI_Click_Negative);
				return;
			}
			// The copies are enough at this point; if currency is short, this popup closes before
			// the not-enough popup opens.
			if (PlayerManager.SoftCurrency < _currentProgression.cost)
			{
				Close();
				GAME.ShowNotEnoughSoftCurrency();
				return;
			}
			_upgrading = true;
			// onLevelUpStart runs before the server is asked.
			_request.onLevelUpStart.SafeInvoke();
			// The level, count and both progressions are captured now and passed into the response
			// lambda, so OnUpgraded shows the change from these values rather than from the card
			// as it reads after the answer.
			int fromLevel = _card.level;
			int fromCount = _card.progress;
			UnitLevelRarityProgression fromProgression = _currentProgression;
			UnitLevelRarityProgression toProgression = _nextProgression;
			UnitDef unit = _card.CardDef.TypeDef;
			PlayerDataMediator.UpgradeCard(_card, response => OnUpgraded(response, fromLevel, fromCount, fromProgression, toProgression, unit));
		}

		void OnUpgraded(UpgradeCardResponse response, int fromLevel, int fromCount, UnitLevelRarityProgression fromProgression, UnitLevelRarityProgression toProgression, UnitDef unit)
		{
			_upgrading = false;
			// The card is looked up again by def id in the player's cards; only when that lookup
			// gives null is the response's card used.
			CardInst card = PlayerManager.cards.GetInst(_card.cardDefId) ?? response.card;
			// Read before Close and handed to the level-up screen as its onClose.
			Action onLevelUp = _request.onLevelUpCallback;
			Close();

			var stats = new List<StatIncreaseContent>();
			// Without a unit def, the level-up screen gets no stat rows.
			if (unit != null)
			{
				// Each row compares fromLevel with fromLevel + 1, so exactly one level's increase
				// is shown.
				stats.Add(Stat("ui_attribute_name_0", "UnitInfo_Health_Icon", unit, Attrib.Health, fromLevel, 0));
				stats.Add(Stat("ui_attribute_name_2", "UnitInfo_Power_Icon", unit, Attrib.Power, fromLevel, 0));
				stats.Add(Stat("ui_attribute_name_1", "UnitInfo_Speed_Icon", unit, Attrib.Speed, fromLevel, 1));
				stats.Add(Stat("ui_attribute_name_13", "UnitInfo_Defense_Icon", unit, Attrib.SpeedRandomOffset, fromLevel, 0));
			}
			SceneProp prop = _request.sceneProp;
			if (prop != null)
			{
				// The scene prop is given the upgraded card before the level-up screen focuses on
				// it.
				prop.SetContent(card);
			}
			// With no prop, autoShowDontFocus is set and the bounds stay empty; with a prop, the
			// bounds sit at its position moved by the main screen's offset, using the main
			// screen's size.
			TinyUI.Show<ScreenLevelUp>(false, true, new LevelUpContent()
			{
				cardInst = card,
				cheerAnimSequence = new eSpineAnimationType[] { eSpineAnimationType.Victory, eSpineAnimationType.Attack },
				currentLevel = fromLevel,
				finalLevel = card.level,
				autoShowDontFocus = prop == null,
				boundsToFocusOn = prop != null ? new Bounds(prop.transform.position.AddOffset(ScreenMain.instance.princessBoundsOffset), ScreenMain.instance.princessBoundsSize) : new Bounds(),
				currentCardCount = fromCount,
				finalCardCount = card.progress,
				maxCardCount = fromProgression != null ? fromProgression.amount : 0,
				nextCardCount = toProgression != null ? toProgression.amount : 0,
				maxed = card.NextLevelIsMax(),
				propToFocusOn = prop,
				statsIncreased = stats.ToArray(),
				onClose = onLevelUp
			});
		}

		StatIncreaseContent Stat(string nameToken, string icon, UnitDef unit, Attrib attrib, int fromLevel, int decimals)
		{
			// positive is always true, whatever the two values are.
			return new StatIncreaseContent()
			{
				statName = TinyLoc.GetText(nameToken),
				statIcon = icon,
				currentAmount = unit.GetAttribVal(attrib, fromLevel),
				finalValue = unit.GetAttribVal(attrib, fromLevel + 1),
				positive = true,
				decimalPoints = decimals
			};
		}

		public override IEnumerator TransInCR()
		{
			// Only the main widget fades; the window does not move.
			yield return FadeInCR(Main_UIWidget);
		}

		public override IEnumerator TransOutCR()
		{
			yield return FadeOutCR(Main_UIWidget);
		}
	}
}
