/*
 * Runs the fingerprinting minigame and the hub navigation tabs for the in-game panel. The powder,
 * brush and photo tool buttons unlock one after another through ActiveFPButtons. The brush and
 * photo handlers also run one-time tutorial steps, whose progress is saved as GameState keys at
 * TUTORIAL_STEP_NUMBER plus the step number. LoadFingerprinting moves the world camera and resets
 * the fingerprinting controls, and closing or completing the minigame returns to the main hub
 * through EventHolder. The Items, Documents and Characters tab handlers open windows through
 * EventHolder, then call CloseAllButtons before they highlight their own tab.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.UI.Tools;
using DG.Tweening;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.IngamePanel
{
    public partial class IngamePanel : ObjectPanel
    {
        /// <summary>
        /// Handle of the running timer pulse so HoTimerLastTimeChange(false) can stop it; reset to
        /// null once stopped.
        /// </summary>
        private Coroutine m_hoTimerScaleCoroutine;

        /// <summary>
        /// Brush tool button: plays the pickup sound, switches to the brush cursor, reports the
        /// active tool and hides the brush button until CloseFingerprintingUI shows it again.
        /// </summary>
        public void OnBrushButtonFP()
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("FP_SOUND/Brush/Take_Item_2");
            Singleton<ApplicationContainer>.Instance.SetBrushCursor();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnActiveButtonFP("brush");
            m_brushFPButton.gameObject.SetActive(false);
            // Tutorial step 211 is handled only while its GameState key is absent; this block sets
            // that key, so later brush clicks skip the tutorial.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 211))
            {
                Debug.Log("close step 211");
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyTutorialArrow();
                // Step 211 is stored as done before step 212 is shown, so the close and the next
                // step stay in order even if a handler reads GameState.
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 211, 1);
                var tutorialStepNumber = 212;

                Debug.Log($"call step {tutorialStepNumber}");

                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(new TutorialData()
                {
                    NeedOkBtn = false,
                    Step = tutorialStepNumber,
                    Texts = new List<string>() { LocalizationManager.GetTranslation($"Tutorial/Tutorial_step_{tutorialStepNumber}") },
                    IsHidPanel = true,
                });

                // The first neon arrow for step 212; the same model object is then edited and sent
                // again for a second arrow.
                var neonTutorialArrow = new NeonTutorialArrow()
                {
                    ArrowIndex = 0,
                    ArrowLayer = "UI",
                    ArrowParent = Singleton<ApplicationContainer>.Instance.ToolsInspectionController.transform,
                    ArrowPosition = new Vector3(3f, -1.3f, 100f),
                    ArrowRotation = new Vector3(0, 0, 165)

                };

                Singleton<ApplicationContainer>.Instance.EventHolder.OnCreateNeonTutorialArrow(neonTutorialArrow);

                neonTutorialArrow.ArrowIndex = 2;
                neonTutorialArrow.ArrowLayer = "UI";
                neonTutorialArrow.ArrowParent = Singleton<ApplicationContainer>.Instance.ToolsInspectionController.transform;
                neonTutorialArrow.ArrowPosition = new Vector3(0f, -3f, 100f);
                neonTutorialArrow.ArrowRotation = Vector3.zero;
                // With DestroyArrow false, CreateNeonTutorialArrow keeps the earlier arrow in
                // m_listOfNeonArrows instead of destroying it, so both arrows stay on screen
                // together.
                neonTutorialArrow.DestroyArrow = false;

                Singleton<ApplicationContainer>.Instance.EventHolder.OnCreateNeonTutorialArrow(neonTutorialArrow);

                // Marks step 212 as shown so it is not offered again.
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 212, 1);
            }
        }

        /// <summary>
        /// Photo tool button: after the sound, cursor change and active-tool event, help and close
        /// become non-interactable; ActiveElementsForFingerprinting is what sets them back to
        /// interactable.
        /// </summary>
        public void OnPhotoButtonFP()
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("FP_SOUND/Brush/Take_Item_3");
            Singleton<ApplicationContainer>.Instance.SetPhotoCursorNo();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnActiveButtonFP("photo");
            m_helpFPButton.interactable = false;
            m_closeFPButton.interactable = false;
            // Tutorial step 215 runs once: its key is written at the end of this block.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 215))
            {
                Debug.Log("close step 215");

                Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyTutorialArrow();

                Singleton<ApplicationContainer>.Instance.EventHolder.OnCreateNeonTutorialArrow(
                   new NeonTutorialArrow()
                   {
                       ArrowIndex = 0,
                       ArrowLayer = "UI",
                       ArrowParent = Singleton<ApplicationContainer>.Instance.ToolsInspectionController.transform,
                       ArrowPosition = new Vector3(-3f, -1.3f, 100f),
                       ArrowRotation = Vector3.zero
                   }
               );

                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 215, 1);
            }
        }

        /// <summary>
        /// Moves the world camera to (0, 0, -1000), then puts the fingerprinting controls into
        /// their starting state.
        /// </summary>
        private void LoadFingerprinting(string id)
        {
            Singleton<ApplicationContainer>.Instance.WorldCamera.transform.position = new Vector3(0, 0, -1000);
            ActiveElementsForFingerprinting();
        }

        /// <summary>
        /// Only raises the close event; the UI reset itself is done in CloseFingerprintingUI.
        /// </summary>
        public void OnCloseFingerprintringButton()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseFingerprinting();
        }

        /// <summary>
        /// Restores the default cursor, hides the minigame UI, shows the brush button that
        /// OnBrushButtonFP hid, and returns to the main hub.
        /// </summary>
        private void CloseFingerprintingUI()
        {
            Singleton<ApplicationContainer>.Instance.SetDefaultCursor();
            m_fingerprintingUIObject.SetActive(false);
            m_brushFPButton.gameObject.SetActive(true);
            Singleton<ApplicationContainer>.Instance.EventHolder.ShowMainHub();
        }

        /// <summary>
        /// Completion path: closes the minigame like the close button, then reports the current
        /// minigame as successfully completed to the storyline.
        /// </summary>
        public void OnCompleteFingerprintingButton()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseFingerprinting();
            m_fingerprintingUIObject.SetActive(false);
            Singleton<ApplicationContainer>.Instance.EventHolder.ShowMainHub();
            Singleton<ApplicationContainer>.Instance.StorylineController.CompleteCurrentMinigame(true);
        }

        /// <summary>
        /// id names the tool just used, and the next tool in the order powder, brush, photo becomes
        /// interactable. For example, "powder" enables only the brush, and "brush" enables only the
        /// photo. After "photo", all three are locked and the active tool is cleared with an empty
        /// string. Any other id changes nothing.
        /// </summary>
        private void ActiveFPButtons(string id)
        {
            switch (id)
            {
                case "powder":
                    PowderFPButton.gameObject.SetActive(true);
                    PowderFPButton.interactable = false;
                    m_brushFPButton.interactable = true;
                    m_photoFPButton.interactable = false;
                    break;
                case "brush":
                    PowderFPButton.interactable = false;
                    m_brushFPButton.interactable = false;
                    m_photoFPButton.interactable = true;
                    break;
                case "photo":
                    PowderFPButton.interactable = false;
                    m_brushFPButton.interactable = false;
                    m_photoFPButton.interactable = false;
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnActiveButtonFP(string.Empty);
                    break;
            }
        }

        /// <summary>
        /// The complete and close buttons are shown as opposites, so exactly one of them is
        /// visible; the photo button is locked either way.
        /// </summary>
        private void SetActiveCompleteFPButton(bool active)
        {
            m_photoFPButton.interactable = false;
            m_completeFPButton.gameObject.SetActive(active);
            m_closeFPButton.gameObject.SetActive(!active);
        }

        /// <summary>
        /// Starting state of the minigame: star-building and play controls are hidden, only the
        /// powder tool is interactable, and the close button is shown instead of complete.
        /// </summary>
        private void ActiveElementsForFingerprinting()
        {
            m_starBuyButton.gameObject.SetActive(false);
            m_playButton.gameObject.SetActive(false);
            m_playButtonNonInteractable.gameObject.SetActive(false);
            m_starBuildingPanel.gameObject.SetActive(false);
            m_fingerprintingUIObject.SetActive(true);
            m_completeFPButton.gameObject.SetActive(false);
            m_closeFPButton.gameObject.SetActive(true);
            PowderFPButton.interactable = true;
            m_brushFPButton.interactable = false;
            m_photoFPButton.interactable = false;
            m_helpFPButton.interactable = true;
            m_closeFPButton.interactable = true;
        }

        /// <summary>
        /// Only one plain tutorial arrow exists at a time because the previous one is destroyed
        /// first. With no parent given, the arrow goes under this panel. playAnimation is the name
        /// of an Animator bool that is set to true.
        /// </summary>
        private void CreateTutorialArrow(Vector3 arrowPosition, string playAnimation, Transform currentParent = null)
        {
            DestroyTutorialArrow();

            if (currentParent == null)
                currentParent = transform;

            m_tutorialArrowObject = Instantiate(m_tutorialArrowPrefab, currentParent).GetComponent<TutorialArrow>();
            m_tutorialArrowObject.transform.localPosition = arrowPosition;
            m_tutorialArrowObject.TutorialArrowAnimator.SetBool(playAnimation, true);
        }

        private void DestroyTutorialArrow()
        {
            if (m_tutorialArrowObject != null)
                Destroy(m_tutorialArrowObject.gameObject);
        }

        /// <summary>
        /// DestroyArrow true removes the current arrow and every listed one. DestroyArrow false
        /// starts a new list holding only the current arrow, and the new arrow is added to it.
        /// Example: arrow A, then B with false gives [A, B]. A third call C with false gives [B,
        /// C], so A is no longer tracked.
        /// </summary>
        private void CreateNeonTutorialArrow(NeonTutorialArrow arrowModel)
        {
            if (arrowModel.DestroyArrow)
            {
                DestroyNeonTutorialArrow();
            }
            else
            {
                m_listOfNeonArrows = new List<GameObject>() { m_tutorialNeonArrowObject };
            }

            if (arrowModel.ArrowParent == null)
                arrowModel.ArrowParent = transform;

            // ArrowIndex selects the prefab; an index outside the prefab collection throws before
            // any arrow is created.
            m_tutorialNeonArrowObject = Instantiate(m_tutorialNeonArrowsPrefabs[arrowModel.ArrowIndex], arrowModel.ArrowParent);
            m_tutorialNeonArrowObject.transform.localPosition = arrowModel.ArrowPosition;
            m_tutorialNeonArrowObject.transform.localEulerAngles = arrowModel.ArrowRotation;
            m_tutorialNeonArrowObject.transform.localScale = arrowModel.ArrowScale;

            // After a destroying call the list is empty, so the new arrow is not listed and is
            // tracked only through m_tutorialNeonArrowObject.
            if (m_listOfNeonArrows != null && m_listOfNeonArrows.Count > 0)
                m_listOfNeonArrows.Add(m_tutorialNeonArrowObject);

            arrowModel.SetLayerRecursively(m_tutorialNeonArrowObject.gameObject);
        }

        /// <summary>
        /// Destroys the current arrow and every listed arrow, then empties the list so a later call
        /// with DestroyArrow false starts fresh.
        /// </summary>
        private void DestroyNeonTutorialArrow()
        {
            if (m_tutorialNeonArrowObject != null)
                Destroy(m_tutorialNeonArrowObject);

            if (m_listOfNeonArrows != null && m_listOfNeonArrows.Count > 0)
            {
                int arrowListCount = m_listOfNeonArrows.Count;

                for (int i = 0; i < arrowListCount; i++)
                {
                    Destroy(m_listOfNeonArrows[i]);
                }

                m_listOfNeonArrows.Clear();
            }
        }

        /// <summary>
        /// true turns the timer text red and starts the pulse coroutine. false turns it green and
        /// stops the pulse if one is running.
        /// </summary>
        private void HoTimerLastTimeChange(bool active)
        {
            if (active)
            {
                m_time.color = Color.red;
                m_hoTimerScaleCoroutine = StartCoroutine(HoTimerScaleChanging());
            }
            else
            {
                m_time.color = m_colorGreen;
                if (m_hoTimerScaleCoroutine != null)
                {
                    StopCoroutine(m_hoTimerScaleCoroutine);
                    m_hoTimerScaleCoroutine = null;
                }
            }
        }

        /// <summary>
        /// Pulses forever. It scales from the panel's own localScale to m_timerScale over 1.5 s,
        /// then back to Vector3.one. The 1.6 s waits let each tween end before the next starts.
        /// Each tween is its own coroutine, so stopping this loop lets the current tween run to its
        /// end.
        /// </summary>
        private IEnumerator HoTimerScaleChanging()
        {
            while (true)
            {
                StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusScale(m_time.transform, transform.localScale, m_timerScale, 1.5f));
                yield return new WaitForSeconds(1.6f);
                StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusScale(m_time.transform, m_timerScale, Vector3.one, 1.5f));
                yield return new WaitForSeconds(1.6f);
            }
        }

        /// <summary>
        /// coef goes straight into Image.fillAmount, which Unity keeps in the range 0 to 1.
        /// </summary>
        private void ChaneFillHoProgressLine(float coef)
        {
            m_hoTimerFill.fillAmount = coef;
        }

        /// <summary>
        /// Leaving for the main menu unloads the puzzle, level and map, closes the overview, tools
        /// preset and windows, and stops the bot.
        /// </summary>
        public void OnMainMenuButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.UnloadPuzzle();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMainMenu();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadLevel();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadMap();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseLocationOverview();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseToolsInspectionPreset();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStop();
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseInventoryWindow();
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseDocumentsWindow();
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseCharactersPanel();
        }

        /// <summary>
        /// Opens settings and closes the three hub windows so none stays open behind it.
        /// </summary>
        public void OnOptionsButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSettingButtonClick();
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseInventoryWindow();
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseDocumentsWindow();
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseCharactersPanel();
        }

        /// <summary>
        /// Shows inventory and closes the other windows. CloseAllButtons must run before the shift,
        /// or the reset would undo this tab's highlight. Scroll raycasts are disabled while a
        /// window is open, and CloseAllButtons turns them back on.
        /// </summary>
        public void OnItemsButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.ShowInventoryWindow();
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseDocumentsWindow();
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseCharactersPanel();

            CloseAllButtons();

            m_itemsButtonTransform.localPosition += m_tabsShift;
            m_itemsGreenImage.SetActive(true);

            m_leftScroll.raycastTarget = false;
            m_rightScroll.raycastTarget = false;
        }

        /// <summary>
        /// Same pattern as the Items tab, for the documents window.
        /// </summary>
        public void OnDocumentsButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseInventoryWindow();
            Singleton<ApplicationContainer>.Instance.EventHolder.ShowDocumentsWindow();
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseCharactersPanel();

            CloseAllButtons();

            m_documentsButtonTransform.localPosition += m_tabsShift;
            m_documentsGreenImage.SetActive(true);

            m_leftScroll.raycastTarget = false;
            m_rightScroll.raycastTarget = false;
        }

        /// <summary>
        /// Unlike the other tabs, this handler sets no highlight; ShowCharactersPanelMark does that
        /// separately.
        /// </summary>
        public void OnCharactersButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseInventoryWindow();
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseDocumentsWindow();
            Singleton<ApplicationContainer>.Instance.EventHolder.ShowCharactersPanel();
        }

        private void ShowCharactersPanelMark()
        {
            CloseAllButtons();

            m_charactersButtonTransform.localPosition += m_tabsShift;
            m_charactersGreenImage.SetActive(true);

            m_leftScroll.raycastTarget = false;
            m_rightScroll.raycastTarget = false;
        }

        /// <summary>
        /// false does nothing here; it does not clear the characters highlight.
        /// </summary>
        private void ShowCharactersPanelMark(bool isShow)
        {
            if (isShow)
            {
                ShowCharactersPanelMark();
            }
        }

        /// <summary>
        /// Returns to the star-building map: closes windows and the location overview, opens star
        /// building, and turns camera touch handling back on.
        /// </summary>
        public void OnBackToMapButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseInventoryWindow();
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseDocumentsWindow();
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseCharactersPanel();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseLocationOverview();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStarBuildingOpen();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnActiveElementsForStarBuilding();
            Singleton<ApplicationContainer>.Instance.EventHolder.CameraTouchHandlerSetActive(true);
            Singleton<ApplicationContainer>.Instance.EventHolder.CameraTouchHandlerSetActiveTemporary(true);
            SetActiveStarBuildingControls(true);

            CloseAllButtons();
        }

        /// <summary>
        /// Returns to the main hub: deactivates the map hub and stops music before closing windows
        /// and showing the hub.
        /// </summary>
        public void OnBackToHubButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDeactiveMapHubController();
            Singleton<ApplicationContainer>.Instance.AudioController.StopMusic();
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseInventoryWindow();
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseDocumentsWindow();
            Singleton<ApplicationContainer>.Instance.EventHolder.CloseCharactersPanel();
            Singleton<ApplicationContainer>.Instance.EventHolder.ShowMainHub();
            SetActiveStarBuildingControls(true);

            CloseAllButtons();
        }

        /// <summary>
        /// Tab shifts are added to localPosition, so each highlight resets to the stored start
        /// first. For example, clicking Items twice leaves it at start plus m_tabsShift rather than
        /// start plus twice the shift.
        /// </summary>
        private void CloseAllButtons()
        {
            m_itemsButtonTransform.localPosition = m_itemsButtonStartPosition;
            m_itemsGreenImage.SetActive(false);

            m_documentsButtonTransform.localPosition = m_documentsButtonStartPosition;
            m_documentsGreenImage.SetActive(false);

            m_charactersButtonTransform.localPosition = m_charactersButtonStartPosition;
            m_charactersGreenImage.SetActive(false);

            m_leftScroll.raycastTarget = true;
            m_rightScroll.raycastTarget = true;
        }

        /// <summary>
        /// Locks or unlocks all five hub navigation buttons together.
        /// </summary>
        private void SetActiveHubButton(bool value)
        {
            m_toMapButton.interactable = value;
            m_toHubButton.interactable = value;
            m_itemsButton.interactable = value;
            m_documentsButton.interactable = value;
            m_charactersButton.interactable = value;
        }
    }
}
