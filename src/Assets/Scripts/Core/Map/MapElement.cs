/*
 * Shows one level button on the map and decides what a click on it does. Initialize reads the
 * level's saved score and type, and InittState maps the score to a look: below zero is locked,
 * zero is open but unfinished, and above zero is finished with stars. An open level plays its
 * unlock animation once, either right away or after the puzzle fade event, and a game state key
 * keeps it from playing again. Unlock start and finish are broadcast through the event holder, so
 * every element on the map stops taking clicks while any one of them animates. Bonus levels spawn
 * sub-level buttons that a click spreads out or gathers back.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using I2.Loc;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Map
{
    public class MapElement : MonoBehaviour
    {

        /// <summary>
        /// Level number set in the inspector; it is the key for the score, the level model and the
        /// unlock state key.
        /// </summary>
        [SerializeField]
        private int m_levelNumber;
        [SerializeField]
        private SpriteRenderer m_sprite;
        [SerializeField]
        private Sprite m_compliteSprite;
        [SerializeField]
        private Sprite m_dontComliteSprite;
        [SerializeField]
        private Sprite m_lockSprite;
        [SerializeField]
        private GameObject m_stars;
        [SerializeField]
        private SpriteRenderer m_star_1;
        [SerializeField]
        private SpriteRenderer m_star_2;
        [SerializeField]
        private SpriteRenderer m_star_3;
        /// <summary>
        /// Holder of the lock animation. Its OnFinish is what broadcasts the end of an unlock, and
        /// it is destroyed once the level no longer needs it.
        /// </summary>
        [SerializeField]
        private AnimationEventHolder m_animUnlook;
        [SerializeField]
        private TextMeshPro m_text;
        /// <summary>
        /// Prefab cloned once per sub-level of a bonus level; it must carry a BonuseMapElement.
        /// </summary>
        [SerializeField]
        private GameObject m_bonuseItemOnj;

        /// <summary>
        /// Sub-level buttons of a bonus level, in the order of their models; OnClick moves the
        /// first three by index.
        /// </summary>
        private List<BonuseMapElement> m_bonuseLevels = new List<BonuseMapElement>();
        private string m_typLevel = string.Empty;
        /// <summary>
        /// Whether a click may open the level. InittState sets it, and the unlock start and finish
        /// events flip it.
        /// </summary>
        private bool m_isRedy;
        /// <summary>
        /// Saved score: below zero means locked, zero means open but not finished, and above zero
        /// means finished. It stays -1 until Initialize reads it.
        /// </summary>
        private float m_score = -1;
        /// <summary>
        /// True while the bonus sub-level buttons are spread out; each click on a ready bonus level
        /// toggles it.
        /// </summary>
        private bool m_isActiveBonuse;
        private float m_offsetBonusElements = 1f;
        /// <summary>
        /// When true, an open level waits for the puzzle fade event instead of unlocking during
        /// Initialize.
        /// </summary>
        private bool m_isActiveAfterPuzzle;

        /// <summary>
        /// Events are hooked before InittState because InittState may start the unlock at once, and
        /// the holder's OnFinish must already reach OnAnimLockFinish. The level type is read before
        /// InittState because ShowStar, which InittState calls for finished levels, checks it for
        /// bonus.
        /// </summary>
        public void Initialize(string number, bool isActiveAfterPuzzle = false)
        {
            InitEvent();
            m_text.text = number;
            m_text.color = new Color32(255, 214, 51, 255);
            m_animUnlook.OnFinish += OnAnimLockFinish;
            m_score = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetScore(m_levelNumber);
            m_isActiveAfterPuzzle = isActiveAfterPuzzle;
            m_stars.SetActive(false);
            m_typLevel = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_levelNumber).Type;
            InittState();
            if (m_typLevel == "bonuse")
            {
                InitBonuse();
            }
        }
        /// <summary>
        /// Tutorial handling runs first and never stops the click. The first click while the step
        /// key built from TUTORIAL_STEP_NUMBER and 2 is missing records that key, closes the step
        /// and reloads the in-game panel; later clicks during the tutorial only close the step.
        /// </summary>
        public void OnClick()
        {
            if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive && !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 2))
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 2, 1);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadIngamePanel();
            }
            else if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive && Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 5) && Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 6))
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
            }
            else if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
            }
            // Only a ready level reacts; a locked one, or any level while an unlock animation
            // runs, shows the no-access tip instead.
            if (m_isRedy)
            {
                if (m_typLevel != "bonuse")
                {
                    // In Substitute progress with IsSurvey set, level 11 shows a fixed message
                    // instead of loading, and its OK returns to the main menu.
                    if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType == ProgresType.Substitute && m_levelNumber == 11 && Singleton<ApplicationContainer>.Instance.IsSurvey)
                    {
                        Singleton<ApplicationContainer>.Instance.UIController.ShowMessageDialog("You successfully completed demo version of Hiddenverse: Witch's Tales 2. Please take a few minutes to fill out the survey after exiting the game! Thank you for playing and we hope you had a good playing experience.", () =>
                        {
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMainMenu();
                        });
                    }
                    else
                    {
                        Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("map/map_level_btn_click");
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnLevelLoad(m_levelNumber,null);
                    }
                }
                else
                {
                    // Spreading uses indexes 0 to 2, so a bonus level needs at least three
                    // sub-levels. The first moves right by the offset, the second down and the
                    // third left, and z stays 1 as InitBonuse set it.
                    if (!m_isActiveBonuse)
                    {
                        m_isActiveBonuse = true;
                        Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("map/map_level_btn_over");
                        m_bonuseLevels[0].MoveTo(new Vector3(m_offsetBonusElements, 0, 1), () =>
                        {
                        }, 2f, 1f);
                        m_bonuseLevels[1].MoveTo(new Vector3(0, m_offsetBonusElements * -1, 1), () =>
                        {
                        }, 2f, 1f);
                        m_bonuseLevels[2].MoveTo(new Vector3(m_offsetBonusElements * -1, 0, 1), () =>
                        {
                        }, 2f, 1f);
                    }
                    else
                    {
                        // Collapsing sends every sub-level button, not only the first three, back
                        // to the stacked spot.
                        m_isActiveBonuse = false;
                        Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("map/map_level_btn_over");
                        foreach (var element in m_bonuseLevels)
                        {
                            element.MoveTo(new Vector3(0, 0, 1), () =>
                            {
                            }, 2f, 1f);
                        }
                    }
                }
            }
            else
            {
                Singleton<ApplicationContainer>.Instance.UIController.ShowTips(LocalizationManager.GetTranslation("common/no_level_access"));
            }
        }

        /// <summary>
        /// Subscribed on each Initialize; OnDestroy unsubscribes so the shared event holder does
        /// not call into a destroyed element.
        /// </summary>
        private void InitEvent()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAnimUnlockStartEvent += StartAnimUnlock;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAnimUnlockCompliteEvent += CompliteAnimUnlock;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnPuzzleFadeFinishEvent += UnlockChapterItemAfterPuzzle;
        }
        private void UnInitEvent()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAnimUnlockStartEvent -= StartAnimUnlock;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAnimUnlockCompliteEvent -= CompliteAnimUnlock;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnPuzzleFadeFinishEvent -= UnlockChapterItemAfterPuzzle;
        }
        /// <summary>
        /// Turns this holder's local animation end into the shared broadcast, which
        /// CompliteAnimUnlock on every element receives.
        /// </summary>
        private void OnAnimLockFinish()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAnimUnlockComplite();
        }
        /// <summary>
        /// The played key is written before the animation starts, so a map rebuilt while it runs
        /// treats the unlock as done. The key joins ANIM_UNLOK_PLAYED, an underscore, the progress
        /// type and the level number.
        /// </summary>
        private void UnlockChapterItem()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAnimUnlockStart();
            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.ANIM_UNLOK_PLAYED + "_" + Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + m_levelNumber, 1);
            m_animUnlook.Play("Unlock");
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("map/lock_brake");
        }
        /// <summary>
        /// Handler for the puzzle fade event. It repeats InittState's checks, so only an open
        /// element that was told to wait and has not yet animated plays the unlock.
        /// </summary>
        private void UnlockChapterItemAfterPuzzle()
        {
            if (m_isActiveAfterPuzzle && m_score == 0 && !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.ANIM_UNLOK_PLAYED + "_" + Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + m_levelNumber))
            {
                UnlockChapterItem();
            }
        }

        /// <summary>
        /// An open level whose animation has already played is ready at once. One that still has to
        /// animate stays not ready until the unlock finish broadcast sets it, whether the animation
        /// starts here or later after the puzzle.
        /// </summary>
        private void InittState()
        {
            if (m_score == 0)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.ANIM_UNLOK_PLAYED + "_" + Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + m_levelNumber))
                {
                    if (!m_isActiveAfterPuzzle)
                    {
                        UnlockChapterItem();
                    }
                }
                else
                {
                    DestroyObject(m_animUnlook.gameObject);
                    m_isRedy = true;
                }
                m_sprite.sprite = m_dontComliteSprite;
            }
            else if (m_score < 0)
            {
                // Locked: there is nothing to animate, and the lock holder is kept.
                m_isRedy = false;
                m_sprite.sprite = m_lockSprite;
            }
            else
            {
                // Finished levels never animate, so the lock holder is removed and the stars are
                // shown.
                m_isRedy = true;
                DestroyObject(m_animUnlook.gameObject);
                m_sprite.sprite = m_compliteSprite;
                ShowStar();
            }
        }

        /// <summary>
        /// Each clone is parented here and stacked at local (0, 0, 1), where it stays until a click
        /// spreads the set.
        /// </summary>
        private void InitBonuse()
        {
            m_bonuseLevels = new List<BonuseMapElement>();
            var models = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_levelNumber).GetSubLevels(Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType);
            for (int i = 0; i < models.Count; i++)
            {
                var clone = Instantiate(m_bonuseItemOnj, transform);
                var bonuseElement = clone.GetComponent<BonuseMapElement>();
                // Each clone gets the sub-level type, this level's number and its position in the
                // model list.
                bonuseElement.Initialize(models[i].Type, m_levelNumber, i);
                bonuseElement.transform.localPosition = new Vector3(0, 0, 1);
                m_bonuseLevels.Add(bonuseElement);
            }
        }

        /// <summary>
        /// A star needs a score strictly above its share of the maximum score. For example, with a
        /// TotalScore of 300 and a share of 0.5, a score of 150 earns nothing and 151 earns that
        /// star. The star container is switched on only when the first star is earned, so a score
        /// under the first line shows no stars.
        /// </summary>
        private void ShowStar()
        {
            int valueMaxScore = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_levelNumber).TotalScore;
            if (m_typLevel == "bonuse")
            {
                var models = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_levelNumber).GetSubLevels(Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType);
                // A bonus level's score carries the sub-level index in its first decimal digit.
                // For example, 250.2 gives 250.2 - 250 = 0.2, times 10 gives index 2.
                float tempIndex = m_score - Mathf.FloorToInt(m_score);
                tempIndex *= 10;
                // Rounding absorbs float error: 250.2f minus 250 is about 0.19999, times 10 is
                // about 1.9999, and that rounds to 2.
                valueMaxScore = models.Find(el => el.IndexBonuseLevel == Mathf.RoundToInt(tempIndex)).TotalScore;
            }

            float firstValue = valueMaxScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_ONE_STAR;
            float secondValue = valueMaxScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR;
            float therdValue = valueMaxScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR;
            if (m_score > firstValue)
            {
                m_stars.SetActive(true);
                m_star_1.gameObject.SetActive(true);
            }
            else
            {
                m_star_1.gameObject.SetActive(false);
            }
            if (m_score > secondValue)
            {
                m_star_2.gameObject.SetActive(true);
            }
            else
            {
                m_star_2.gameObject.SetActive(false);
            }
            if (m_score > therdValue)
            {
                m_star_3.gameObject.SetActive(true);
            }
            else
            {
                m_star_3.gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            UnInitEvent();
        }

        /// <summary>
        /// Broadcast handler: an unlock start on any element blocks clicks on every element.
        /// </summary>
        private void StartAnimUnlock()
        {
            m_isRedy = false;
        }
        /// <summary>
        /// Locked elements stay blocked, while every open or finished one becomes clickable again.
        /// </summary>
        private void CompliteAnimUnlock()
        {
            if (m_score >= 0)
            {
                m_isRedy = true;
            }
        }

        /// <summary>
        /// Sets the current level and writes a state key built from START_CHAPTER_HISTORY and the
        /// level number, with that number as its value.
        /// </summary>
        private void ShowHistoryOnFirstChapterLevel(int lvlNum)
        {
            Singleton<ApplicationContainer>.Instance.ApplicationController.CurrentLevel = lvlNum;
            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.START_CHAPTER_HISTORY + lvlNum, lvlNum);
        }

        /// <summary>
        /// Centres the stars container horizontally on the element, keeping its height and depth.
        /// </summary>
        public void SetStarsParentPosition()
        {
            m_stars.transform.localPosition = new Vector3(0, m_stars.transform.localPosition.y, m_stars.transform.localPosition.z);
        }
    }
}
