// Stand-in for the Spine runtime (not the runtime itself): a skeleton's setup data: its animations, events and skins.
namespace Spine {
	/// <summary>
	/// Data read from the skeleton's JSON (see SkeletonJson). Blank data (a placeholder asset with no
	/// JSON) lists nothing until asked: each animation, event or skin asked for by name is made then,
	/// an animation lasting BlankAnimationDuration seconds with no keys.
	/// </summary>
	public class SkeletonData {
		/// <summary>How long an animation made on request for blank data lasts.</summary>
		public const float BlankAnimationDuration = 1f;

		internal string name;
		internal readonly bool blank;
		internal readonly ExposedList<Animation> animations = new ExposedList<Animation>();
		internal readonly ExposedList<EventData> events = new ExposedList<EventData>();
		internal readonly ExposedList<Skin> skins = new ExposedList<Skin>();
		internal Skin defaultSkin;

		public SkeletonData () : this(false) { }

		public SkeletonData (bool blank) {
			this.blank = blank;
			if (blank) {
				defaultSkin = new Skin("default");
				skins.Add(defaultSkin);
			}
		}


		public Animation FindAnimation (string animationName) {
			foreach (Animation a in animations) if (a.name == animationName) return a;
			if (!blank || animationName == null) return null;
			Animation made = new Animation(animationName, null, BlankAnimationDuration);
			animations.Add(made);
			return made;
		}

		public EventData FindEvent (string eventDataName) {
			foreach (EventData e in events) if (e.name == eventDataName) return e;
			if (!blank || eventDataName == null) return null;
			EventData made = new EventData(eventDataName);
			events.Add(made);
			return made;
		}

		public Skin FindSkin (string skinName) {
			foreach (Skin s in skins) if (s.name == skinName) return s;
			if (!blank || skinName == null) return null;
			Skin made = new Skin(skinName);
			skins.Add(made);
			return made;
		}

		public override string ToString () { return name ?? base.ToString(); }
	}
}
