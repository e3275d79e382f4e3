/*
 * Plays the assigned clip whenever the animation event holder signals a sound, from Awake on, and
 * stops that clip when the object is destroyed.
 */
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    public class DialogZoom : MonoBehaviour
    {
        [SerializeField] private AnimationEventHolder m_animationEventHolder;

        [SerializeField] private AudioClip m_soundClip;

        private void Awake()
        {
            m_animationEventHolder.OnPlaySound += () =>
            {
                if (m_soundClip != null)
                {
                    ApplicationContainer.Instance.AudioController.PlaySound(m_soundClip);
                }
            };
        }

        private void OnDestroy()
        {
            if (m_soundClip != null)
            {
                ApplicationContainer.Instance.AudioController.StopSound(m_soundClip);
            }
        }
    }
}
