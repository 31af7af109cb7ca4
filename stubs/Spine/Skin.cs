// Stand-in for the Spine runtime (not the runtime itself): a named skin (attachments are not kept: nothing is drawn).
namespace Spine {
	public class Skin {
		internal readonly string name;

		public Skin (string name) { this.name = name; }

		public string Name { get { return name; } }

		public override string ToString () { return name; }
	}
}
