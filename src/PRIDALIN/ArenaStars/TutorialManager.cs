using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Runs the new player's tutorials: the scripted first battle and the first chest opening. The
	/// server hands out a tracking id for the tutorial (game/startTutorial); each step reached is
	/// logged against it.
	/// </summary>
	public class TutorialManager
	{
		[Serializable]
		public class StartTutorialRequest : BaseServerRequest
		{
		}

		[Serializable]
		public class StartTutorialResponse
		{
			public long tutorialId;
		}

		public static TutorialManager Instance;

		static bool _inScriptedBattle;
		static bool _inFirstChestOpen;
		static long _trackingId = -1;

		public readonly List<string> steps = new List<string>();
		private float _time;

		public static bool InScriptedBattle { get { return _inScriptedBattle; } }
		public static bool InFirstChestOpen { get { return _inFirstChestOpen; } }
		public static long TrackingId { get { return _trackingId; } }

		public static void SetTutorialTrackingId(long id)
		{
			_trackingId = id;
		}

		public static void StartScriptedBattle()
		{
			_inScriptedBattle = true;
			Instance = new TutorialManager();
			UpdateScriptedBattleStep("scripted battle started");
			MonoBehaviorUtility.StartCR(ScriptedBattleCR());
		}

		/// <summary>
		/// The new player's first steps: the guide's greeting, then the name entry that creates the
		/// account, then the main screen.
		/// </summary>
		static IEnumerator ScriptedBattleCR()
		{
			var greeting = new List<DialogData> { new DialogData("tutorial_intro_0"), new DialogData("tutorial_intro_1") };
			yield return WaitForDialogCR(greeting, false);
			UpdateScriptedBattleStep("greeting read");

			var naming = new List<DialogData> { new DialogData("tutorial_name_0") };
			yield return WaitForDialogCR(naming, true);
			UpdateScriptedBattleStep("account created");

			EndTutorials();
			ArenaStars.instance.ShowMainScreen(eMainSelectionType.Home);
		}

		public static void StartFirstChestOpening()
		{
			_inFirstChestOpen = true;
			if (Instance == null)
			{
				Instance = new TutorialManager();
			}
		}

		/// <summary>
		/// Records a step of the scripted battle (only while one runs), with the time since it
		/// began.
		/// </summary>
		public static void UpdateScriptedBattleStep(string step)
		{
			if (!_inScriptedBattle || Instance == null)
			{
				return;
			}
			string entry = Instance._time.ToString("0.00") + "s " + step;
			Instance.steps.Add(entry);
			Debug.Log("[Tutorial " + _trackingId + "] " + entry);
		}

		public static void EndTutorials()
		{
			_inScriptedBattle = false;
			_inFirstChestOpen = false;
			Instance = null;
		}

		public void Tick(float dt)
		{
			_time += dt;
		}

		/// <summary>
		/// Shows the tutorial dialogue with the given lines and waits until it is closed.
		/// </summary>
		public static IEnumerator WaitForDialogCR(List<DialogData> dialog, bool waitForNewAccount)
		{
			PopupTutorialDialogContent content = new PopupTutorialDialogContent()
			{
				dialog = dialog,
				waitForNewAccount = waitForNewAccount,
				tutorialTrackingId = _trackingId
			};
			TinyUI.Show<PopupTutorialDialog>(false, true, content);
			yield return null;
			while (TinyUI.IsShowingUI<PopupTutorialDialog>())
			{
				yield return null;
			}
		}
	}
}
