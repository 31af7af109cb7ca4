// Stand-in for the Spine runtime (not the runtime itself): a named animation with its duration and timelines.
using System;

namespace Spine {
	public class Animation {
		internal readonly string name;
		internal float duration;
		internal readonly ExposedList<Timeline> timelines = new ExposedList<Timeline>();

		public Animation (string name, ExposedList<Timeline> timelines, float duration) {
			this.name = name;
			this.duration = duration;
			if (timelines != null) foreach (Timeline t in timelines) this.timelines.Add(t);
		}

		public string Name { get { return name; } }
		public float Duration { get { return duration; } set { duration = value; } }
		public ExposedList<Timeline> Timelines { get { return timelines; } }

		/// <summary>
		/// Applies every timeline between lastTime and time (seconds from the animation's start).
		/// A looping animation maps both onto its first loop, so play that crossed the end wraps.
		/// </summary>
		public void Apply (Skeleton skeleton, float lastTime, float time, bool loop, ExposedList<Event> events, float alpha, MixPose pose, MixDirection direction) {
			if (loop && duration > 0f) {
				bool crossed = (int)(time / duration) > (int)(Math.Max(lastTime, 0f) / duration);
				time %= duration;
				if (lastTime > 0f) lastTime %= duration;
				// A whole loop passed in one step: lastTime == time after wrapping, fire them all once.
				if (crossed && lastTime <= time) { Apply(skeleton, lastTime, duration, false, events, alpha, pose, direction); lastTime = -1f; }
			}
			for (int i = 0; i < timelines.Count; i++)
				timelines.Items[i].Apply(skeleton, lastTime, time, events, alpha, pose, direction);
		}

		public override string ToString () { return name; }
	}
}
