/*
 * Controls a music box whose winding animation unlocks once three saved GameState keys,
 * TI_Keyhole_inspected, TI_WindingKey_inspected and TI_PaperHole_inspected, are all present.
 * Initialize plays the winding right after rotating the tool. HotSpotClick first adds the 2 and
 * 0.5 second delays and waits for the goggles, and the two paths share one sound flag. When the
 * letter animation reports its finish, ActivateLetter shows the letter object and, the first time,
 * switches the tutorial to step 191.
 */
using Assets.Scripts.DataTools;
using System.Collections.Generic;
using Assets.Scripts.System.Tools;
using UnityEngine;
using Assets.Scripts.System.Application;
using UnityEngine.SceneManagement;
using Assets.Scripts.Core.Level.ToolsInspection;

namespace Assets.Scripts.Core.Level.ToolsInspection.ObjectScripts
{
	public class TI_Cascet : BaseInitializeTI
    {
        [SerializeField]
        private Animator m_cascetAnimator;

        [SerializeField]
        private Animator m_letterAnimator;

        [SerializeField]
        private GameObject m_letterObject;

        [SerializeField]
        private GameObject m_ruchka;
        [SerializeField]
        private BoxCollider m_ruchkaBox;

        [SerializeField]
        private AnimationEventHolder m_animLetter;

        /// <summary>
        /// Shared by Initialize and HotSpotClick, so the music box sounds start at most once per
        /// component, whichever path runs first.
        /// </summary>
        private bool m_isPlaySound = true;

        public override void Initialize()
        {
            base.Initialize();
            // Replaces any serialized rotation after base.Initialize, so once Initialize has run,
            // every OnRotateTool call here uses (0, -90, 17).
            m_rotateForAnim = new Vector3(0,-90,17);
            m_animLetter.OnFinishDontDestroy += ActivateLetter;

            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Keyhole_inspected") &&
                ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_WindingKey_inspected") &&
                ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_PaperHole_inspected"))
            {
                // Unlike HotSpotClick, this path skips the timers and the goggles step, so an
                // already unlocked box winds as soon as the rotation callback runs.
                ApplicationContainer.Instance.EventHolder.OnRotateTool(m_rotateForAnim, () =>
                {
                    // The animator check precedes the panel close and the sound, so a missing
                    // animator logs and leaves both untouched.
                    if (m_cascetAnimator == null)
                    {
                        Debug.Log("Cascet Animator");
                        return;
                    }
                    ApplicationContainer.Instance.EventHolder.OnTIComentsPanelClose();
                    if (m_isPlaySound)
                    {
                        m_isPlaySound = false;
                        ApplicationContainer.Instance.AudioController.PlayAmbient("TI_SOUND/Music_box/musicbox_handle");
                        // The handle loop runs as ambient for 4.15 seconds, then stops and the
                        // one-shot letter sound follows; the wait is a coroutine on this
                        // component.
                        StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(4.15f, () => {
                            ApplicationContainer.Instance.AudioController.StopAmbient("TI_SOUND/Music_box/musicbox_handle");
                            ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Music_box/musicbox_letter");
                        }));
                    }
                    m_cascetAnimator.SetBool("isPlayWindingKey", true);

                });
            }
        }

        public void OnClickKeyHolder()
        {
            m_ruchka.SetActive(true);
            // Disabling the collider keeps further clicks from reaching the key holder once the
            // handle is shown.
            m_ruchkaBox.enabled=false;
        }

        public void HotSpotClick()
        {

        if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_Keyhole_inspected") && 
                ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_WindingKey_inspected") && 
                ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey("TI_PaperHole_inspected"))
            {
                ApplicationContainer.Instance.EventHolder.OnRotateTool(m_rotateForAnim, () =>
                {
                    SetTimer(2, () =>
                    {
                        ApplicationContainer.Instance.EventHolder.OnTIComentsPanelClose();
                        SetTimer(0.5f, () =>
                        {
                            PlayFinishGogglesAnimation(() =>
                            {
                                if (m_cascetAnimator == null)
                                {
                                    Debug.Log("Cascet Animator");
                                    return;
                                }
                                if (m_isPlaySound)
                                {
                                    m_isPlaySound = false;
                                    ApplicationContainer.Instance.AudioController.PlayAmbient("TI_SOUND/Music_box/musicbox_handle");
                                    StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(4.15f, () => {
                                        ApplicationContainer.Instance.AudioController.StopAmbient("TI_SOUND/Music_box/musicbox_handle");
                                        ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Music_box/musicbox_letter");
                                    }));
                                }
                                m_cascetAnimator.SetBool("isPlayWindingKey", true);
                            });
                        });
                    });
                });
            }
        }

        public void PlayLetterAnim()
        {
            m_letterAnimator.SetBool("isPlayletter", true);
        }

        private void ActivateLetter()
        {
            m_letterObject.SetActive(true);
            // The key built from TUTORIAL_STEP_NUMBER and 191 is stored before the step is shown,
            // so once it exists, later letter finishes only show the letter.
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 191))
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 191, 1);
                ApplicationContainer.Instance.EventHolder.OnDestroyTutorialArrow();
                ApplicationContainer.Instance.EventHolder.OnDestroyNeonTutorialArrow();
                ApplicationContainer.Instance.EventHolder.OnCloseStep();
                int Number = 191;
                Debug.Log("call step " + Number);
                // Step 191 has no OK button and hides the panel; its single text line comes from
                // the localization term Tutorial/Tutorial_step_191.
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(new TutorialData() { Step = Number, Texts = new List<string>() { I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", Number)) }, NeedOkBtn = false, IsHidPanel = true });
            }
        }
        /// <summary>
        /// Coroutines started by this component stop when it is destroyed, so the delayed
        /// StopAmbient may never run; stopping the handle ambient here keeps it from outliving the
        /// box.
        /// </summary>
        void OnDestroy()
        {
            ApplicationContainer.Instance.AudioController.StopAmbient("TI_SOUND/Music_box/musicbox_handle");
        }
	}
}
