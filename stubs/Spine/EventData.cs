// Stand-in for the Spine runtime (not the runtime itself): a named event kind with its default values.
namespace Spine {
	public class EventData {
		internal string name;
		internal int intValue;
		internal float floatValue;
		internal string stringValue;

		public EventData (string name) { this.name = name; }

		public string Name { get { return name; } }
		public int Int { get { return intValue; } set { intValue = value; } }
		public float Float { get { return floatValue; } set { floatValue = value; } }
		public string String { get { return stringValue; } set { stringValue = value; } }

		public override string ToString () { return name; }
	}
}
