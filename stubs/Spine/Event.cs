// Stand-in for the Spine runtime (not the runtime itself): one event key of an animation, fired when play passes its time.
namespace Spine {
	public class Event {
		internal readonly EventData data;
		internal readonly float time;
		internal int intValue;
		internal float floatValue;
		internal string stringValue;

		/// <summary>The key's values start as the event kind's defaults.</summary>
		public Event (float time, EventData data) {
			this.time = time;
			this.data = data;
			intValue = data.intValue;
			floatValue = data.floatValue;
			stringValue = data.stringValue;
		}

		public EventData Data { get { return data; } }
		public float Time { get { return time; } }
		public int Int { get { return intValue; } set { intValue = value; } }
		public float Float { get { return floatValue; } set { floatValue = value; } }
		public string String { get { return stringValue; } set { stringValue = value; } }

		public override string ToString () { return data.name; }
	}
}
