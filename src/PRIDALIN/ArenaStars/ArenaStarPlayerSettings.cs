/*
 * Holds the player's saved preferences and pushes them into the audio and localization systems.
 * ApplySettings turns each sound toggle into full or zero volume, then re-applies the stored
 * language through ChangeLanguage. ChangeLanguage keeps the field and TinyLoc in step. TipData
 * carries a tier and a stack of tip strings alongside.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace PRIDALIN.ArenaStars
{
	[Serializable]
	public class ArenaStarPlayerSettings
	{
		public bool musicEnabled;
		public bool soundEnabled;
		public bool preferLeftSide;
		public bool enableTapFx;
		public bool enableShowPing;
		public bool notificationsDisabled;
		public eTinyLocLanguage language;
		public bool initialLanguageSelected;
		public TipData tipData;

		/// <summary>
		/// enableShowPing is not assigned here, so it starts false while the other visual toggles
		/// start true.
		/// </summary>
		public ArenaStarPlayerSettings()
		{
			musicEnabled = true;
			soundEnabled = true;
			preferLeftSide = true;
			enableTapFx = true;
			notificationsDisabled = false;
			language = eTinyLocLanguage.English;
			initialLanguageSelected = false;
			tipData = new TipData();
		}

		public void ApplySettings()
		{
			TinyAudio.SFXVolume = soundEnabled ? 1.0f : 0.0f;
			TinyAudio.MusicVolume = musicEnabled ? 1.0f : 0.0f;
			ChangeLanguage(language);
		}

		public void ChangeLanguage(eTinyLocLanguage newLanguage)
		{
			language = newLanguage;
			TinyLoc.ChangeLanguage(newLanguage);
		}
	}

	[Serializable]
	public class TipData
	{
		public int currentPlayerTier;
		public Stack<string> currentTips = new Stack<string>();

		public TipData()
		{
			
		}
	}
}
