/*
 * Runs a card's level-up screen. SetContent fills every label from the LevelUpContent with the old
 * values, and Init frames and cheers the unit, then starts SequenceCR. SequenceCR waits statDelay
 * and turns the level over, then eases the card count and up to four attribute rows to their final
 * values over countTime. Finish puts every number at its end state exactly once. Tapped calls
 * Finish early on the first tap and closes on the next, and OnClosed hands control back through
 * the content's onClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Plays a card's level-up over the diorama: the camera frames the unit, which cheers; the
	/// level goes from the old to the new one, the card count counts down to what is left and each
	/// attribute counts up to its new value. A tap during the sequence skips to its end; a tap after
	/// it closes the screen, and onClose of the content runs once it has closed.
	/// </summary>
	public class ScreenLevelUp : UIBase
	{
		/// <summary>The number of attribute rows the screen holds.</summary>
		public const int STAT_ROWS = 4;

		#region instafind
		/// <summary>
		/// Filled in Awake, each looked up under its own field name in the screen's component
		/// dictionary.
		/// </summary>
		[System.NonSerialized] public ScreenLevelUp ScreenLevelUp_ScreenLevelUp;
		[System.NonSerialized] public Transform ScreenLevelUp_Transform;
		[System.NonSerialized] public UIPanel ScreenLevelUp_UIPanel;
		[System.NonSerialized] public TinyButton TapArea_TinyButton;
		[System.NonSerialized] public Transform Main_Transform;
		[System.NonSerialized] public UIWidget Main_UIWidget;
		[System.NonSerialized] public UILabel Title_UILabel;
		[System.NonSerialized] public UILabel Name_UILabel;
		[System.NonSerialized] public Transform LevelLabel_Transform;
		[System.NonSerialized] public UILabel LevelLabel_UILabel;
		[System.NonSerialized] public UILabel CardCount_UILabel;
		[System.NonSerialized] public UISprite CardCountFill_UISprite;
		[System.NonSerialized] public Transform Stat0_Transform;
		[System.NonSerialized] public UILabel Stat0Name_UILabel;
		[System.NonSerialized] public UILabel Stat0Value_UILabel;
		[System.NonSerialized] public UISprite Stat0Icon_UISprite;
		[System.NonSerialized] public Transform Stat1_Transform;
		[System.NonSerialized] public UILabel Stat1Name_UILabel;
		[System.NonSerialized] public UILabel Stat1Value_UILabel;
		[System.NonSerialized] public UISprite Stat1Icon_UISprite;
		[System.NonSerialized] public Transform Stat2_Transform;
		[System.NonSerialized] public UILabel Stat2Name_UILabel;
		[System.NonSerialized] public UILabel Stat2Value_UILabel;
		[System.NonSerialized] public UISprite Stat2Icon_UISprite;
		[System.NonSerialized] public Transform Stat3_Transform;
		[System.NonSerialized] public UILabel Stat3Name_UILabel;
		[System.NonSerialized] public UILabel Stat3Value_UILabel;
		[System.NonSerialized] public UISprite Stat3Icon_UISprite;
		[System.NonSerialized] public UILabel TapToContinue_UILabel;
		#endregion

		/// <summary>True from the start of a level-up until its numbers have all arrived.</summary>
		public static bool inLevelUpSequence;

		/// <summary>
		/// Seconds the counting takes. This and statDelay both run on unscaled time, so a time
		/// scale of 0 does not stall the screen.
		/// </summary>
		public float countTime = 1f;
		public float statDelay = 0.15f;

		LevelUpContent _content;
		Transform[] _statRows;
		UILabel[] _statNames;
		UILabel[] _statValues;
		UISprite[] _statIcons;
		Coroutine _sequenceCR;
		/// <summary>
		/// _skip ends any running wait or count loop; _finished makes Finish run once and turns
		/// later taps into Close.
		/// </summary>
		bool _skip;
		bool _finished;

		public void Awake()
		{
			Dictionary<string, Component> d;
			InstaFinderUtils.Dic(gameObject, out d);
			InstaFinderUtils.Set(ref ScreenLevelUp_ScreenLevelUp, "ScreenLevelUp_ScreenLevelUp", d);
			InstaFinderUtils.Set(ref ScreenLevelUp_Transform, "ScreenLevelUp_Transform", d);
			InstaFinderUtils.Set(ref ScreenLevelUp_UIPanel, "ScreenLevelUp_UIPanel", d);
			InstaFinderUtils.Set(ref TapArea_TinyButton, "TapArea_TinyButton", d);
			InstaFinderUtils.Set(ref Main_Transform, "Main_Transform", d);
			InstaFinderUtils.Set(ref Main_UIWidget, "Main_UIWidget", d);
			InstaFinderUtils.Set(ref Title_UILabel, "Title_UILabel", d);
			InstaFinderUtils.Set(ref Name_UILabel, "Name_UILabel", d);
			InstaFinderUtils.Set(ref LevelLabel_Transform, "LevelLabel_Transform", d);
			InstaFinderUtils.Set(ref LevelLabel_UILabel, "LevelLabel_UILabel", d);
			InstaFinderUtils.Set(ref CardCount_UILabel, "CardCount_UILabel", d);
			InstaFinderUtils.Set(ref CardCountFill_UISprite, "CardCountFill_UISprite", d);
			InstaFinderUtils.Set(ref Stat0_Transform, "Stat0_Transform", d);
			InstaFinderUtils.Set(ref Stat0Name_UILabel, "Stat0Name_UILabel", d);
			InstaFinderUtils.Set(ref Stat0Value_UILabel, "Stat0Value_UILabel", d);
			InstaFinderUtils.Set(ref Stat0Icon_UISprite, "Stat0Icon_UISprite", d);
			InstaFinderUtils.Set(ref Stat1_Transform, "Stat1_Transform", d);
			InstaFinderUtils.Set(ref Stat1Name_UILabel, "Stat1Name_UILabel", d);
			InstaFinderUtils.Set(ref Stat1Value_UILabel, "Stat1Value_UILabel", d);
			InstaFinderUtils.Set(ref Stat1Icon_UISprite, "Stat1Icon_UISprite", d);
			InstaFinderUtils.Set(ref Stat2_Transform, "Stat2_Transform", d);
			InstaFinderUtils.Set(ref Stat2Name_UILabel, "Stat2Name_UILabel", d);
			InstaFinderUtils.Set(ref Stat2Value_UILabel, "Stat2Value_UILabel", d);
			InstaFinderUtils.Set(ref Stat2Icon_UISprite, "Stat2Icon_UISprite", d);
			InstaFinderUtils.Set(ref Stat3_Transform, "Stat3_Transform", d);
			InstaFinderUtils.Set(ref Stat3Name_UILabel, "Stat3Name_UILabel", d);
			InstaFinderUtils.Set(ref Stat3Value_UILabel, "Stat3Value_UILabel", d);
			InstaFinderUtils.Set(ref Stat3Icon_UISprite, "Stat3Icon_UISprite", d);
			InstaFinderUtils.Set(ref TapToContinue_UILabel, "TapToContinue_UILabel", d);

			// Each array is in row order, so stat i of the content always lands in row i.
			_statRows = new Transform[] { Stat0_Transform, Stat1_Transform, Stat2_Transform, Stat3_Transform };
			_statNames = new UILabel[] { Stat0Name_UILabel, Stat1Name_UILabel, Stat2Name_UILabel, Stat3Name_UILabel };
			_statValues = new UILabel[] { Stat0Value_UILabel, Stat1Value_UILabel, Stat2Value_UILabel, Stat3Value_UILabel };
			_statIcons = new UISprite[] { Stat0Icon_UISprite, Stat1Icon_UISprite, Stat2Icon_UISprite, Stat3Icon_UISprite };
			// Taps on the full-screen area either skip the sequence or close the screen, depending
			// on _finished.
			TapArea_TinyButton.clickCallback = Tapped;
		}

		public override void SetContent(object content = null)
		{
			base.SetContent(content);
			_content = content as LevelUpContent;
			_skip = false;
			_finished = false;

			CardInst card = _content.cardInst;
			Name_UILabel.text = card != null ? card.Name : string.Empty;
			// The title already shows the final level while the level label starts at the old one;
			// SequenceCR turns the label over later.
			Title_UILabel.text = LevelText(_content.finalLevel);
			LevelLabel_UILabel.text = LevelText(_content.currentLevel);
			SetCardCount(_content.currentCardCount, _content.maxCardCount);
			// Stays hidden until Finish, so the prompt appears only once a tap will close.
			TapToContinue_UILabel.alpha = 0f;

			// A null list counts as no stats. Rows past its length are hidden, and stats past the
			// fourth are never shown.
			StatIncreaseContent[] stats = _content.statsIncreased ?? new StatIncreaseContent[0];
			for (int i = 0; i < STAT_ROWS; i++)
			{
				bool used = i < stats.Length;
				_statRows[i].SetActive(used);
				if (!used)
					continue;
				_statNames[i].text = stats[i].statName;
				_statIcons[i].spriteName = stats[i].statIcon;
				_statValues[i].text = StatText(stats[i], stats[i].currentAmount);
			}
		}

		public override void Init()
		{
			base.Init();
			// Cleared again by Finish or OnClosed, whichever comes first.
			inLevelUpSequence = true;
			GAME.ShowOverlayBits(OverlayElementType.None);
			// Framing is skipped when autoShowDontFocus is set or there is no management camera.
			// The cheer plays only with a prop and a non-empty sequence.
			if (!_content.autoShowDontFocus && ScreenMain.managementCamera != null)
			{
				ScreenMain.managementCamera.CenterOnBounds(_content.boundsToFocusOn);
			}
			if (_content.propToFocusOn != null && _content.cheerAnimSequence != null && _content.cheerAnimSequence.Length > 0)
			{
				_content.propToFocusOn.PlayAnimSequence(_content.cheerAnimSequence);
			}
			Game.PlaySound(eSoundFXType.UI_LevelupFanfare);
			_sequenceCR = StartCoroutine(SequenceCR());
		}

		string LevelText(int level)
		{
			return TinyLoc.GetText("generic_level").Replace("{LEVEL}", level.ToString());
		}

		void SetCardCount(int count, int max)
		{
			// When maxed, the label shows the final level text instead of a count. Otherwise 30 of
			// 50 reads "30/50" with the fill at 0.6, and a max of 0 gives a full bar.
			CardCount_UILabel.text = _content.maxed ? TinyLoc.GetText("generic_level").Replace("{LEVEL}", _content.finalLevel.ToString()) : count + "/" + max;
			CardCountFill_UISprite.fillAmount = max > 0 ? (float)count / max : 1f;
		}

		static string StatText(StatIncreaseContent stat, float value)
		{
			// Decimal places come from the stat, floored at 0: with 1 place 12.345 reads "12.3",
			// and a negative setting shows no decimals.
			return value.ToString("F" + Mathf.Max(0, stat.decimalPoints));
		}

		/// <summary>The level turns over, then the card count and the attributes count to their new values.</summary>
		IEnumerator SequenceCR()
		{
			// The wait ends early if a tap sets _skip.
			yield return Wait(statDelay);
			LevelLabel_UILabel.text = LevelText(_content.finalLevel);
			TinyCR.Pop(LevelLabel_Transform, 0.1f, 0.3f);
			Game.PlaySound(eSoundFXType.LevelupBurst);

			StatIncreaseContent[] stats = _content.statsIncreased ?? new StatIncreaseContent[0];
			float time = 0f;
			while (time < countTime && !_skip)
			{
				time += Time.unscaledDeltaTime;
				float p = Mathf.Clamp01(time / countTime);
				// Example: counting from 10 to 40 over 1 second, half a second in p is 0.5 and the
				// label reads "25/max".
				SetCardCount(Mathf.RoundToInt(Mathf.Lerp(_content.currentCardCount, _content.finalCardCount, p)), _content.maxCardCount);
				for (int i = 0; i < stats.Length && i < STAT_ROWS; i++)
				{
					_statValues[i].text = StatText(stats[i], Mathf.Lerp(stats[i].currentAmount, stats[i].finalValue, p));
				}
				yield return null;
			}
			// Reached both when the count runs its full time and when _skip breaks the loop.
			Finish();
		}

		IEnumerator Wait(float seconds)
		{
			float time = 0f;
			while (time < seconds && !_skip)
			{
				time += Time.unscaledDeltaTime;
				yield return null;
			}
		}

		/// <summary>Every number at its new value; the card count now against the next level's need.</summary>
		void Finish()
		{
			// Both the coroutine's end and a tap can get here; the guard keeps the sound and label
			// changes to one run.
			if (_finished)
				return;
			_finished = true;
			_sequenceCR = null;
			LevelLabel_UILabel.text = LevelText(_content.finalLevel);
			// From here the count is shown against the next level's need. When maxed, the max is
			// 0, so the bar is full.
			SetCardCount(_content.finalCardCount, _content.maxed ? 0 : _content.nextCardCount);
			StatIncreaseContent[] stats = _content.statsIncreased ?? new StatIncreaseContent[0];
			for (int i = 0; i < stats.Length && i < STAT_ROWS; i++)
			{
				_statValues[i].text = StatText(stats[i], stats[i].finalValue);
			}
			Game.PlaySound(eSoundFXType.StatFinalTicker);
			TapToContinue_UILabel.alpha = 1f;
			inLevelUpSequence = false;
		}

		void Tapped()
		{
			// A first tap before the end stops the counting and jumps to the final values; only a
			// later tap closes.
			if (!_finished)
			{
				_skip = true;
				if (_sequenceCR != null)
				{
					StopCoroutine(_sequenceCR);
				}
				Finish();
				return;
			}
			Close();
		}

		public override IEnumerator TransInCR()
		{
			yield return FadeInCR(Main_UIWidget);
		}

		public override IEnumerator TransOutCR()
		{
			yield return FadeOutCR(Main_UIWidget);
		}

		public override void OnClosed()
		{
			base.OnClosed();
			// Reset here too, since the screen can close without Finish having run.
			inLevelUpSequence = false;
			if (_content != null && _content.onClose != null)
			{
				Action onClose = _content.onClose;
				// _content is cleared before the callback runs, so a second OnClosed finds nothing
				// to call.
				_content = null;
				onClose();
			}
		}
	}
}
