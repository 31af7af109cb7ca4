// Stand-in for the Spine runtime (not the runtime itself): one animation playing on a track of an AnimationState.
namespace Spine {
	/// <summary>
	/// Track time counts seconds of play since the entry started, scaled by timeScale. Setting
	/// TrackTime starts play from there: event keys before it count as already passed.
	/// </summary>
	public class TrackEntry {
		internal Animation animation;
		internal int trackIndex;
		internal bool loop;
		internal float timeScale = 1f;
		internal float trackTime;
		/// <summary>Track time at the last Apply; -1 before the first, so keys at 0 fire.</summary>
		internal float trackLast = -1f;
		internal float animationEnd;

		public event AnimationState.TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;
		public event AnimationState.TrackEntryEventDelegate Event;

		public Animation Animation { get { return animation; } }
		public int TrackIndex { get { return trackIndex; } }
		public bool Loop { get { return loop; } set { loop = value; } }
		public float TimeScale { get { return timeScale; } set { timeScale = value; } }
		public float AnimationEnd { get { return animationEnd; } set { animationEnd = value; } }

		public float TrackTime {
			get { return trackTime; }
			set {
				trackTime = value;
				trackLast = value > 0f ? value : -1f;
			}
		}

		/// <summary>The time within the animation that the track time maps to.</summary>
		public float AnimationTime {
			get {
				if (loop) return animationEnd == 0f ? 0f : trackTime % animationEnd;
				return System.Math.Min(trackTime, animationEnd);
			}
		}

		/// <summary>True once play reached the end of the animation (for a loop, its first loop).</summary>
		public bool IsComplete { get { return trackTime >= animationEnd; } }

		internal void OnStart () { if (Start != null) Start(this); }
		internal void OnInterrupt () { if (Interrupt != null) Interrupt(this); }
		internal void OnEnd () { if (End != null) End(this); }
		internal void OnDispose () { if (Dispose != null) Dispose(this); }
		internal void OnComplete () { if (Complete != null) Complete(this); }
		internal void OnEvent (Event e) { if (Event != null) Event(this, e); }

		public override string ToString () { return animation == null ? "<none>" : animation.name; }
	}
}
