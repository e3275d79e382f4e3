// The host's stand-in for an animation clip's event. Clips are art and absent: a prefab part
// whose clip calls one of its scripts' methods carries a ClipEvent naming that method. When the
// clip plays (the part comes alive in its default state, or its Animator is told the clip's
// state) the method is called one clip length later, as Unity's Animator would.
using System.Collections;
using UnityEngine;

namespace Start
{
    public class ClipEvent : MonoBehaviour
    {
        /// <summary>
        /// Length of a clip, in seconds of game time (the Animator stand-in's states last as long).
        /// </summary>
        public const float ClipLength = 1f;

        /// <summary>
        /// The method the clip's event calls on the part's scripts.
        /// </summary>
        public string Function;

        /// <summary>
        /// The state whose clip sends the event; null for the default state, played as the part
        /// comes alive.
        /// </summary>
        public string State;

        private bool m_set;

        private void Awake()
        {
            Animator.Played += OnPlayed;
        }

        private void OnEnable()
        {
            if (State == null)
                StartCoroutine(Send());
        }

        private void OnDestroy()
        {
            Animator.Played -= OnPlayed;
        }

        private void OnPlayed(Animator animator, string state)
        {
            if (animator.gameObject == gameObject && state == State)
            {
                // A trigger sends the event once: the parameter it leaves set is no bool turning true.
                m_set = true;
                StartCoroutine(Send());
            }
        }

        /// <summary>
        /// A clip that a bool parameter starts (its transition's condition) plays when the
        /// parameter turns true.
        /// </summary>
        private void Update()
        {
            Animator animator = GetComponent<Animator>();
            bool set = State != null && animator != null && animator.GetBool(State);
            if (set && !m_set)
                StartCoroutine(Send());
            m_set = set;
        }

        private IEnumerator Send()
        {
            yield return new WaitForSeconds(ClipLength);
            SendMessage(Function);
        }
    }
}
