/*
 * Controls the in-game HUD. It switches panels, buttons and counters on and off for each play
 * mode: main hub, decryption and assembly puzzles, hidden object, match three, memory, Pepline and
 * Outsider. It also writes live values into texts and fill images: stars, score, time, pairs,
 * hints, erase uses, moves and player-versus-bot score. Each mode method sets its own full list of
 * objects, reading per-level flags and m_currentLevelModel from panel fields. FindNextLevel stores
 * m_nextLevelNumber, which ActiveElementforMainHub reads to pick a play button, so it must run
 * first for that choice to be current. Tutorial windows reuse one lazily created TutorialPanelUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.UI.Tools;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.IngamePanel
{
    public partial class IngamePanel : ObjectPanel
    {
        /// <summary>
        /// Refreshes both star counters from storyline variables, then fades the new-task mark in
        /// or out based on two saved game-state flags.
        /// </summary>
        private void UpdateStarCount()
        {
            m_goldStarCountText.text = Singleton<ApplicationContainer>.Instance.StorylineController.GetVariable(Singleton<ApplicationContainer>.Instance.GlobalConst.GOLD_STAR).ToString();
            m_purpleStarCountText.text = Singleton<ApplicationContainer>.Instance.StorylineController.GetVariable(Singleton<ApplicationContainer>.Instance.GlobalConst.PURPLE_STAR).ToString();

            // The mark fades out only when it is fully opaque white and both "new_quest_opened"
            // and "new_sbtask_opened" read 0 (missing keys default to 0). It waits one second
            // before starting the fade. A mark caught mid-fade matches neither this branch nor the
            // next one, so no second fade is started over it.
            if (m_newTaskMark.color == new Color(1, 1, 1, 1) && Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.GetStateIntValue("new_quest_opened", 0) == 0
            && Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.GetStateIntValue("new_sbtask_opened", 0) == 0)
            {
                StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.WaitFor(1f, () =>
                {
                    StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.Fade(m_newTaskMark, 0));
                }));
            }
            else
            if (m_newTaskMark.color == new Color(1, 1, 1, 0))
            {
                if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.GetStateIntValue("new_quest_opened", 0) == 1
                    || Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.GetStateIntValue("new_sbtask_opened", 0) == 1)
                {
                    StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.Fade(m_newTaskMark, 1));
                }
            }
        }

        /// <summary>
        /// Main hub layout: shows hub, star building, star menu and buy buttons and the refreshed
        /// star counter, and hides every level-play element.
        /// </summary>
        private void ActiveElementforMainHub()
        {
            m_mainHubPanel.SetActive(true);
            m_starBuildingPanel.gameObject.SetActive(true);
            m_starMainMenuButton.gameObject.SetActive(true);
            m_starBuyButton.gameObject.SetActive(true);

            // Counts are refreshed before the counter object is shown, so it never appears with
            // stale text.
            UpdateStarCount();
            m_starsCounterObject.SetActive(true);

            // m_nextLevelNumber of -1 means FindNextLevel found no next level. In that case the
            // non-interactable play button is shown instead of the real one. Both buttons are set
            // interactable here whichever one is visible.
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


            m_toMapButton.gameObject.SetActive(true);
            m_toHubButton.gameObject.SetActive(false);
            m_topPanel.gameObject.SetActive(false);
            m_helpButton.gameObject.SetActive(false);
            m_backgraund.SetActive(false);
            m_currentLevelObject.SetActive(false);
            m_currentMatchesObject.SetActive(false);
            m_starProgressObject.SetActive(false);
            m_timeObject.SetActive(false);
            m_watchCount.gameObject.SetActive(false);
            m_hintCount.gameObject.SetActive(false);
            m_eraseCount.gameObject.SetActive(false);
            m_buttonWotch.gameObject.SetActive(false);
            m_hintObject.gameObject.SetActive(false);
            m_m3_MovesText.gameObject.SetActive(false);
            m_buttonErase.gameObject.SetActive(false);
            m_buttonReload.gameObject.SetActive(false);
            m_m3_CountersObject.SetActive(false);
            m_m3_RainbowCounterObject.SetActive(false);
            m_playerBotScorePanel.SetActive(false);
            m_buttonSkipCard.gameObject.SetActive(false);
            m_framePanel.gameObject.SetActive(false);
            m_bottomPanel.gameObject.SetActive(false);
            m_puzzlePanel.gameObject.SetActive(false);
            m_boxPanel.SetActive(false);
            m_locationOverviewObject.SetActive(false);
            m_toolsInspectionUIObject.SetActive(false);
        }

        /// <summary>
        /// Decryption puzzle layout: adds the note panel and computes the note's slide positions,
        /// then applies the shared puzzle layout.
        /// </summary>
        private void ActiveElementsForDecryptionPuzzle()
        {
            m_puzzlePanel.gameObject.SetActive(true);
            m_hintCount.gameObject.SetActive(true);
            m_decryptionNotePanel.gameObject.SetActive(true);
            // Scales the note's slide distance to the screen height relative to the base height.
            float coef = Screen.height / Singleton<ApplicationContainer>.Instance.GlobalConst.BASE_SCREEN_HEIGHT;
            // The note's current local position is taken as its closed position, so this should
            // run while the note sits closed. The opened position is 150 units below it times
            // coef; for example, coef 1.5 gives 225 units down.
            m_decryptionNoteClosedPosition = m_decryptionNote.localPosition;
            m_decryptionNoteOpenedPosition = m_decryptionNoteClosedPosition + Vector3.up * (-150f) * coef;

            // All facts start hidden each time the puzzle opens.
            foreach (var fact in m_decryptionFacts)
            {
                fact.gameObject.SetActive(false);
            }

            ActiveElementsForPuzzle();
        }

        /// <summary>
        /// Assembly puzzle layout: same as the decryption layout but with the note panel hidden.
        /// </summary>
        private void ActiveElementsForAssemblyPuzzle()
        {
            m_puzzlePanel.gameObject.SetActive(true);
            m_hintCount.gameObject.SetActive(true);
            m_decryptionNotePanel.gameObject.SetActive(false);
            ActiveElementsForPuzzle();
        }

        /// <summary>
        /// Shared puzzle layout used by both puzzle modes; it keeps the hint and bottom panel and
        /// hides the hub, top bar, counters and mode-specific widgets.
        /// </summary>
        private void ActiveElementsForPuzzle()
        {
            m_mainHubPanel.SetActive(false);
            // Turns off the camera touch handler for the puzzle. This method does not turn it back
            // on.
            Singleton<ApplicationContainer>.Instance.EventHolder.CameraTouchHandlerSetActive(false);
            m_topPanel.gameObject.SetActive(false);
            m_backgraund.SetActive(false);
            m_currentMatchesObject.SetActive(false);
            m_starProgressObject.SetActive(false);
            m_timeObject.SetActive(false);
            m_watchCount.gameObject.SetActive(false);
            m_eraseCount.gameObject.SetActive(false);
            m_buttonWotch.gameObject.SetActive(false);
            m_hintObject.gameObject.SetActive(true);
            m_m3_MovesText.gameObject.SetActive(false);
            m_m3_MovesObject.SetActive(false);
            m_buttonErase.gameObject.SetActive(false);
            m_buttonReload.gameObject.SetActive(false);
            m_m3_CountersObject.SetActive(false);
            m_m3_RainbowCounterObject.SetActive(false);
            m_playerBotScorePanel.SetActive(false);
            m_buttonSkipCard.gameObject.SetActive(false);
            m_framePanel.gameObject.SetActive(false);
            m_bottomPanel.gameObject.SetActive(true);
            m_starBuildingPanel.gameObject.SetActive(false);
            m_starBuyButton.gameObject.SetActive(false);
            m_boxPanel.SetActive(false);
            m_locationOverviewObject.SetActive(false);
            m_toolsInspectionUIObject.SetActive(false);
        }

        /// <summary>
        /// Hidden object layout. Optional parts follow per-level flags: boxes with m_hasBoxes, star
        /// progress only for time-limited levels, bot score with m_hasBot. Silhouette and word
        /// panels show only when the level has no card spot. The skip button needs both a card spot
        /// and false cards.
        /// </summary>
        private void ActiveElementsForLevelHO()
        {
            m_mainHubPanel.SetActive(false);
            m_helpButton.gameObject.SetActive(true);
            m_matchesCountObject.SetActive(true);
            m_framePanel.gameObject.SetActive(true);

            m_topPanel.gameObject.SetActive(true);
            m_bottomPanel.gameObject.SetActive(true);
            m_boxPanel.SetActive(m_hasBoxes);

            m_starsCounterObject.SetActive(false);
            m_starBuyButton.gameObject.SetActive(false);

            m_backgraund.SetActive(true);
            m_currentLevelObject.SetActive(true);
            m_currentMatchesObject.SetActive(true);
            m_starProgressObject.SetActive(m_isTimeLimited);
            m_timeObject.SetActive(true);
            m_hintCount.gameObject.SetActive(true);
            m_eraseCount.gameObject.SetActive(false);
            m_playerBotScorePanel.SetActive(m_hasBot);
            m_siluetPanel.SetActive(m_hasSiluet && !m_hasCardSpot);
            m_wotdsPanel.SetActive(m_hasWord && !m_hasCardSpot);
            m_buttonSkipCard.gameObject.SetActive(m_hasCardSpot && m_hasFalseCards);
            // Starts the hint progress line empty for the new level.
            m_progresHintLine.fillAmount = 0;
            m_m3_CountersObject.SetActive(false);
            m_m3_RainbowCounterObject.SetActive(false);
            m_m3_MovesObject.SetActive(false);
            m_buttonErase.gameObject.SetActive(false);
            m_buttonReload.gameObject.SetActive(true);
            m_starsCounterObject.SetActive(false);

            m_hintObject.SetActive(true);
            m_puzzlePanel.gameObject.SetActive(false);
            m_currentChapterObject.SetActive(false);
            m_starBuildingPanel.gameObject.SetActive(false);
            m_locationOverviewObject.SetActive(false);
            m_toolsInspectionUIObject.SetActive(false);

        }

        /// <summary>
        /// Match three layout: shows moves, erase count and the M3 counters, and hides hint, timer
        /// and hidden-object panels.
        /// </summary>
        private void ActiveElementsForMatchThree()
        {
            m_mainHubPanel.SetActive(false);
            m_helpButton.gameObject.SetActive(false);
            m_matchesCountObject.SetActive(false);
            m_framePanel.gameObject.SetActive(false);

            m_topPanel.gameObject.SetActive(true);
            m_bottomPanel.gameObject.SetActive(true);

            m_starBuyButton.gameObject.SetActive(false);

            m_backgraund.SetActive(false);
            m_currentLevelObject.SetActive(true);
            m_currentMatchesObject.SetActive(true);
            m_starProgressObject.SetActive(m_isTimeLimited);
            m_timeObject.SetActive(false);
            m_hintCount.gameObject.SetActive(false);
            m_eraseCount.gameObject.SetActive(true);
            m_hintObject.gameObject.SetActive(false);
            // The target shown is the sum of the three pair counts; for example, 10 + 5 + 0 shows
            // "15".
            m_currentMatchesCount.text = (m_currentLevelModel.PairCount + m_currentLevelModel.SecondPairCount + m_currentLevelModel.ThirdPairCount).ToString();
            m_m3_MovesText.gameObject.SetActive(true);

            // The level number is parsed back from the level label text. TryParse writes 0 on
            // failure, replacing the -1, so an unreadable label hides nothing and shows no rainbow
            // counter.
            int level = -1;
            int.TryParse(m_currentLevel.text, out level);

            m_buttonErase.gameObject.SetActive(true);
            m_m3_CountersObject.SetActive(true);

            // The rainbow counter is shown only from level 3 on. Below that this method leaves it
            // as it already was.
            if (level >= 3)
            {
                m_m3_RainbowCounterObject.SetActive(true);
            }

            m_m3_MovesObject.SetActive(true);
            m_buttonReload.gameObject.SetActive(true);
            m_starsCounterObject.SetActive(false);
            m_siluetPanel.SetActive(false);
            m_wotdsPanel.SetActive(false);
            m_puzzlePanel.gameObject.SetActive(false);
            m_currentChapterObject.SetActive(false);
            m_boxPanel.SetActive(false);
            m_starBuildingPanel.gameObject.SetActive(false);
            m_locationOverviewObject.SetActive(false);
            m_toolsInspectionUIObject.SetActive(false);
        }

        /// <summary>
        /// Memory layout: like the hidden object layout with timer, hints, frame and reload. It
        /// hides the matches counter, silhouette, word and M3 elements.
        /// </summary>
        private void ActiveElementForMemory()
        {
            m_mainHubPanel.SetActive(false);
            m_helpButton.gameObject.SetActive(true);
            m_matchesCountObject.SetActive(true);
            m_framePanel.gameObject.SetActive(true);

            m_topPanel.gameObject.SetActive(true);
            m_bottomPanel.gameObject.SetActive(true);

            m_starBuyButton.gameObject.SetActive(false);

            m_backgraund.SetActive(true);
            m_currentLevelObject.SetActive(true);
            m_currentMatchesObject.SetActive(false);
            m_starProgressObject.SetActive(m_isTimeLimited);
            m_timeObject.SetActive(true);
            m_m3_CountersObject.SetActive(false);
            m_m3_RainbowCounterObject.SetActive(false);
            m_buttonReload.gameObject.SetActive(true);
            m_m3_MovesObject.SetActive(false);
            m_hintCount.gameObject.SetActive(true);
            m_eraseCount.gameObject.SetActive(false);
            m_hintObject.gameObject.SetActive(true);
            m_starsCounterObject.SetActive(false);
            m_siluetPanel.SetActive(false);
            m_wotdsPanel.SetActive(false);
            m_currentChapterObject.SetActive(false);
            m_puzzlePanel.gameObject.SetActive(false);
            m_boxPanel.SetActive(false);
            m_starBuildingPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Pepline layout: keeps only the top and bottom panels, background and reload button. It
        /// empties the progress line so a new run starts at zero.
        /// </summary>
        private void ActiveElementForPepline()
        {
            m_mainHubPanel.SetActive(false);
            m_helpButton.gameObject.SetActive(false);
            m_matchesCountObject.SetActive(false);
            m_framePanel.gameObject.SetActive(false);

            m_topPanel.gameObject.SetActive(true);
            m_bottomPanel.gameObject.SetActive(true);

            m_hintObject.gameObject.SetActive(false);
            m_proggersLine.fillAmount = 0;

            m_starBuyButton.gameObject.SetActive(false);

            m_backgraund.SetActive(true);
            m_currentLevelObject.SetActive(false);
            m_currentMatchesObject.SetActive(false);
            m_starProgressObject.SetActive(false);
            m_timeObject.SetActive(false);
            m_m3_CountersObject.SetActive(false);
            m_m3_RainbowCounterObject.SetActive(false);
            m_buttonReload.gameObject.SetActive(true);
            m_m3_MovesObject.SetActive(false);

            m_starsCounterObject.SetActive(false);
            m_siluetPanel.SetActive(false);
            m_wotdsPanel.SetActive(false);
            m_currentChapterObject.SetActive(false);
            m_puzzlePanel.gameObject.SetActive(false);
            m_boxPanel.SetActive(false);
            m_starBuildingPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Outsider layout: a hidden object style HUD without the frame, silhouette, word or
        /// skip-card elements. Its match counter shows the level's card spot value.
        /// </summary>
        private void ActiveElementsForOutsider()
        {
            m_mainHubPanel.SetActive(false);
            m_helpButton.gameObject.SetActive(true);
            m_matchesCountObject.SetActive(true);
            m_framePanel.gameObject.SetActive(false);
            m_topPanel.gameObject.SetActive(true);
            m_bottomPanel.gameObject.SetActive(true);
            m_boxPanel.SetActive(false);
            m_proggersLine.fillAmount = 0;

            m_starsCounterObject.SetActive(false);

            m_starBuyButton.gameObject.SetActive(false);

            m_backgraund.SetActive(true);
            m_currentLevelObject.SetActive(true);
            m_currentMatchesObject.SetActive(true);
            m_starProgressObject.SetActive(m_isTimeLimited);
            m_timeObject.SetActive(true);
            m_hintCount.gameObject.SetActive(true);
            m_eraseCount.gameObject.SetActive(false);
            m_playerBotScorePanel.SetActive(m_hasBot);
            m_siluetPanel.SetActive(false);
            m_wotdsPanel.SetActive(false);
            m_buttonSkipCard.gameObject.SetActive(false);
            // Here the matches counter shows CardSpot rather than the pair totals used in match
            // three.
            m_currentMatchesCount.text = (m_currentLevelModel.CardSpot).ToString();
            m_progresHintLine.fillAmount = 0;
            m_m3_CountersObject.SetActive(false);
            m_m3_RainbowCounterObject.SetActive(false);
            m_m3_MovesObject.SetActive(false);
            m_buttonReload.gameObject.SetActive(true);
            m_starsCounterObject.SetActive(false);

            m_hintObject.SetActive(true);
            m_currentChapterObject.SetActive(false);
            m_puzzlePanel.gameObject.SetActive(false);
            m_locationOverviewObject.SetActive(false);
            m_toolsInspectionUIObject.SetActive(false);
        }

        /// <summary>
        /// Shows the score. On mobile it only writes the number. Elsewhere it lights star sprites
        /// by threshold and fills the progress line. On both paths it may spawn a combo tip and
        /// then remembers the score for the next call.
        /// </summary>
        private void AddScoreCount(float score, bool isBonuseLevel)
        {
            if (Singleton<ApplicationContainer>.Instance.IsMobile)
                m_currentScore.text = score.ToString();
            else
            {
                // Each star threshold is the level's TotalScore times a global ratio. For example,
                // a TotalScore of 1000 and a ratio of 0.3 give a one-star threshold of 300.
                float onestar = m_currentLevelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_ONE_STAR;
                float twostar = m_currentLevelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR;
                float threestar = m_currentLevelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR;

                // Each star sprite is lit once the score reaches its threshold; only the third
                // star is flagged true in the last argument.
                SetProgressBarStarSprite(m_star_1, isBonuseLevel, onestar <= score, false);
                SetProgressBarStarSprite(m_star_2, isBonuseLevel, twostar <= score, false);
                SetProgressBarStarSprite(m_star_3, isBonuseLevel, threestar <= score, true);

                // The line is scaled so reaching the one-star threshold fills 0.181. With a
                // threshold of 300, a score of 150 gives 0.5 × 0.181 = 0.0905. Image clamps
                // fillAmount to the 0–1 range.
                float FirstDist = 0.181f;
                float ScoreCoef = score / onestar;
                ScoreCoef *= FirstDist;
                m_proggersLine.fillAmount = ScoreCoef;
            }

            // A combo tip appears only when the score jumped by more than 5 since the last call.
            // The level must also be hidden object type, and no tip can still be alive. A
            // destroyed tip compares equal to null in Unity, so a new one can then be made.
            if (score - m_prevScore > 5f)
            {
                if (m_currentLevelModel.TypeGP == ProgresType.HiddenObject.ToString() && m_combatTips == null)
                {
                    m_combatTips = Instantiate(m_comboObject, transform).GetComponent<ComboTips>();
                    m_combatTips.Initialize((score - m_prevScore).ToString());
                }
            }

            // Updated on every call, on both platforms, so the next jump is measured from this
            // score.
            m_prevScore = score;
        }

        private void FillProgressLineHO(float coef)
        {
            m_proggersLine.fillAmount = coef;
        }

        private void ChangeTime(string time)
        {
            m_time.text = time;
        }

        private void ChangePairCount(int count)
        {
            m_currentMatchesCount.text = count.ToString();
        }

        /// <summary>
        /// Stores the player's score and fills the player bar as a fraction of the target; for
        /// example, 4 of 10 fills 0.4. A zero target makes this division meaningless.
        /// </summary>
        private void ChangePlayerScore(int playerScore)
        {
            m_currentPlayerScore = playerScore;
            m_playerScore.fillAmount = (float)m_currentPlayerScore / m_aimScoreForBot;

            // The pairs-left label shows the player's remaining count only while the player is
            // strictly ahead. ChangeBotScore takes the label on a tie.
            if (m_currentPlayerScore > m_currentBotScore)
            {
                m_pairsLeftText.text = (m_aimScoreForBot - m_currentPlayerScore).ToString();
                m_pairsLeftText.color = m_playerColor;
            }

            // At or past the target, the label is hidden and the lamp shows the player's sprite.
            if (m_currentPlayerScore >= m_aimScoreForBot)
            {
                m_lampImage.enabled = true;
                m_pairsLeftText.enabled = false;

                m_lampImage.sprite = m_playerLamp;
            }
        }

        /// <summary>
        /// Bot side of the race. It mirrors ChangePlayerScore, but the bot owns the label when the
        /// scores are equal.
        /// </summary>
        private void ChangeBotScore(int botScore)
        {
            m_currentBotScore = botScore;
            m_botScore.fillAmount = (float)botScore / m_aimScoreForBot;

            if (m_currentBotScore >= m_currentPlayerScore)
            {
                m_pairsLeftText.text = (m_aimScoreForBot - m_currentBotScore).ToString();
                m_pairsLeftText.color = m_botColor;
            }

            if (m_currentBotScore >= m_aimScoreForBot)
            {
                m_lampImage.enabled = true;
                m_pairsLeftText.enabled = false;

                m_lampImage.sprite = m_botLamp;
            }
        }

        /// <summary>
        /// The same hint count is written to the counter and to both hint button labels so they
        /// never disagree.
        /// </summary>
        private void ChangeHintCount(int hintCount)
        {
            var count = hintCount.ToString();
            m_hintCount.text = count;
            m_hintButtonText.text = count;
            m_hintButtonTIText.text = count;
        }

        private void ChangeEraseCount(int eraseCount)
        {
            m_eraseCount.text = eraseCount.ToString();
        }

        private void ChangeWotchCount(int wotchCount)
        {
            m_watchCount.text = wotchCount.ToString();
        }

        /// <summary>
        /// Each call adds a tenth to the hint progress line. Once the line reaches 1 it wraps to 0,
        /// so about ten calls make one cycle. Image clamps values above 1 down to 1, which lets the
        /// equality check catch overshoot.
        /// </summary>
        private void ChangeProgresHint()
        {
            m_progresHintLine.fillAmount += 0.1f;

            if (m_progresHintLine.fillAmount == 1)
            {
                m_progresHintLine.fillAmount = 0;
            }
        }

        /// <summary>
        /// Finds the level after the last completed one in the chapter of the last map pin. It
        /// stores its number in m_nextLevelNumber and enables or disables both play buttons to
        /// match.
        /// </summary>
        private void FindNextLevel()
        {
            // A next level is looked up only when a last completed level is saved and fewer than
            // 210 levels are complete. Otherwise the result is -1 and the buttons are disabled.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.LAST_COMPLETE_LEVEL_NUMBER)
                && Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() < 210)
            {
                var currentLevelNumber = Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.GetStateIntValue(Singleton<ApplicationContainer>.Instance.GlobalConst.LAST_COMPLETE_LEVEL_NUMBER, 0);
                m_lastLevelChapter = Singleton<ApplicationContainer>.Instance.EventHolder.GetLevelBlockId(Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.GetStateStringValue(
                Singleton<ApplicationContainer>.Instance.GlobalConst.LAST_MAP_PIN));
                var tempHubList = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelMapHub(m_lastLevelChapter);
                // For example, a chapter list of levels 12, 13, 14 with last completed 13 gives
                // index 1, so the next level is 14. With last completed 14, nextIndex 3 equals
                // Count, so the else branch stores -1.
                var lastLevel = tempHubList.Find(x => x.LevelNumber == currentLevelNumber);
                var nextIndex = tempHubList.IndexOf(lastLevel) + 1;

                if (nextIndex < tempHubList.Count)
                {
                    m_nextLevelNumber = tempHubList[nextIndex].LevelNumber;
                    m_playButton.interactable = true;
                    m_playButtonNonInteractable.interactable = true;
                }
                else
                {
                    m_nextLevelNumber = -1;
                    m_playButton.interactable = false;
                    m_playButtonNonInteractable.interactable = false;
                }
            }
            else
            {
                m_nextLevelNumber = -1;
                m_playButton.interactable = false;
                m_playButtonNonInteractable.interactable = false;
            }
        }

        /// <summary>
        /// Starts a per-frame move of the given transform toward endPos. It calls onFinish on
        /// arrival.
        /// </summary>
        private void MoveTo(Transform transform, Vector3 endPos, Action onFinish = null, float moveSped = 2f, float force = 1f)
        {
            StartCoroutine(Move(transform, endPos, onFinish, moveSped, force));
        }

        /// <summary>
        /// Each frame the speed is multiplied by force before stepping, so force 1 keeps a constant
        /// speed and larger values accelerate. For example, 2 with force 1.1 becomes 2.2, then
        /// 2.42, all times deltaTime. With force below 1 the speed shrinks every frame and the
        /// target may not be reached.
        /// </summary>
        private IEnumerator Move(Transform transform, Vector3 endPos, Action onFinish, float moveSped, float force)
        {
            bool move = true;

            while (move)
            {
                moveSped *= force;
                transform.position = Vector3.MoveTowards(transform.position, endPos, Time.deltaTime * moveSped);
                // MoveTowards lands exactly on endPos when the remaining gap is smaller than the
                // step, so this check ends the loop. onFinish runs once and the coroutine yields
                // one more frame before finishing.
                if (transform.position == endPos)
                {
                    move = false;

                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }

                yield return null;
            }
        }

        private void ChangeMoves(string moves)
        {
            m_m3_MovesText.text = moves;
        }

        /// <summary>
        /// Overload for a single arrow index: -1 means no arrow, and any other value is wrapped in
        /// a one-item array. Because indexArrow has no default, a call passing an int there selects
        /// this overload over the array one.
        /// </summary>
        private void InitTutorialPanel(ShowTutorialWindow type, List<string> texts, Action onFinish, bool isHidPanel,
            int indexArrow,
            bool needOkBtn = false, bool isDialog = false, int indexAvatar = -1)
        {
            // The tutorial panel is created once under this panel and reused by both overloads.
            if (m_tutorialPanel == null)
                m_tutorialPanel = Instantiate(m_tutorialPanelPrefab, transform).GetComponent<TutorialPanelUI>();

            int[] indexArrows = null;
            if (indexArrow != -1)
                indexArrows = new int[] { indexArrow };

            m_tutorialPanel.Initialize(type, texts, onFinish, isHidPanel, indexArrows, needOkBtn, false, indexAvatar);
        }

        /// <summary>
        /// Overload taking an arrow index array and an optional image key. It forwards every
        /// argument to the shared tutorial panel, which is created on first use.
        /// </summary>
        private void InitTutorialPanel(ShowTutorialWindow type, List<string> texts, Action onFinish, bool isHidPanel = false, int[] arrowIndexes = null,
               bool needOkBtn = false, bool isDialog = false, int indexAvatar = -1, string imageKey = null)
        {
            if (m_tutorialPanel == null)
                m_tutorialPanel = Instantiate(m_tutorialPanelPrefab, transform).GetComponent<TutorialPanelUI>();

            m_tutorialPanel.Initialize(type, texts, onFinish, isHidPanel, arrowIndexes, needOkBtn, isDialog, indexAvatar, imageKey);
        }
    }
}
