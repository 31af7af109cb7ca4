/*
 * Small interfaces that let Unity components expose a skeleton, its data asset, renderer or
 * animation state without naming a concrete class. ISkeletonAnimation adds three events, each an
 * UpdateBonesDelegate that receives the animated component.
 */
namespace Spine.Unity {
	public delegate void UpdateBonesDelegate (ISkeletonAnimation animated);

	public interface IAnimationStateComponent {
		AnimationState AnimationState { get; }
	}

	public interface IHasSkeletonComponent {
		ISkeletonComponent SkeletonComponent { get; }
	}

	public interface IHasSkeletonDataAsset {
		SkeletonDataAsset SkeletonDataAsset { get; }
	}

	public interface IHasSkeletonRenderer {
		SkeletonRenderer SkeletonRenderer { get; }
	}

	public interface ISkeletonAnimation {
		event UpdateBonesDelegate UpdateLocal;
		event UpdateBonesDelegate UpdateWorld;
		event UpdateBonesDelegate UpdateComplete;
		Skeleton Skeleton { get; }
	}

	public interface ISkeletonComponent {
		SkeletonDataAsset SkeletonDataAsset { get; }
		Skeleton Skeleton { get; }
	}
}
