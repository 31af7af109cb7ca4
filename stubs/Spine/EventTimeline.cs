// Stand-in for the Spine runtime (not the runtime itself): the timeline of an animation's event keys.
namespace Spine {
	/// <summary>
	/// Keys sorted by time. Apply adds each key with lastTime &lt; key time &lt;= time; a lastTime above
	/// time means play wrapped round a loop, so the keys to the end and then those from the start
	/// are added.
	/// </summary>
	public class EventTimeline : Timeline {
		internal readonly ExposedList<Event> keys = new ExposedList<Event>();

		public int PropertyId { get { return (int)TimelineType.Event << 24; } }

		/// <summary>Inserts a key, keeping the keys in time order.</summary>
		public void AddKey (Event e) {
			keys.Add(e);
			for (int i = keys.Count - 1; i > 0 && keys.Items[i - 1].time > e.time; i--) {
				keys.Items[i] = keys.Items[i - 1];
				keys.Items[i - 1] = e;
			}
		}

		public void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha, MixPose pose, MixDirection direction) {
			if (events == null) return;
			if (lastTime > time) {
				Apply(skeleton, lastTime, float.MaxValue, events, alpha, pose, direction);
				lastTime = -1f;
			}
			for (int i = 0; i < keys.Count; i++) {
				Event e = keys.Items[i];
				if (e.time > lastTime && e.time <= time) events.Add(e);
			}
		}
	}
}
