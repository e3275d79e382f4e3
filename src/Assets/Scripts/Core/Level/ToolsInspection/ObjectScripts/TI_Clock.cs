/*
 * Runs a clock in two animated stages, opening the case and then moving the hands, with progress
 * read from saved GameState keys TI_Clock_1_inspected to TI_Clock_3_inspected. Initialize replays
 * whichever animator states the saved keys already allow. Clock_2Click and Clock_3Click play those
 * states after a delay and the goggles step. ActivateLastSpot, reached through the clock 1 click
 * and the animation finish event, reveals the next hotspot from the saved keys.
 */
using Assets.Scripts.DataTools;
using DG.Tweening;
using Assets.Scripts.System.Tools;
using UnityEngine;
using Assets.Scripts.System.Application;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Core.Level.ToolsInspection.ObjectScripts {
    public class TI_Clock : BaseInitializeTI
    {



        [SerializeField]
        private GameObject m_clock_2;
        [SerializeField]
        private GameObject m_clock_3;
        [SerializeField]
        private GameObject m_clock_4;
        [SerializeField]
        private Animator m_clockAnimator;
        [SerializeField]
        private AnimationEventHolder m_animationEvents;

        private bool m_isPlaySound = true;
        /// <summary>
        /// Separate from m_isPlaySound, so the opening sound and the hands sequence each play once
        /// per component, independently of each other.
        /// </summary>
        private bool m_isPlaySound1 = true;
        public override void Initialize()
        {
            base.Initialize();
            m_animationEvents.OnFinishDontDestroy += ActivateLastSpot;
            // The two key checks are independent; with both keys saved, both the isOpenClock and
            // the isArrowsMove callbacks are requested from PlayFinishGogglesAnimation.
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Clock_2_inspected"))
            {

                PlayFinishGogglesAnimation(() =>
                {
                    if (m_isPlaySound)
                    {
                        m_isPlaySound = false;
                        ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Clock/clock_open");
                    }
                    m_clockAnimator.SetBool("isOpenClock", true);
                });
            }
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Clock_3_inspected"))
            {
                PlayFinishGogglesAnimation(() =>
                {

                    if (m_isPlaySound1)
                    {
                        m_isPlaySound1 = false;
                        // Hands sequence timing: the arrows sound plays at once, the cache sound
                        // 1.3 seconds later, and the pendant sound 2.6 seconds after that, 3.9
                        // seconds from the start.
                        ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Clock/clock_arrows");
                        StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(1.3f, () => {
                            ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Clock/clock_cache");
                            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(2.6f, () => {
                                ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Clock/clock_pendant");
                            }));
                        }));
       
                    }
                    m_clockAnimator.SetBool("isArrowsMove", true);

                });
            }
        }

        /// <summary>
        /// Runs the same hotspot check as the animation finish event; if clocks 1 and 2 are not
        /// both inspected, it does nothing.
        /// </summary>
        public void Clock_1Click()
        {
            ActivateLastSpot();
        }

        public void Clock_2Click()
        {
            // Rotates the tool first; opening then waits 2 seconds, closes the comments panel and
            // waits 0.5 seconds more before the goggles step.
            ApplicationContainer.Instance.EventHolder.OnRotateTool(m_rotateForAnim, () =>
            {
                SetTimer(2, () =>
                {
                    ApplicationContainer.Instance.EventHolder.OnTIComentsPanelClose();
                    SetTimer(0.5f, () =>
                    {
                        PlayFinishGogglesAnimation(() =>
                        {
                            // A null animator logs and returns before the sound flag is cleared,
                            // so the opening sound is still available on a later run.
                            if (m_clockAnimator == null)
                            {
                                Debug.Log("Clock Animator");
                                return;
                            }



                            if (m_isPlaySound)
                            {
                                m_isPlaySound = false;
                                ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Clock/clock_open");
                            }
                            m_clockAnimator.SetBool("isOpenClock", true);
                        });
                    });
                });

            });
        }

        public void Clock_3Click()
        {
            // Unlike Clock_2Click, there is no tool rotation here; only the 2 and 0.5 second
            // delays precede the goggles step.
            SetTimer(2, () =>
            {
                ApplicationContainer.Instance.EventHolder.OnTIComentsPanelClose();
                SetTimer(0.5f, () =>
                {
                    PlayFinishGogglesAnimation(() =>
                    {
                        if (m_clockAnimator == null)
                        {
                            Debug.Log("Clock Animator");
                            return;
                        }
                        if (m_isPlaySound1)
                        {
                            m_isPlaySound1 = false;
                            ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Clock/clock_arrows");
                            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(1.3f, () => {
                                ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Clock/clock_cache");
                                StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(2.6f, () => {
                                    ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Clock/clock_pendant");
                                }));
                            }));

                        }
                        m_clockAnimator.SetBool("isArrowsMove", true);
                    });
                });
            });
        }
        /// <summary>
        /// The clock 3 key picks the case. With clocks 1 and 2 inspected and 3 not, it reports
        /// TI_Clock_2 and shows m_clock_3; with all three inspected, it reports TI_Clock_3 and
        /// shows m_clock_4. If clock 1 or 2 is missing, neither branch runs.
        /// </summary>
        private void ActivateLastSpot()
        {
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Clock_1_inspected") &&
                ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Clock_2_inspected") &&
                !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Clock_3_inspected"))
            {
                ApplicationContainer.Instance.EventHolder.OnHotSpotInspected("TI_Clock_2");

                m_clock_3.SetActive(true);
            }
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Clock_1_inspected") &&
                ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Clock_2_inspected") &&
                ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Clock_3_inspected"))
            {
                ApplicationContainer.Instance.EventHolder.OnHotSpotInspected("TI_Clock_3");
                m_clock_4.SetActive(true);
            }
        }

    }

}
