// Stand-in for the Spine runtime (not the runtime itself): the tracks of animations playing on a skeleton and their callbacks.
using System;

namespace Spine {
	/// <summary>
	/// Update(delta) moves every track's time on by delta times the entry's timeScale; Apply then
	/// fires, in order, the event keys passed (Event), and Complete when play reached the end of
	/// the animation (a looping one: at the end of each loop; a one-shot one: once). Setting a
	/// track's animation ends the one it held (Interrupt, End, Dispose) and starts the new one
	/// (Start) at once. Animations switch without mixing: nothing is drawn. Listeners on the state
	/// hear every entry, after the entry's own listeners.
	/// </summary>
	public class AnimationState {
		public delegate void TrackEntryDelegate (TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate (TrackEntry trackEntry, Event e);

		internal readonly SkeletonData data;
		internal readonly ExposedList<TrackEntry> tracks = new ExposedList<TrackEntry>();
		readonly ExposedList<Event> firedEvents = new ExposedList<Event>();

		public event TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;
		public event TrackEntryEventDelegate Event;

		public AnimationState (SkeletonData data) {
			if (data == null) throw new ArgumentNullException("data", "data cannot be null.");
			this.data = data;
		}


		public TrackEntry SetAnimation (int trackIndex, string animationName, bool loop) {
			Animation animation = data.FindAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
			return SetAnimation(trackIndex, animation, loop);
		}

		public TrackEntry SetAnimation (int trackIndex, Animation animation, bool loop) {
			if (animation == null) throw new ArgumentNullException("animation", "animation cannot be null.");
			TrackEntry entry = new TrackEntry();
			entry.animation = animation;
			entry.trackIndex = trackIndex;
			entry.loop = loop;
			entry.animationEnd = animation.duration;
			while (tracks.Count <= trackIndex) tracks.Add(null);
			TrackEntry previous = tracks.Items[trackIndex];
			tracks.Items[trackIndex] = entry;
			if (previous != null) {
				previous.OnInterrupt(); if (Interrupt != null) Interrupt(previous);
				EndEntry(previous);
			}
			entry.OnStart(); if (Start != null) Start(entry);
			return entry;
		}

		public TrackEntry GetCurrent (int trackIndex) {
			return trackIndex < tracks.Count ? tracks.Items[trackIndex] : null;
		}

		/// <summary>Ends the animation of every track and empties them.</summary>
		public void ClearTracks () {
			for (int i = 0; i < tracks.Count; i++) {
				TrackEntry entry = tracks.Items[i];
				if (entry == null) continue;
				tracks.Items[i] = null;
				EndEntry(entry);
			}
			tracks.Clear();
		}

		public void Update (float delta) {
			for (int i = 0; i < tracks.Count; i++) {
				TrackEntry entry = tracks.Items[i];
				if (entry != null) entry.trackTime += delta * entry.timeScale;
			}
		}

		/// <summary>Poses the skeleton for the tracks' times and fires what play passed since the last Apply.</summary>
		public void Apply (Skeleton skeleton) {
			for (int i = 0; i < tracks.Count; i++) {
				TrackEntry entry = tracks.Items[i];
				if (entry == null) continue;
				float last = entry.trackLast, now = entry.trackTime;
				entry.trackLast = now;
				float length = entry.animationEnd;
				bool complete;
				if (entry.loop) complete = length == 0f || (int)(now / length) > (int)(Math.Max(last, 0f) / length);
				else complete = now >= length && last < length;

				// A one-shot animation passes no keys after its end.
				firedEvents.Clear();
				if (entry.loop || last < length)
					entry.animation.Apply(skeleton, last, entry.loop ? now : Math.Min(now, length), entry.loop, firedEvents, 1f, MixPose.Current, MixDirection.In);

				for (int e = 0; e < firedEvents.Count; e++) {
					entry.OnEvent(firedEvents.Items[e]); if (Event != null) Event(entry, firedEvents.Items[e]);
					if (tracks.Items[i] != entry) break;
				}
				if (complete && tracks.Items[i] == entry) {
					entry.OnComplete(); if (Complete != null) Complete(entry);
				}
			}
		}

		void EndEntry (TrackEntry entry) {
			entry.OnEnd(); if (End != null) End(entry);
			entry.OnDispose(); if (Dispose != null) Dispose(entry);
		}
	}
}
