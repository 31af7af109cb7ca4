// Stand-in for the Spine runtime (not the runtime itself): a skeleton instance: its data, skin, flip and colour.
using System;

namespace Spine {
	public class Skeleton {
		internal readonly SkeletonData data;
		internal Skin skin;
		internal float r = 1, g = 1, b = 1, a = 1;
		internal bool flipX, flipY;

		public Skeleton (SkeletonData data) {
			if (data == null) throw new ArgumentNullException("data", "data cannot be null.");
			this.data = data;
			skin = data.defaultSkin;
		}

		public SkeletonData Data { get { return data; } }
		public Skin Skin { get { return skin; } set { skin = value; } }
		public float R { get { return r; } set { r = value; } }
		public float G { get { return g; } set { g = value; } }
		public float B { get { return b; } set { b = value; } }
		public float A { get { return a; } set { a = value; } }
		public bool FlipX { get { return flipX; } set { flipX = value; } }
		public bool FlipY { get { return flipY; } set { flipY = value; } }

		/// <summary>Sets the skin by name; a name the data lacks throws, as the runtime does.</summary>
		public void SetSkin (string skinName) {
			Skin found = data.FindSkin(skinName);
			if (found == null) throw new ArgumentException("Skin not found: " + skinName, "skinName");
			SetSkin(found);
		}

		public void SetSkin (Skin newSkin) { skin = newSkin; }
	}
}
