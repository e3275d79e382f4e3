/*
 * Each time the object is enabled, sets the Animator's "Play" bool, either at once or after
 * m_startDelay seconds through a coroutine.
 */
using UnityEngine;
using DG.Tweening;

namespace Assets.Scripts.System.Tools {
    using Assets.Scripts.System.Application;
    using global::System.Linq;
    internal class AnimatorHolder : MonoBehaviour {

        [SerializeField]
        private Animator m_animator;

        [SerializeField]
        private float m_startDelay;

        private void OnEnable () {
            // Only an exact zero skips the coroutine, so any nonzero delay goes through WaitFor.
            if (this.m_startDelay != 0f) {
                this.StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.WaitFor(this.m_startDelay, this.PlayAnim));
            } else {
                this.PlayAnim();
            }
            
        }

        private void PlayAnim () {
            this.m_animator.SetBool("Play", true);
        }
    }
}
