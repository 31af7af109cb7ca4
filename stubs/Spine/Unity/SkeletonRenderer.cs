// Stand-in for spine-unity (not the library itself): the component holding a skeleton built from a SkeletonDataAsset.
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity {
	/// <summary>
	/// Initialize builds the skeleton from skeletonDataAsset, flipped as initialFlipX says. A
	/// renderer without an asset (its art is not here) gets a blank one, whose animations are made
	/// as they are asked for. Nothing is drawn: LateUpdate builds no mesh.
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
			if (skeletonDataAsset == null) skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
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
