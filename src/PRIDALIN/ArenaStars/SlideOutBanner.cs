using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A banner that slides down from the top of the overlay to warn of a coming event (maintenance,
	/// a new version) with the time left until it starts. It comes down once when a start time is
	/// set and again as the time left passes each warning interval; a tap on its background sends
	/// it back up.
	/// </summary>
	public class SlideOutBanner
	{
		/// <summary>Seconds before the start at which the banner comes down again.</summary>
		public List<int> warningIntervals;
		public float hiddenY;
		public float showingY;
		public bool shownInitial;
		public Dictionary<int, bool> shownTimeWarnings;
		public Coroutine coroutine;
		public TinyButton backgroundButton;
		public Transform containerTransform;
		public UILabel label;
		/// <summary>The message's text key; {VALUE} in it becomes the time left.</summary>
		public string localizationToken;

		/// <summary>Unix time the event starts at; -1 for none.</summary>
		int _startTime = -1;
		bool _showing;

		public void Initialize()
		{
			backgroundButton.clickCallback = Hide;
			containerTransform.SetLocalY(hiddenY);
			containerTransform.SetActive(false);
		}

		/// <summary>Sets the event's start (unix seconds), or none with a value of zero or less; a new start time starts the warnings over.</summary>
		public void SetStartTime(int startTime)
		{
			// Every server response carries the start time: the same one again changes nothing.
			if (startTime > 0 && startTime == _startTime)
			{
				return;
			}
			_startTime = startTime > 0 ? startTime : -1;
			shownInitial = false;
			shownTimeWarnings.Clear();
			if (_startTime < 0)
			{
				Hide();
			}
		}

		public void Tick(float dt)
		{
			if (_startTime < 0)
			{
				return;
			}
			int secondsLeft = _startTime - TinyApiServer.CurrentUnixTime;
			if (secondsLeft < 0)
			{
				// The event has begun: nothing is left to warn of.
				_startTime = -1;
				Hide();
				return;
			}
			bool show = false;
			for (int i = 0; i < warningIntervals.Count; i++)
			{
				int interval = warningIntervals[i];
				if (secondsLeft <= interval && !shownTimeWarnings.ContainsKey(interval))
				{
					// Intervals already passed when the banner first shows count as shown, so
					// it comes down once for them, not once each.
					shownTimeWarnings[interval] = true;
					show = true;
				}
			}
			if (!shownInitial)
			{
				shownInitial = true;
				show = true;
			}
			if (show)
			{
				Show();
			}
			if (_showing)
			{
				label.text = TinyLoc.GetText(localizationToken).Replace("{VALUE}", TimeSpan.FromSeconds(secondsLeft).ToHMSTimeLeftString());
			}
		}

		void Show()
		{
			if (_showing)
			{
				return;
			}
			_showing = true;
			containerTransform.SetActive(true);
			MoveTo(showingY, false);
		}

		void Hide()
		{
			if (!_showing)
			{
				return;
			}
			_showing = false;
			MoveTo(hiddenY, true);
		}

		void MoveTo(float y, bool hideWhenFinished)
		{
			GAME.StopCR(ref coroutine);
			Vector3 start = containerTransform.localPosition;
			coroutine = GAME.RunCR(TinyCR.Move(containerTransform, start, start.SetY(y), ScreenOverlay.GUI_TRANSITION_IN_SPEED, TinyUI.curves.transIn, hideWhenFinished));
		}
	}
}
