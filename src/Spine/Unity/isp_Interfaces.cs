/*
 * Small interfaces exposing parts of a Spine setup in Unity: the skeleton component, renderer,
 * data asset and animation state. ISkeletonAnimation adds three UpdateBonesDelegate events,
 * UpdateLocal, UpdateWorld and UpdateComplete, which receive the animated object.
 */
namespace Spine.Unity {
	public interface IHasSkeletonComponent {
		ISkeletonComponent SkeletonComponent { get; }
	}

	public interface IHasSkeletonRenderer {
		SkeletonRenderer SkeletonRenderer { get; }
	}

	public interface IHasSkeletonDataAsset {
		SkeletonDataAsset SkeletonDataAsset { get; }
	}

	public interface IAnimationStateComponent {
		AnimationState AnimationState { get; }
	}

	public interface ISkeletonAnimation {
		Skeleton Skeleton { get; }
		event UpdateBonesDelegate UpdateLocal;
		event UpdateBonesDelegate UpdateWorld;
		event UpdateBonesDelegate UpdateComplete;
	}

	public interface ISkeletonComponent {
		SkeletonDataAsset SkeletonDataAsset { get; }
		Skeleton Skeleton { get; }
	}

}
