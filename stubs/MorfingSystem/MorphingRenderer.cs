// Stand-in for the morphing sprite renderer the match-three pieces use
// (MorfingSystem.Scripts.MorphingRenderer): holds the offset, animation layer and morph range it is
// given; nothing is drawn.
using UnityEngine;

namespace MorfingSystem.Scripts
{
    public class MorphingRenderer : MonoBehaviour
    {
        public Vector2 offset;
        public int animationLayerIndex;
        public float morphRange;
    }
}
