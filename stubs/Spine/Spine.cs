// Stand-in for the parts of the Spine runtime that src/Spine names but does not hold. The game
// itself plays no Spine animation; these types only let those fragments compile.
using UnityEngine;

namespace Spine
{
    public class AtlasPage
    {
        public string name;
        public object rendererObject;
        public int width;
        public int height;
    }

    public class Event
    {
        public string Name { get; set; }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }
    }

    public class Skeleton
    {
        public float X { get; set; }
        public float Y { get; set; }
    }

    public class AnimationState
    {
        public float TimeScale { get; set; } = 1f;
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
    }

    public class MeshGenerator
    {
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public Skeleton skeleton;
    }
}
