/*
 * Runs the fingerprinting mini-game. An event from EventHolder loads a tool prefab under
 * m_toolHolder. The tool's mouse callbacks, the powder animation and button events then handle the
 * powder, brush and photo stages. ActiveToolId holds the stage in use. AllFingerZoneChecked ends
 * that stage, saves it under "FP_" plus the tool object's name, reports it to the buttons and
 * clears it. On a later load the saved stage is replayed with m_isRestoring set, and Initialize
 * must run before any other call because it creates the mask list and subscribes the handlers.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using UnityEngine;

namespace Assets.Scripts.Core.Fingerprinting 
{
    public class FingerprintingController : MonoBehaviour 
    {
        #region Fields

        [SerializeField]
        private GameObject m_background;
        [SerializeField]
        private GameObject m_toolHolder;
        [SerializeField]
        private GameObject m_maskHolder;

        [SerializeField]
        private GameObject m_fingerPrintingSpiteMask;
        
        [SerializeField]
        private List<FingerprintingTool> m_fingerprintingTools = new List<FingerprintingTool>();
        [SerializeField]
        private GameObject m_powderAnimationPrefab;
        [SerializeField]
        private GameObject m_brushAnimationPrefab;
        [SerializeField]
        private GameObject m_brushFlyObject;

        /// <summary>
        /// Tool instance made by LoadFingerprintingTool; while it compares non-null, further load
        /// events are ignored. CloseFingerprintingTool destroys its object without clearing the
        /// field, and Unity's overloaded == then makes it compare null, so the next load creates a
        /// new tool.
        /// </summary>
        private FingerprintingTool m_toolFingerprinting;
        /// <summary>
        /// Id of the stage in use: "powder", "brush" or "photo" as used in these files, and empty
        /// when none. It is set from the FP button event and cleared by AllFingerZoneChecked and by
        /// the photo click.
        /// </summary>
        private string m_activeToolId = string.Empty;
        private int m_hintCount;
        /// <summary>
        /// True only while LoadFingerprintingTool replays a saved stage; AllFingerZoneChecked reads
        /// it to show the brush button at once instead of flying the brush to it.
        /// </summary>
        private bool m_isRestoring;

        /// <summary>
        /// Masks stamped by AddSpriteMask for the stage in progress, kept so new ones can be spaced
        /// from them; created in Initialize.
        /// </summary>
        private List<GameObject> m_spriteMaskList;

        #endregion Fields

        #region Properties

        public string ActiveToolId
        {
            get
            {
                return m_activeToolId;
            }
            set
            {
                m_activeToolId = value;
            }
        }

        #endregion Properties

        #region Public methods

        public void Initialize () 
        {
            // Keeps the controller alive across scene loads, so its event subscriptions and state
            // persist.
            DontDestroyOnLoad(gameObject);
            m_spriteMaskList = new List<GameObject>();

            // The hint count is read once from the current profile and pushed out at once so
            // listeners can show it.
            m_hintCount = Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.HintCount;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeHintCount(m_hintCount);
            InitEvents();
		}

        private void InitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLoadFingerprintingToolEvent += LoadFingerprintingTool;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAllFingerZoneCheckedEvent += AllFingerZoneChecked;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnActiveButtonFPEvent += CheckingToolActive;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseFingerprintingEvent += CloseFingerprintingTool;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnHelpButtonClickEvent += OnHelpClick;
        }

        private void LoadFingerprintingTool(string patch)
        {
            // Only one tool at a time: a load while one is open does nothing, even if patch names
            // another prefab.
            if (m_toolFingerprinting == null)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnLoadFingerprintingToolUI(patch);
                // patch is appended to the prefab folder path, so it must name a prefab in that
                // folder.
                m_toolFingerprinting = ObjectCreator<FingerprintingTool>.Create("Prefabs/Application/Fingerprinting/" + patch, m_toolHolder.transform);
                m_toolFingerprinting.Initialize();
                m_background.SetActive(true);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnDeactiveMapHubController();
                Singleton<ApplicationContainer>.Instance.EventHolder.CameraTouchHandlerSetActive(false);

                Singleton<ApplicationContainer>.Instance.AudioController.PlaySelectedRandomMusic(new List<string>{"HO_Game_1", "HO_Game_2", "HO_Game_3"});

                // The saved value is the stage last finished for this tool, keyed by the tool
                // object's name; null means nothing was saved, so the tool starts fresh.
                string prevStatus = Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.GetStateStringValue("FP_" + m_toolFingerprinting.name);
                if (prevStatus != null)
                {
                    m_isRestoring = true;
                    // A saved brush means powder was done too, so the powder stage is replayed
                    // first to lift the cover image and open the colliders.
                    if (prevStatus == "brush")
                    {
                        CheckingToolActive("powder");
                        AllFingerZoneChecked();
                        // A finished brush stage had swept every zone the powder replay opened.
                        foreach (var fpTool in m_toolFingerprinting.AllToolColliders)
                        {
                            fpTool.SetActive(false);
                        }
                    }
                    // Replays the saved stage itself; for a saved "powder" this is the only
                    // replay, and each replay saves the same value again.
                    CheckingToolActive(prevStatus);
                    AllFingerZoneChecked();
                    m_isRestoring = false;
                }
            }
        }

        /// <summary>
        /// Hides the background and destroys the tool and every stamped mask; Unity's Destroy takes
        /// effect at the end of the frame.
        /// </summary>
        void CloseFingerprintingTool()
        {
            m_background.SetActive(false);

            if (m_toolFingerprinting != null)
            {
                Destroy(m_toolFingerprinting.gameObject);
            }

            ActiveToolId = string.Empty;
            m_spriteMaskList.Clear();
            foreach (Transform mask in m_maskHolder.transform)
            {
                Destroy(mask.gameObject);
            }
        }
        #endregion Public methods

        /// <summary>
        /// Reached each frame the mouse is held over the tool while powder or brush is active, but
        /// it stamps a mask at the cursor only in the brush stage.
        /// </summary>
        public void AddSpriteMask()
        {
            if (ActiveToolId == "powder")
                return;

            // Casting to Vector2 drops the depth, and every mask is placed at z 100, so the
            // distance check below compares positions in the plane.
            Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var spritePos = new Vector3(pos.x, pos.y, 100f);
            foreach (var mask in m_spriteMaskList)
            {
                float dist = Vector3.Distance(spritePos, mask.transform.position);
                // Example: a mask at (1.00, 2.00) and the cursor at (1.05, 2.00) give 0.05, under
                // 0.1, so no new mask is stamped; a held button does not pile masks on one spot.
                if (dist < 0.1f)
                {
                    return;
                }
            }
            var next = Instantiate(m_fingerPrintingSpiteMask, m_maskHolder.transform);
            next.transform.position = spritePos;
            m_spriteMaskList.Add(next);

            // Each mask gets its own brush animation as a child, placed on the mask.
            var newAnimInst = Instantiate(m_brushAnimationPrefab, next.transform);
            newAnimInst.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Handler for the FP button event; choosing a tool only stores its id.
        /// </summary>
        void CheckingToolActive(string id)
        {
            ActiveToolId = id;
        }

        /// <summary>
        /// Ends the stage named by ActiveToolId, from the powder animation's end, from the replay
        /// in LoadFingerprintingTool or from the zones-checked event. Whatever the id, it then
        /// saves and reports the stage, resets the cursor, clears ActiveToolId and removes the
        /// masks.
        /// </summary>
        void AllFingerZoneChecked()
        {
            switch (ActiveToolId)
            {
                case "powder":
                    m_toolFingerprinting.HiddingImage.SetActive(false);
                    // Powder stage: lifts the cover and shows the fingerprint only outside sprite
                    // masks, so masks stamped during the brush stage hide it where brushed; then
                    // opens every zone collider.
                    m_toolFingerprinting.DirtyFingerprinting.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
                    foreach (var fpTool in m_toolFingerprinting.AllToolColliders)
                    {
                        fpTool.SetActive(true);
                    }
                break;
                case "brush":
                    // Brush stage: hides the fingerprint sprite as a whole.
                    m_toolFingerprinting.DirtyFingerprinting.gameObject.SetActive(false);
                    if (m_isRestoring)
                    {
                        Singleton<ApplicationContainer>.Instance.UIController.IngamePanel.BrushFPButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        BrushFly();
                    }

                    // Tutorial steps are flagged by keys made from TUTORIAL_STEP_NUMBER plus the
                    // step. When step 213 has no key, it is closed and marked, then step 214 is
                    // shown and marked at once.
                    if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 213))
                    {
                        Debug.Log("close step 213");
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyNeonTutorialArrow();
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 213, 1);

                        int tutorialStep = 214;
                        Debug.Log("call step " + tutorialStep);
                        TutorialData data = new TutorialData
                        {
                            NeedOkBtn = false,
                            Step = tutorialStep,
                            IsHidPanel = true,
                            Texts = new List<string>
                            {
                                I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", tutorialStep))
                            }
                        };
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(data);
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 214, 1);
                    }
                break;
            }
            // Saved before ActiveToolId is cleared; LoadFingerprintingTool reads this key to
            // replay the stage.
            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState("FP_" + m_toolFingerprinting.name, ActiveToolId);
            Singleton<ApplicationContainer>.Instance.SetDefaultCursor();
            // Buttons learn which stage ended before the id is reset below.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnActiveFPButtons(ActiveToolId);
            ActiveToolId = string.Empty;

            m_spriteMaskList.Clear();
            foreach (Transform mask in m_maskHolder.transform)
            {
                Destroy(mask.gameObject);
            }
        }

        /// <summary>
        /// Starts the powder stage's animation; the stage only ends when the animation raises
        /// OnFinish.
        /// </summary>
        public void PlayPowderAnimation()
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("FP_SOUND/Powder/Powder");
            var newAnimInst = m_toolFingerprinting.CreatePowderAnimation();

            newAnimInst.OnFinish += OnFinishPowderAmimation;
        }

        private void OnFinishPowderAmimation()
        {
            // Sets the id directly, not from the chosen button, so the powder branch of
            // AllFingerZoneChecked runs.
            ActiveToolId = "powder";
            AllFingerZoneChecked();

            // Step 211 is shown when its key is absent.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 211))
            {
                Debug.Log("Tutorial step = " + 211);
                int tutorialStep = 211;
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

        void OnHelpClick()
        {
            // Help is shown only while a tool is loaded; pressing OK sends the unpause event.
            if (m_toolFingerprinting != null)
            {
				string message = I2.Loc.LocalizationManager.GetTranslation("Help/help_fingerprinting");
				Action onOk = () => Singleton<ApplicationContainer>.Instance.EventHolder.OnSetGamePaused(false);

				Singleton<ApplicationContainer>.Instance.UIController.ShowMessageDialog(message, onOk);
            }
        }

        /// <summary>
        /// End effect of the brush stage: the fly object starts at the cursor and moves along a
        /// sine path to the brush button in 1.3 seconds, and only on arrival is the button shown.
        /// </summary>
        private void BrushFly()
        {
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            m_brushFlyObject.transform.position = pos;
            m_brushFlyObject.SetActive(true);

            StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusMoveWorldPosition(
                m_brushFlyObject.transform,
                m_brushFlyObject.transform.position,
                Singleton<ApplicationContainer>.Instance.UIController.IngamePanel.BrushFPButton.transform.position,
                1.3f,
                () =>
                {
                    m_brushFlyObject.SetActive(false);
                    Singleton<ApplicationContainer>.Instance.UIController.IngamePanel.BrushFPButton.gameObject.SetActive(true);
                }));
        }
    }
}
