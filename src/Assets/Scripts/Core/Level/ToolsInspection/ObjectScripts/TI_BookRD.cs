/*
 * Drives a chain of book hotspots keyed on saved GameState entries TI_Book_RD_1_inspected to
 * TI_Book_RD_4_inspected. Initialize subscribes ActivateLastSpot to the animation finish event,
 * then reveals the next hotspot, or replays the opening when RD book 3 is inspected and RD book 4
 * is not. Book3Click is gated on RD books 1 to 3. It rotates the tool, waits, closes the comments
 * panel and waits on the goggles before starting the animator, whose finish event then reports
 * TI_Book_RD_3 and shows the fourth hotspot.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Tools;
using UnityEngine;
using Assets.Scripts.System.Application;
using UnityEngine.SceneManagement;
using Assets.Scripts.Core.Level.ToolsInspection;

namespace Assets.Scripts.Core.Level.ToolsInspection.ObjectScripts
{
	public class TI_BookRD : BaseInitializeTI
    {
        [SerializeField]
		private GameObject TI_book_2;
        [SerializeField]
		private GameObject TI_Book_3;
        [SerializeField]
		private GameObject TI_Book_4; 
        [SerializeField]
        private Animator m_animator;
        [SerializeField]
        private AnimationEventHolder m_animationEvents;

        /// <summary>
        /// Keeps the open-book sound to the first run of the sequence on this component; repeated
        /// runs set isPlay without sound.
        /// </summary>
        private bool m_isPlaySound = true;

        public override void Initialize()
        {
            m_animationEvents.OnFinishDontDestroy += ActivateLastSpot;

            // Before RD book 3 is inspected, only hotspots are revealed; afterwards, each
            // Initialize replays the opening until RD book 4 is inspected.
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_RD_3_inspected"))
            {
                PointAction();
            }
            else
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_RD_4_inspected"))
                Book3Click();
        }
        /// <summary>
        /// Requires RD book 1 to be inspected. It then shows book 2 while book 2 is uninspected and
        /// book 3 once book 2 is inspected; otherwise it does nothing.
        /// </summary>
        public void PointAction()
        {
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_RD_1_inspected") && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_RD_2_inspected"))
            {
                TI_book_2.SetActive(true);
            }
            else
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_RD_1_inspected") && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_RD_2_inspected"))
            {
                TI_Book_3.SetActive(true);
            }
        }

        public void Book3Click()
        {
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_RD_1_inspected") && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_RD_2_inspected") && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_RD_3_inspected"))
            {
                // Inside the OnRotateTool callback, the panel closes after 2 seconds and the
                // goggles step starts 0.5 seconds later, 2.5 seconds in total.
                ApplicationContainer.Instance.EventHolder.OnRotateTool(m_rotateForAnim, () =>
                {
                    SetTimer(2, () =>
                    {
                        ApplicationContainer.Instance.EventHolder.OnTIComentsPanelClose();
                        SetTimer(0.5f, () =>
                        {
                            PlayFinishGogglesAnimation(() =>
                            {                      
                                // A null animator logs and stops here, leaving the sound flag
                                // unchanged.
                                if (m_animator == null)
                                {
                                    Debug.Log("Book Animator");
                                    return;
                                }

                                if (m_isPlaySound)
                                {
                                    m_isPlaySound = false;
                                    ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Book/Open_Book");
                                }

                                m_animator.SetBool("isPlay", true);
                            });
                        });
                    });

                });
            }
        }
        private void ActivateLastSpot()
        {
            ApplicationContainer.Instance.EventHolder.OnHotSpotInspected("TI_Book_RD_3");
            TI_Book_4.SetActive(true);
        }
	}
}
