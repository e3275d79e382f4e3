/*
 * Sits on a loaded fingerprinting prefab and turns mouse input over its collider into work for the
 * stage held in the controller's ActiveToolId. Held clicks during powder or brush go to the
 * controller's AddSpriteMask. One click during photo ends the tool and shows the reward photo. It
 * also holds the parts the controller toggles when a stage ends, and creates the powder animation
 * whose OnFinish the controller listens to.
 */
using System.Collections.Generic;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using UnityEngine;

namespace Assets.Scripts.Core.Fingerprinting
{
    public class FingerprintingTool : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Zone colliders the controller enables when powder ends and disables when it restores a
        /// finished brush stage.
        /// </summary>
        [SerializeField]
        private List<GameObject> m_allToolColliders;
        [SerializeField]
        private GameObject m_hiddingImage;
        [SerializeField]
        private SpriteRenderer m_dirtyFingerprinting;
        [SerializeField]
        private GameObject m_powderAnimationPrefab;

        [SerializeField]
        private Sprite m_rewardPhoto;

        /// <summary>
        /// Set by the photo click and not cleared anywhere in this class; once set, OnMouseOver
        /// ignores all input on this instance.
        /// </summary>
        private bool m_toolComplete;
        private AnimationEventHolder m_powderAnimationObject;

        #endregion Fields

        #region Properties
        public List<GameObject> AllToolColliders
        {
            get
            {
                return m_allToolColliders;
            }
            set
            {
                m_allToolColliders = value;
            }
        }

        public GameObject HiddingImage
        {
            get
            {
                return m_hiddingImage;
            }
            set
            {
                m_hiddingImage = value;
            }
        }
        public SpriteRenderer DirtyFingerprinting
        {
            get
            {
                return m_dirtyFingerprinting;
            }
            set
            {
                m_dirtyFingerprinting = value;
            }
        }
        #endregion Properties

        #region Public methods

        /// <summary>
        /// Called by the controller right after it creates this tool: refreshes the hint count from
        /// the profile and shows tutorial step 210 when its key is absent.
        /// </summary>
        public void Initialize()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeHintCount(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.HintCount);

            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 210))
            {
                Debug.Log("Tutorial step = " + 210);
                int tutorialStep = 210;
                TutorialData data = new TutorialData
                {
                    NeedOkBtn = false,
                    Z = 50,
                    Step = tutorialStep,
                    IsHidPanel = true,
                    Texts = new List<string>
                            {
                                I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", tutorialStep))
                            }
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(data);
            }
        }
        #endregion Public methods

        #region Private methods
        /// <summary>
        /// Unity calls this every frame the cursor is over this object's collider.
        /// </summary>
        private void OnMouseOver()
        {
            if (!m_toolComplete)
            {
                switch (Singleton<ApplicationContainer>.Instance.FingerprintingController.ActiveToolId)
                {
                    case "powder":
                    case "brush":
                        // GetMouseButton is true on every frame the button is held, so dragging
                        // keeps stamping masks.
                        if (Input.GetMouseButton(0))
                        {
                            Singleton<ApplicationContainer>.Instance.FingerprintingController.AddSpriteMask();
                        }
                        break;
                    case "photo":
                        // GetMouseButtonDown is true only on the frame of the press, so a held
                        // button takes one photo.
                        if (Input.GetMouseButtonDown(0))
                        {
                            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("FP_SOUND/Photo/photo_flash");
                            m_toolComplete = true;
                            // Clearing the controller's id also stops the enter and exit handlers
                            // from changing the photo cursor after the shot.
                            Singleton<ApplicationContainer>.Instance.FingerprintingController.ActiveToolId = string.Empty;
                            Singleton<ApplicationContainer>.Instance.SetDefaultCursor();

                            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 216))
                            {
                                Debug.Log("close step 216");
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyNeonTutorialArrow();
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 216, 1);
                            }
                            // Shows the reward photo in a dialog whose OK callback enables the
                            // complete button.
                            Singleton<ApplicationContainer>.Instance.UIController.ShowMessageDialog(null, m_rewardPhoto, () => Singleton<ApplicationContainer>.Instance.EventHolder.OnSetActiveCompleteFPButton(true));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Cursor feedback for the photo stage: OK on entering the collider, No on leaving; other
        /// stages leave the cursor alone.
        /// </summary>
        private void OnMouseEnter()
        {
            if (Singleton<ApplicationContainer>.Instance.FingerprintingController.ActiveToolId == "photo")
            {
                Singleton<ApplicationContainer>.Instance.SetPhotoCursorOk();
            }

        }
        private void OnMouseExit()
        {
            if (Singleton<ApplicationContainer>.Instance.FingerprintingController.ActiveToolId == "photo")
            {
                Singleton<ApplicationContainer>.Instance.SetPhotoCursorNo();
            }
        }
        #endregion Private methods

        /// <summary>
        /// Spawns the powder animation under this tool and returns its AnimationEventHolder so the
        /// caller can hook OnFinish. GetComponent gives null if the prefab lacks that component.
        /// </summary>
        public AnimationEventHolder CreatePowderAnimation()
        {
            return m_powderAnimationObject = Instantiate(m_powderAnimationPrefab, transform).GetComponent<AnimationEventHolder>();
        }
    }
}
