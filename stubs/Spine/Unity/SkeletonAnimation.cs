// Stand-in for spine-unity (not the library itself): the component playing a skeleton's AnimationState with the engine's frames.
using UnityEngine;

namespace Spine.Unity {
	/// <summary>
	/// Each frame's Update moves the state on by Time.deltaTime and applies it to the skeleton,
	/// which fires the state's callbacks (see AnimationState), then raises UpdateLocal,
	/// UpdateWorld and UpdateComplete.
	/// </summary>
	public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation, IAnimationStateComponent {
		[System.NonSerialized] public AnimationState state;

		public event UpdateBonesDelegate UpdateLocal;
		public event UpdateBonesDelegate UpdateWorld;
		public event UpdateBonesDelegate UpdateComplete;

		public AnimationState AnimationState { get { Initialize(false); return state; } }

		/// <summary>Ends every track's animation.</summary>
		public override void ClearState () {
			if (state != null) state.ClearTracks();
		}

		public override void Initialize (bool overwrite) {
			if (valid && !overwrite) return;
			base.Initialize(overwrite);
			state = valid ? new AnimationState(skeleton.Data) : null;
		}

		public virtual void Update () {
			if (!valid) return;
			state.Update(Time.deltaTime);
			state.Apply(skeleton);
			if (UpdateLocal != null) UpdateLocal(this);
			if (UpdateWorld != null) UpdateWorld(this);
			if (UpdateComplete != null) UpdateComplete(this);
		}
	}
}
