/*
 * Shows the "some_time_later" black screen, with 3f as its third argument, when the linked
 * animation reports OnFinish. Each Initialize call adds one more handler.
 */
using UnityEngine;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;

namespace Assets.Scripts.Core.Storyline
{
    public class MapTownDestroy : MonoBehaviour
    {
        [SerializeField] private AnimationEventHolder m_animator;

        public void Initialize()
        {
            m_animator.OnFinish += delegate
            {
                ApplicationContainer.Instance.UIController.ShowBlackScreen("some_time_later", null, 3f);
            };
        }
    }
}
