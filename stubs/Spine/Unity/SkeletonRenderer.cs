// Stand-in for spine-unity (not the library itself): the component holding a skeleton built from a SkeletonDataAsset.
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity {
	/// <summary>
	/// Initialize builds the skeleton from skeletonDataAsset (none without an asset), flipped as
	/// initialFlipX says. Nothing is drawn: LateUpdate builds no mesh.
	/// </summary>
	public class SkeletonRenderer : MonoBehaviour, ISkeletonComponent, IHasSkeletonDataAsset {
		public SkeletonDataAsset skeletonDataAsset;
		public bool initialFlipX, initialFlipY;
		[System.NonSerialized] public bool valid;
		[System.NonSerialized] public Skeleton skeleton;
		readonly Dictionary<Material, Material> customMaterialOverride = new Dictionary<Material, Material>();

		public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }
		public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
		/// <summary>Materials to draw in place of others; kept for the caller, nothing is drawn.</summary>
		public Dictionary<Material, Material> CustomMaterialOverride { get { return customMaterialOverride; } }

		public virtual void Awake () { Initialize(false); }

		public virtual void ClearState () { }

		/// <summary>Builds the skeleton if there is none yet, or anew when overwrite is set.</summary>
		public virtual void Initialize (bool overwrite) {
			if (valid && !overwrite) return;
			ClearState();
			valid = false;
			skeleton = null;
			if (skeletonDataAsset == null) return;
			SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
			if (data == null) return;
			valid = true;
			skeleton = new Skeleton(data);
			skeleton.FlipX = initialFlipX;
			skeleton.FlipY = initialFlipY;
		}

		public virtual void LateUpdate () { }
	}
}
