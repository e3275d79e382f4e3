/*
 * Switches the in-game panel between its hub, dialog, earthquake and level-play layouts, and runs
 * the countdown that starts a bot battle. StartLevel records the chosen level model, derives flags
 * from its fields, resets score, box and silhouette UI, then picks a layout by the level's type
 * string. The bot setup reads the stored level model, so that model has to be assigned first. The
 * battle countdown chains coroutines through callbacks, each step starting the next when its timer
 * ends, and the last step hides the overlay, starts the bot and plays game music.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.IngamePanel
{
    public partial class IngamePanel : ObjectPanel
    {
        private void ActiveElementsForStarBuilding()
        {
            m_mainHubPanel.SetActive(true);
            m_starBuildingPanel.gameObject.SetActive(true);
            m_starBuyButton.gameObject.SetActive(true);
            m_starMainMenuButton.gameObject.SetActive(true);
            m_toMapButton.gameObject.SetActive(false);
            m_toHubButton.gameObject.SetActive(true);

            m_framePanel.gameObject.SetActive(false);
            m_topPanel.gameObject.SetActive(false);
            m_bottomPanel.gameObject.SetActive(false);
            m_boxPanel.SetActive(false);
            // The new-task mark is shown at full alpha when either the quest flag or the sbtask
            // flag is stored as 1, and kept transparent otherwise.
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue("new_quest_opened", 0) == 1 ||
                ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue("new_sbtask_opened", 0) == 1)
            {
                m_newTaskMark.color = new Color(1, 1, 1, 1);
            }
            else
            {
                m_newTaskMark.color = new Color(1, 1, 1, 0);
            }
            UpdateStarCount();
            m_puzzlePanel.gameObject.SetActive(false);

            m_locationOverviewObject.SetActive(false);

            m_toolsInspectionUIObject.SetActive(false);

            // An m_nextLevelNumber of -1 hides the normal play button and shows the
            // non-interactable variant in its place.
            if (m_nextLevelNumber != -1)
            {
                m_playButton.gameObject.SetActive(true);
                m_playButton.interactable = true;
                m_playButtonNonInteractable.gameObject.SetActive(false);
                m_playButtonNonInteractable.interactable = true;
            }
            else
            {
                m_playButton.gameObject.SetActive(false);
                m_playButton.interactable = true;
                m_playButtonNonInteractable.gameObject.SetActive(true);
                m_playButtonNonInteractable.interactable = true;
            }

            // Camera touch input is enabled in the hub layout; the dialog layout turns it off
            // again.
            ApplicationContainer.Instance.EventHolder.CameraTouchHandlerSetActive(true);
        }

        private void ActiveElementForDialog()
        {
            m_mainHubPanel.SetActive(false);

            m_topPanel.gameObject.SetActive(false);
            m_bottomPanel.gameObject.SetActive(false);

            m_starBuildingPanel.gameObject.SetActive(false);
            m_starsCounterObject.SetActive(false);

            ApplicationContainer.Instance.EventHolder.CameraTouchHandlerSetActive(false);
        }

        /// <summary>
        /// Only the menu, star counter, star buttons and play button follow the flag; the main hub
        /// panel is hidden in either case.
        /// </summary>
        public void SetActiveElementsForEarthquake(bool active)
        {
            m_mainHubPanel.SetActive(false);
            m_buttonMenu.gameObject.SetActive(active);
            m_starsCounterObject.gameObject.SetActive(active);
            m_starMainMenuButton.gameObject.SetActive(active);
            m_starBuyButton.gameObject.SetActive(active);
            m_playButton.gameObject.SetActive(active);
        }

        private void StartLevel(LevelModel levelModel)
        {
            // These resets keep values from the previous level from carrying into the new one.
            m_isHintActive = true;
            m_prevScore = 0;
            m_currentLevelModel = levelModel;

            // Any profile mode above zero counts as a timed game.
            m_isTimeLimited = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0;

            // The model's level number is zero-based, so level 0 is displayed as "1".
            m_currentLevel.text = (m_currentLevelModel.LevelNumber + 1).ToString();

            // Each feature is on only when its model value is positive; boxes depend on the list
            // being non-empty.
            m_hasBot = levelModel.BotSpeed > 0;
            m_hasSiluet = levelModel.Siluet > 0;
            m_hasWord = levelModel.Word > 0;
            m_hasCardSpot = levelModel.CardSpot > 0;
            m_hasFalseCards = levelModel.FalseCard > 0;
            m_hasBoxes = levelModel.Boxes.Count > 0;

            if (m_hasBoxes)
                ShowBoxes();

            // RestartBotUI reads m_currentLevelModel, which is why the model is stored above
            // before this call.
            if (m_hasBot)
                RestartBotUI();

            // Sprites are cleared so silhouettes from an earlier level do not remain visible.
            foreach (Image im in m_siluetImages)
                im.sprite = null;

            foreach (Image im in m_siluetImagesBigSmall)
            {
                im.gameObject.SetActive(false);
                im.sprite = null;
            }

            if (m_hasSiluet && !m_hasCardSpot)
            {
                // The base 264 by 280 silhouette size is scaled by screen height relative to the
                // base height: at exactly the base height it stays 264 by 280, at twice that
                // height it becomes 528 by 560.
                m_rectWidth = Screen.height * 264 / ApplicationContainer.Instance.GlobalConst.BASE_SCREEN_HEIGHT;
                m_rectHeight = Screen.height * 280 / ApplicationContainer.Instance.GlobalConst.BASE_SCREEN_HEIGHT;
                foreach (RectTransform rect in m_siluetRects)
                {
                    rect.sizeDelta = new Vector2(m_rectWidth, m_rectHeight);
                    rect.eulerAngles = Vector3.zero;
                }
            }

            // Any type not listed here leaves the layout unchanged.
            switch (levelModel.Type)
            {
                case "associations":
                case "associativeSeries":
                case "pairs":
                case "tripples":
                case "blackwhite":
                case "tripplespairs":
                case "heap":
                case "bigsmall":
                case "homonym":
                case "halves":
                    ActiveElementsForLevelHO();
                    break;
                case "matchthree":
                    ActiveElementsForMatchThree();
                    break;
                case "memory":
                    ActiveElementForMemory();
                    break;
                case "pepline":
                    ActiveElementForPepline();
                    break;
                case "outsider":
                case "outsiderHard":
                case "outsiderEasy":
                    ActiveElementsForLevelHO();
                    break;
            }
        }

        private void RestartBotUI()
        {
            // Without card spots the bot target is half the total pairs, rounded down after
            // subtracting one: with 5, 3 and 0 pairs, (5 + 3 + 0 - 1) / 2 gives 3. With card
            // spots, the target is the card spot count itself.
            if(m_currentLevelModel.CardSpot == 0)
            {
                m_aimScoreForBot = (m_currentLevelModel.PairCount + m_currentLevelModel.SecondPairCount + m_currentLevelModel.ThirdPairCount - 1) / 2;
            } else
            {
                m_aimScoreForBot = m_currentLevelModel.CardSpot;
            }
            m_playerBotScorePanel.SetActive(true);
            m_playerScore.fillAmount = 0;
            m_botScore.fillAmount = 0;
            m_currentPlayerScore = 0;
            m_currentBotScore = 0;
            // The remaining-pairs text starts in the bot colour and shows the full target, with
            // the lamp hidden.
            m_pairsLeftText.color = m_botColor;
            m_lampImage.enabled = false;
            m_pairsLeftText.enabled = true;
            m_pairsLeftText.text = m_aimScoreForBot.ToString();
        }

        private void ShowBattleAnimation()
        {
            m_battleCountPanel.SetActive(true);
            // Level music stops for the countdown and restarts with a random game track once the
            // bot starts.
            ApplicationContainer.Instance.AudioController.StopMusic();
            ApplicationContainer.Instance.AudioController.PlaySound("ho/VS Bot");
            // Each step only begins when the previous coroutine calls its callback, giving 3, 2,
            // 1, the localized battle text, then a pause before the bot starts.
            ShowBattleCount("3", () =>
            {
                ShowBattleCount("2", () =>
                {
                    ShowBattleCount("1", () =>
                    {
                        ShowBattleCount(LocalizationManager.GetTranslation("common/battle_text"), () =>
                        {
                            WaitBattleCount(() =>
                            {
                                m_battleCountPanel.SetActive(false);
                                ApplicationContainer.Instance.EventHolder.OnStartBot();
                                ApplicationContainer.Instance.AudioController.PlaySelectedRandomMusic(new List<string>
                                    {
                                        "HO_Game_1",
                                        "HO_Game_2",
                                        "HO_Game_3"
                                    });
                            });
                        });
                    });
                });
            });
        }

        /// <summary>
        /// m_enlarge is overwritten on each step, so it always holds the most recently started
        /// countdown coroutine.
        /// </summary>
        private void ShowBattleCount(string message, Action OnFinishEvent)
        {
            m_enlarge = StartCoroutine(Enlarge(message, OnFinishEvent));
        }

        private void WaitBattleCount(Action OnFinishEvent)
        {
            m_enlarge = StartCoroutine(Wait(OnFinishEvent));
        }

        /// <summary>
        /// Time.time is scaled game time, so a zero time scale holds the wait until time moves
        /// again.
        /// </summary>
        private IEnumerator Wait (Action OnFinishEvent)
        {
            var startTime = Time.time;
            while(Time.time < startTime + m_battleWaitTime)
            {
                yield return null;
            }
            OnFinishEvent();
        }

        private IEnumerator Enlarge(string message, Action OnFinishEvent)
        {
            // The text starts at zero scale and grows linearly toward full size over
            // m_battleCountTime. The scale is set after each yield, so the final frame can land
            // slightly above 1 before the callback runs.
            m_battleCountText.transform.localScale = Vector3.zero;
            m_battleCountText.text = message;
            var startTime = Time.time;
            while (Time.time < startTime + m_battleCountTime)
            {
                yield return null;
                m_battleCountText.transform.localScale = Vector3.one * (Time.time - startTime) / m_battleCountTime;
            }
            OnFinishEvent();
        }
    }
}
