/*
 * Drives a chain of book hotspots whose progress comes from saved GameState keys
 * TI_Book_1_inspected to TI_Book_4_inspected. Initialize hooks the animation finish event, then
 * either reveals the next book hotspot or replays the opening sequence when book 3 is inspected
 * and book 4 is not. Book3Click rotates the tool, waits, closes the comments panel, waits for the
 * goggles and then starts the book animator. When that animation reports its finish,
 * ActivateLastSpot reports TI_Book_3 through OnHotSpotInspected and shows the fourth hotspot.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Tools;
using UnityEngine;
using Assets.Scripts.System.Application;
using UnityEngine.SceneManagement;
using Assets.Scripts.Core.Level.ToolsInspection;
using DG.Tweening;

namespace Assets.Scripts.Core.Level.ToolsInspection.ObjectScripts
{
	public class TI_Book : BaseInitializeTI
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
        /// Lets the open-book sound play only on the first run of the sequence for this component;
        /// later runs still start the animator but stay silent.
        /// </summary>
        private bool m_isPlaySound = true;

        public override void Initialize()
        {
            m_animationEvents.OnFinishDontDestroy += ActivateLastSpot;

            // Until book 3 is inspected, only the hotspots are revealed; after that, the opening
            // sequence runs again on every Initialize until book 4 is inspected.
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_3_inspected"))
            {
                PointAction();
            }
            else
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_4_inspected"))
                    Book3Click();
        }
        /// <summary>
        /// With book 1 inspected, this shows book 2 until it is inspected and book 3 afterwards;
        /// with book 1 not inspected, nothing is shown.
        /// </summary>
        public void PointAction()
        {
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_1_inspected") && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_2_inspected"))
            {
                TI_book_2.SetActive(true);
            }
            else
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_1_inspected") && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_2_inspected"))
            {
                TI_Book_3.SetActive(true);
            }
        }

        public void Book3Click()
        {
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_1_inspected") && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_2_inspected") && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Book_3_inspected"))
            {
                // The delays run inside the callback passed to OnRotateTool: 2 seconds, then the
                // panel closes, then 0.5 seconds more before the goggles step. The animator
                // therefore starts at least 2.5 seconds after that callback.
                ApplicationContainer.Instance.EventHolder.OnRotateTool(m_rotateForAnim, () =>
                {
                    SetTimer(2, () =>
                    {
                        ApplicationContainer.Instance.EventHolder.OnTIComentsPanelClose();
                        SetTimer(0.5f, () =>
                        {
                            PlayFinishGogglesAnimation(() =>
                            {                      
                                // A missing animator only logs and returns, before the sound flag
                                // is touched.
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
            ApplicationContainer.Instance.EventHolder.OnHotSpotInspected("TI_Book_3");
            TI_Book_4.SetActive(true);
        }
	}
}
