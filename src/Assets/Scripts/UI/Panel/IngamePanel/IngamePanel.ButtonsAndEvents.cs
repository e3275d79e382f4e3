/*
 * Handles the in-game panel's button presses and subscribes the panel's own handlers to the shared
 * EventHolder. Each button handler works through ApplicationContainer.Instance: it may play a
 * sound, read and write tutorial step flags in GameState, and raise EventHolder calls that other
 * systems act on. The panel keeps some state across these handlers: m_factPlateOpened tracks the
 * decryption note, and m_movingTaskObjectsList holds the flying task objects that a reload
 * destroys. InitEvents is the entry point for the event side, and the panel reacts to game events
 * only after it has run.
 */
using System;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Level.LocationOverview;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.UI.Tools;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.IngamePanel
{
    public partial class IngamePanel : ObjectPanel
    {
        #region UIEvents

        /// <summary>
        /// While the tutorial is active, this checks the step keys in a fixed order (4, 20, 29,
        /// 139, 156, 18) and acts only on the first key not yet stored. A missing 4, 20 or 29 is
        /// marked as done; a missing 139, 156 or 18 closes the current step instead. Example: with
        /// 4 and 20 stored but 29 absent, only 29 is set. When every key is present, nothing in the
        /// chain runs.
        /// </summary>
        public void OnStarBuildingButtonClick()
        {
            ApplicationContainer.Instance.AudioController.PlaySound("starbuild/EnterMap EnterStarbuild");

            if (ApplicationContainer.Instance.TutorialController.IsActive)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 4))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 4, 1);
                }
                else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 20))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 20, 1);
                }
                else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 29))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 29, 1);
                }
                else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 139))
                {
                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                }
                else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 156))
                {
                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                }
                else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 18))
                {
                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                }
            }

            // This runs on every press, tutorial or not, so the first branch of the chain above
            // can only fire on a press where step 4 had never been written before.
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 4, 1);

            // Closes the current step and hides the panel's tutorial overlay. ClosePanelTutorial
            // is also subscribed to OnCloseStepTutorialEvent in InitEvents.
            ApplicationContainer.Instance.EventHolder.OnCloseStep();
            ClosePanelTutorial();

            // The step is closed again before the switch. The map and puzzle are unloaded before
            // the star building opens, and the panel swaps to its star-building elements last.
            ApplicationContainer.Instance.EventHolder.OnCloseStep();
            ApplicationContainer.Instance.EventHolder.OnUnloadMap();
            ApplicationContainer.Instance.EventHolder.UnloadPuzzle();
            ApplicationContainer.Instance.EventHolder.OnStarBuildingOpen();
            ActiveElementsForStarBuilding();
        }

        /// <summary>
        /// During the tutorial the current step is closed on this press. The erase action itself is
        /// left to whatever listens on EventHolder.
        /// </summary>
        public void OnEraseButtonClick()
        {
            if (ApplicationContainer.Instance.TutorialController.IsActive)
            {
                ApplicationContainer.Instance.EventHolder.OnCloseStep();
            }

            ApplicationContainer.Instance.EventHolder.OnEraseButtonClick();
        }

        public void OnHelpButtonClick()
        {
            ApplicationContainer.Instance.EventHolder.OnHelpButtonClick();
        }

        /// <summary>
        /// Pauses the game while the confirmation dialog is open. Both the yes and the no callbacks
        /// unpause it, so either answer resumes play.
        /// </summary>
        public void OnReloadButtonClick()
        {
            ApplicationContainer.Instance.EventHolder.OnSetGamePaused(true);

            ApplicationContainer.Instance.UIController.ShowYesNoDialog(
                LocalizationManager.GetTranslation("common/restart_button"),
                () => {
                    ApplicationContainer.Instance.EventHolder.OnReloadButtonClick();
                    // Destroys the task objects still in flight. Entries that are already
                    // destroyed compare equal to null in Unity and are skipped.
                    foreach (var objectToMove in m_movingTaskObjectsList)
                    {
                        if (objectToMove != null)
                        {
                            Destroy(objectToMove);
                        }
                    }

                    // The hint progress line is reset only when it is currently shown.
                    if (m_progresHintLine.gameObject.activeSelf)
                    {
                        m_progresHintLine.fillAmount = 0;
                    }

                    // Clearing the list after destroying its objects leaves no stale references
                    // for the restarted level.
                    m_movingTaskObjectsList.Clear();

                    ApplicationContainer.Instance.EventHolder.OnSetGamePaused(false);
                },
                () => {
                    ApplicationContainer.Instance.EventHolder.OnSetGamePaused(false);
                });
        }

        /// <summary>
        /// Unloads the puzzle first, then returns to the main hub.
        /// </summary>
        public void OnPuzzleCloseButtonClick()
        {
            ApplicationContainer.Instance.EventHolder.UnloadPuzzle();
            ApplicationContainer.Instance.EventHolder.ShowMainHub();
        }

        /// <summary>
        /// Flips m_factPlateOpened and then slides m_decryptionNote over 0.3 seconds in the
        /// direction the new value calls for. Example: when the flag goes from false to true, the
        /// note moves from the closed position to the opened one.
        /// </summary>
        public void OnDecryptionFactsButtonClick()
        {
            m_factPlateOpened = !m_factPlateOpened;

            if (m_factPlateOpened)
            {
                StartCoroutine(
                    ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove(m_decryptionNote, m_decryptionNoteClosedPosition, m_decryptionNoteOpenedPosition, 0.3f)
                );
            }
            else if (!m_factPlateOpened)
            {
                StartCoroutine(
                    ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove(m_decryptionNote, m_decryptionNoteOpenedPosition, m_decryptionNoteClosedPosition, 0.3f)
                );
            }
        }

        /// <summary>
        /// Reached through OnShowDecryptionWordEvent. If the plate is closed, the toggle above
        /// opens it; if it is open, it stays open. index must be a valid position in
        /// m_decryptionFacts.
        /// </summary>
        private void ShowDecryptionWord(string word, int index)
        {
            if (!m_factPlateOpened)
            {
                OnDecryptionFactsButtonClick();
            }
            // The text is emptied first so DOText types the word in from nothing rather than from
            // the previous word.
            m_decryptionFacts[index].text = String.Empty;
            m_decryptionFacts[index].gameObject.SetActive(true);
            // Duration is word.Length / 20, a constant typing speed of 20 characters per second: a
            // 40-character word takes 2 seconds, and an empty word takes 0.
            var tween = m_decryptionFacts[index].DOText(word, word.Length / 20f).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Marks tutorial step 4 and hides the panel tutorial before closing the current step and
        /// loading the mirror room.
        /// </summary>
        public void OnMirrorHalClick()
        {
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 4, 1);
            ClosePanelTutorial();

            ApplicationContainer.Instance.EventHolder.OnCloseStep();
            ApplicationContainer.Instance.EventHolder.OnLOadMirrorRoom();
        }

        /// <summary>
        /// While the tutorial is active, only the first matching branch runs. A missing 139 is
        /// marked first, then a missing 156. Step 18 is marked only once 14 is stored. Step 162 is
        /// marked only once 161 is stored, and that branch also turns the map pins on. Example:
        /// with 139, 156 and 14 stored and 18 absent, the third branch closes the step and sets 18.
        /// With 14 absent, the check falls through to the 161/162 pair.
        /// </summary>
        public void OnStarMenuButtonClick()
        {
            ApplicationContainer.Instance.AudioController.PlaySound("starbuild/Enter StarBuy");

            if (ApplicationContainer.Instance.TutorialController.IsActive)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 139))
                {
                    ApplicationContainer.Instance.EventHolder.OnCloseStep();

                    // Each matching branch moves the star-buy button under m_starBuildingPanel.
                    // Assigning transform.parent keeps the button's world position.
                    m_starBuyButton.transform.parent = m_starBuildingPanel.transform;

                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 139, 1);
                }
                else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 156))
                {
                    ApplicationContainer.Instance.EventHolder.OnCloseStep();

                    m_starBuyButton.transform.parent = m_starBuildingPanel.transform;

                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 156, 1);
                }
                else if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 14) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 18))
                {
                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                    
                    m_starBuyButton.transform.parent = m_starBuildingPanel.transform;

                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 18, 1);
                }
                else if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 161) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 162))
                {
                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                    ApplicationContainer.Instance.EventHolder.MapPinsSetActive(true);

                    m_starBuyButton.transform.parent = m_starBuildingPanel.transform;

                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 162, 1);
                }
            }
            
            // Opens the star menu on the Quest tab, whether or not a tutorial branch ran, and
            // closes the inventory, documents and characters windows.
            ApplicationContainer.Instance.EventHolder.OnShowStarMenuWindow(TaskWindowTab.Quest, false);
            ApplicationContainer.Instance.EventHolder.CloseInventoryWindow();
            ApplicationContainer.Instance.EventHolder.CloseDocumentsWindow();
            ApplicationContainer.Instance.EventHolder.CloseCharactersPanel();
        }

        /// <summary>
        /// Skips the current card and then deactivates all items.
        /// </summary>
        public void OnSkipCardButtonClick()
        {
            ApplicationContainer.Instance.EventHolder.OnSkipCardButtonClick();
            ApplicationContainer.Instance.EventHolder.OnAllItemsDeactivate();
        }

        /// <summary>
        /// Closes the three side windows, then picks what to start. With no completed levels it
        /// loads level 0 directly. Otherwise, unless m_nextLevelNumber is -1, it previews the level
        /// after LAST_COMPLETE_LEVEL_NUMBER, which reads as 0 when absent.
        /// </summary>
        public void OnPlayButtonClick()
        {
            ApplicationContainer.Instance.EventHolder.CloseInventoryWindow();
            ApplicationContainer.Instance.EventHolder.CloseDocumentsWindow();
            ApplicationContainer.Instance.EventHolder.CloseCharactersPanel();

            if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() < 1)
            {
                ApplicationContainer.Instance.EventHolder
                    .OnLevelLoad(0, null);
            }
            else if (m_nextLevelNumber != -1)
            {
                // The previewed number comes from GameState, not from m_nextLevelNumber, which
                // only decides whether the preview happens. Example: if the last completed level
                // is 5, level 6 is previewed.
                ApplicationContainer.Instance.EventHolder
                    .OnShowLevelPreview(ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(ApplicationContainer.Instance.GlobalConst.LAST_COMPLETE_LEVEL_NUMBER, 0) + 1, null);
            }
        }

        /// <summary>
        /// The tip depends only on the completed-level count: fewer than 210 completed levels shows
        /// the chapter-blocked text, and 210 or more shows the all-complete text.
        /// </summary>
        public void OnPlayButtonNonInteractableClick()
        {
            if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() < 210)
            {
                ApplicationContainer.Instance.UIController.ShowTips(LocalizationManager.GetTranslation("common/level_blocked_by_chapter"), null);
            }
            else
            {
                ApplicationContainer.Instance.UIController.ShowTips(LocalizationManager.GetTranslation("common/all_levels_complete"), null);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Only adds handlers and never removes them, so it should run once per panel. A second
        /// call would attach every handler again, and each event would then invoke it twice.
        /// </summary>
        public void InitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnLevelStartEvent += StartLevel;
            ApplicationContainer.Instance.EventHolder.OnAssemblyPuzzleActiveEvent += ActiveElementsForAssemblyPuzzle;
            ApplicationContainer.Instance.EventHolder.OnDecryptionPuzzleActiveEvent += ActiveElementsForDecryptionPuzzle;
            ApplicationContainer.Instance.EventHolder.OnAddScoreEvent += AddScoreCount;
            ApplicationContainer.Instance.EventHolder.OnChangeTimInIngamePanelEvent += ChangeTime;
            ApplicationContainer.Instance.EventHolder.OnChangePairInIngamePanelEvent += ChangePairCount;
            ApplicationContainer.Instance.EventHolder.OnChangePlayerScoreEvent += ChangePlayerScore;
            ApplicationContainer.Instance.EventHolder.OnChangeBotScoreEvent += ChangeBotScore;
            ApplicationContainer.Instance.EventHolder.OnChangeHintCountEvent += ChangeHintCount;
            ApplicationContainer.Instance.EventHolder.OnChangeEraseCountEvent += ChangeEraseCount;
            ApplicationContainer.Instance.EventHolder.OnWotchCountChangeEvent += ChangeWotchCount;
            ApplicationContainer.Instance.EventHolder.OnCristalFaundEvent += ChangeProgresHint;
            ApplicationContainer.Instance.EventHolder.OnChangeMovesInIngamePanelEvent += ChangeMoves;
            // The same method the buttons call directly, so a tutorial close from elsewhere also
            // hides the panel's tutorial overlay.
            ApplicationContainer.Instance.EventHolder.OnCloseStepTutorialEvent += ClosePanelTutorial;
            ApplicationContainer.Instance.EventHolder.OnSetTaskMatchThreeEvent += M3_SetTasksOnLevel;
            ApplicationContainer.Instance.EventHolder.OnM3CollectTaskItemEvent += M3_MakeFlyTaskItem;
            ApplicationContainer.Instance.EventHolder.OnReloadIngamePanelEvent += ReloadPanel;
            ApplicationContainer.Instance.EventHolder.OnRainbowProgressLineChangeEvent += RainbowProgressLineChangeSize;
            ApplicationContainer.Instance.EventHolder.OnShowTutorialTextEvent += ShowTutorialText;
            ApplicationContainer.Instance.EventHolder.OnLevelCompleteEvent += LevelProgresComplete;
            ApplicationContainer.Instance.EventHolder.OnRestartButtonChangeInteractableEvent += RestartButtonChangeInteractable;
            ApplicationContainer.Instance.EventHolder.OnChangeSiluetItemsEvent += OnChangeSiluetItems;
            ApplicationContainer.Instance.EventHolder.OnChangeWordsEvent += OnChangeWords;
            ApplicationContainer.Instance.EventHolder.UpdateStarCountEvent += UpdateStarCount;
            ApplicationContainer.Instance.EventHolder.OnActiveElementsForStarBuildingEvent += ActiveElementsForStarBuilding;
            ApplicationContainer.Instance.EventHolder.ShowBattleAnimationEvent += ShowBattleAnimation;
            ApplicationContainer.Instance.EventHolder.OnRestartBotEvent += RestartBotUI;
            ApplicationContainer.Instance.EventHolder.OnSetActivateButtonEvent += SetActiveButton;
            ApplicationContainer.Instance.EventHolder.SetHintActiveEvent += SetHintActive;
            ApplicationContainer.Instance.EventHolder.OnSetCurrentCHapterNumberEvent += SetCurrentChapterNumber;
            ApplicationContainer.Instance.EventHolder.OnBotStopEvent += DeactivateBotPanel;
            ApplicationContainer.Instance.EventHolder.OnDestroyM3LevelEvent += OnDestroyM3Level;
            ApplicationContainer.Instance.EventHolder.OnSetActiveToStarBuildingMenuEvent += SetActiveToStarBuildingMenu;
            ApplicationContainer.Instance.EventHolder.OnGetBoxPositionEvent += GetBoxPosition;
            ApplicationContainer.Instance.EventHolder.OnDecreaseBoxCountEvent += OnDecreaseBoxCount;
            ApplicationContainer.Instance.EventHolder.OnSetAvatarIndexEvent += SetPlayerAvatar;
            ApplicationContainer.Instance.EventHolder.OnSetBotAvatarEvent += SetBotAvatar;
            ApplicationContainer.Instance.EventHolder.OnSetEraseInteractableEvent += OnEraseSetInteractable;
            ApplicationContainer.Instance.EventHolder.OnSetBackgroundEvent += SetBackground;
            ApplicationContainer.Instance.EventHolder.OnSetActiveStarBuildingControlsEvent += SetActiveStarBuildingControls;
            ApplicationContainer.Instance.EventHolder.OnToggleMatchControlsEvent += ToggleMatchControls;
            ApplicationContainer.Instance.EventHolder.OnOutOfMovesEvent += CallOutOfMoves;
            ApplicationContainer.Instance.EventHolder.OnInitializationLocationOverviewEvent += InitialazeLocationOverview;
            ApplicationContainer.Instance.EventHolder.OnCollectToolUiEvent += CollectToolAction;
            ApplicationContainer.Instance.EventHolder.OnLoadLocationOverviewEvent += OnLoadLevelPreviewLocation;
            ApplicationContainer.Instance.EventHolder.OnCloseLocationOverviewEvent += CloseUILevelPreviewLocation;
            ApplicationContainer.Instance.EventHolder.OnLoadToolsInspectionPresetEvent += OnLoadToolsInspection;
            ApplicationContainer.Instance.EventHolder.OnSetActiveFindToolCommentEvent += ShowTIComment;
            // Both profile changes and map-pin switches run FindNextLevel.
            ApplicationContainer.Instance.EventHolder.OnProfileChangedEvents += FindNextLevel;
            ApplicationContainer.Instance.EventHolder.OnSwitchMapPinsEvents += FindNextLevel;
            ApplicationContainer.Instance.EventHolder.OnSetProgressLineTIEvent += SetProgressLineTI;
            ApplicationContainer.Instance.EventHolder.OnCloseToolsInspectionPresetEvent += CloseCompleteUITI;
            ApplicationContainer.Instance.EventHolder.OnAllToolsInspectedEvenet += AllToolInspected;
            ApplicationContainer.Instance.EventHolder.OnSetActiveElementsForCameraMoveEvent += SetActiveElementsForCameraMove;
            ApplicationContainer.Instance.EventHolder.OnShowDialogPanelEvent += ActiveElementForDialog;
            ApplicationContainer.Instance.EventHolder.OnActiveFPButtonsEvent += ActiveFPButtons;
            ApplicationContainer.Instance.EventHolder.OnSetActiveCompleteFPButtonEvent += SetActiveCompleteFPButton;
            ApplicationContainer.Instance.EventHolder.OnLoadFingerprintingToolUIEvent += LoadFingerprinting;
            ApplicationContainer.Instance.EventHolder.OnCloseFingerprintingEvent += CloseFingerprintingUI;
            ApplicationContainer.Instance.EventHolder.OnCreateTutorialArrowEvent += CreateTutorialArrow;
            ApplicationContainer.Instance.EventHolder.OnDestroyTutorialArrowEvent += DestroyTutorialArrow;
            ApplicationContainer.Instance.EventHolder.OnCreateNeonTutorialArrowEvent += CreateNeonTutorialArrow;
            ApplicationContainer.Instance.EventHolder.OnDestroyNeonTutorialArrowEvent += DestroyNeonTutorialArrow;
            // This subscription is the only route into the private ShowDecryptionWord handler.
            ApplicationContainer.Instance.EventHolder.OnShowDecryptionWordEvent += ShowDecryptionWord;
            ApplicationContainer.Instance.EventHolder.OnSetActiveHoTimerModifingEvent += HoTimerLastTimeChange;
            ApplicationContainer.Instance.EventHolder.OnHoTimerFillImageEvent += ChaneFillHoProgressLine;
            ApplicationContainer.Instance.EventHolder.OnShowMainHubEvent += ActiveElementforMainHub;
            ApplicationContainer.Instance.EventHolder.OnSetStarHOProgressBarEvent += SetProgressBarStarSprite;
            ApplicationContainer.Instance.EventHolder.OnFillProgressLineEvent += FillProgressLineHO;
            ApplicationContainer.Instance.EventHolder.OnSetActiveHubButtonEvent += SetActiveHubButton;
            ApplicationContainer.Instance.EventHolder.OnTIComentsPanelCloseEvent += OnTiComentsPanelClouse;
            ApplicationContainer.Instance.EventHolder.OnIngamePanelCloseBottomTabsEvent += CloseAllButtons;
            // Two different events share ShowCharactersPanelMark.
            ApplicationContainer.Instance.EventHolder.OnShowCharactersPanelEvent += ShowCharactersPanelMark;
            ApplicationContainer.Instance.EventHolder.OnShowCharactersEvent += ShowCharactersPanelMark;
            ApplicationContainer.Instance.EventHolder.OnChangeTaskCounterOnM3Event += ChangeTaskCounterOnMatchThree;
        }

        #endregion

    }
}
