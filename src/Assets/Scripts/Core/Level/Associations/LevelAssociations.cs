/*
 * Runs an associations level, in which the player, and optionally a bot, selects two scene
 * elements and the first selected model whose components include both keys replaces them with a
 * combined item. Initialize subscribes handlers on the shared event holder and then calls
 * StartLevel. StartLevel builds the scene through AssociationsBuilder, sets up the level and combo
 * timers, fills the silhouette list and sets the bot's target. The objectives are model keys, and
 * only their tail is shown as silhouettes. A combined item whose sprite is shown flies to that
 * silhouette, removes its objective, scores and triggers CheckComplete, which ends the level by
 * win or loss. The current profile's Mode decides whether the timer counts down and which scoring
 * branch WinCalculateScore takes.
 */
using Assets.Scripts.Core.Level.Builders;
using Assets.Scripts.Core.Level.HO;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Associations
{
    /// <summary>
    /// Uses inherited members that are not declared here, such as CurrentLevelModel, m_levelData,
    /// m_score, m_scoreLevelComplete, m_hintCount, m_levelItemObj and AddTimer, and hands the final
    /// win or loss flow to the base class.
    /// </summary>
    public class LevelAssociations : LevelBase
    {
        /// <summary>
        /// Catalogue of association models handed to the builder, which chooses the models used in
        /// this level and returns them as m_selectedModels.
        /// </summary>
        [SerializeField] private List<AssociationsElementModel> m_modelList;
        /// <summary>
        /// Pool that GetCristalSprite picks from at random; the builder receives that method as a
        /// delegate rather than this list.
        /// </summary>
        [SerializeField] private List<Sprite> m_spriteCristal;
        [SerializeField] private Sprite m_dinamitSprite;

        [SerializeField] private GameObject m_commonPrefab;
        [SerializeField] private GameObject m_leavesPrefab;

        [SerializeField] private GameObject m_botControllerObject;
        [SerializeField] private GameObject m_dustAnimation;


        /// <summary>
        /// Element instances currently in the scene. Combines remove the two source items, and an
        /// item that reaches its silhouette is removed too; lookups use Find by Key, so the first
        /// instance with a given key wins.
        /// </summary>
        private List<Associations_Element> m_instants;
        /// <summary>
        /// Keys of the models still to be built. The active ones sit at the end: OnHint,
        /// OnHintForBot and the silhouette window all walk backwards from the last entry.
        /// </summary>
        private List<string> m_objectives;
        private List<string> m_currentObjectives;
        /// <summary>
        /// Models chosen for this level, looked up by Key both for objectives and for nested
        /// component keys that have no scene instance.
        /// </summary>
        private List<AssociationsElementModel> m_selectedModels;

        protected AssociationsBuilder m_builder;

        /// <summary>
        /// Points per completed pair before the combo multiplier in m_scoreBoneseFactor is applied;
        /// that multiplier runs from 1 to 5 and drops back to 1 when the combo timer expires.
        /// </summary>
        protected int m_scoreStep = 5;
        protected int m_scoreBoneseFactor = 1;

        protected int m_currentScore;

        /// <summary>
        /// m_timer is the level clock, m_timerCombo is the 5 second combo window, and
        /// m_timeRundomMove drives moving items; the last one is created only when
        /// RestartRandomMove first runs on a moving level.
        /// </summary>
        protected Timer m_timer;
        protected Timer m_timerCombo;
        protected Timer m_timeRundomMove;
        /// <summary>
        /// One tint per component group in OnHint: group 0 uses the first colour, nested groups 1
        /// and 2 use the next ones.
        /// </summary>
        private readonly Color32[] higliteColor = new Color32[] { new Color32(255, 153, 153, 255), new Color32(153, 255, 153, 255), new Color32(153, 153, 255, 255) };

        /// <summary>
        /// Crystals counted toward the next free hint; it is reset to 0 at 10, while m_cristalfound
        /// keeps the total for the level data.
        /// </summary>
        private int m_bonuseHint;
        private int m_cristalfound;
        /// <summary>
        /// Overwritten with GlobalConst.BONUS_SCORE on each StartLevel and each time ShowHintHelp
        /// shows its first-visit help.
        /// </summary>
        private int m_bonuseScore = 500;

        private int m_hintUsed;

        private List<Sprite> m_objectiveSprite;
        private List<Vector2> m_leavesGrid;
        private List<LeavesHO> m_leavesList;

        private BotController m_botController;
        private int m_playerScore;
        private int m_botScore;
        private bool m_hasSiluet;
        public bool IsSiluet => m_hasSiluet;
        private bool m_hasBot;
        /// <summary>
        /// Number of pairs either side must reach to decide a bot level; it is set in StartLevel
        /// from the level's pair counts.
        /// </summary>
        private int m_aimScoreForBot;
        private bool m_isSiluetCalculationBlocked;
        private bool m_isTimeOver;
        private bool m_levelComplete;
        /// <summary>
        /// Set while a combined item is being animated. The countdown expiry then only flags
        /// m_isTimeOver, and the loss comes from CheckComplete after the animation ends.
        /// </summary>
        private bool m_animationInProgress;

        #region Leve Initial functions
        public List<AssociationsElementModel> ModelList => m_modelList;

        /// <summary>
        /// InitEvents runs before StartLevel because StartLevel raises the build-complete event,
        /// and that event reaches BuildLevelComplit only when it is already subscribed.
        /// </summary>
        public override void Initialize(LevelModel model)
        {
            base.Initialize(model);
            AudioController audioController = Singleton<ApplicationContainer>.Instance.AudioController;
            List<string> musicForlevels = new List<string>();
            musicForlevels.Add("HO_Game_1");
            musicForlevels.Add("HO_Game_2");
            musicForlevels.Add("HO_Game_3");
            audioController.PlaySelectedRandomMusic(musicForlevels);

            InitEvents();
            // A level has a bot only when the model gives it a positive speed; every bot branch in
            // this class depends on this flag.
            m_hasBot = CurrentLevelModel.BotSpeed > 0;
            if (m_hasBot)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetBotAvatar(CurrentLevelModel.BotFighter);
            }
            StartLevel();
        }

        /// <summary>
        /// Each handler added here is removed in UninitEvents, which OnComplete and UnloadData
        /// call. Keep the two lists matched so that no handler stays attached to a finished level.
        /// </summary>
        private void InitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActiveEvent += OnItemActive;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCristalFaundEvent += CalculateBonuseHint;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLeavesEndDragEvent += EndDragLeaves;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadButtonClickEvent += OnRestart;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnResumTimerEvent += OnResum;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBuildLevelCompliteEvent += BuildLevelComplit;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBombDoneEvent += RestartRandomMove;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCardLevelCompleteEvent += OnComplete;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnConstraintCloseEvent += CheckComplete;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeImageInSiluetEvent += CalculateObjectiveItems;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartBotEvent += StartBot;
        }

        private void UninitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActiveEvent -= OnItemActive;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCristalFaundEvent -= CalculateBonuseHint;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLeavesEndDragEvent -= EndDragLeaves;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadButtonClickEvent -= OnRestart;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnResumTimerEvent -= OnResum;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBuildLevelCompliteEvent -= BuildLevelComplit;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBombDoneEvent -= RestartRandomMove;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCardLevelCompleteEvent -= OnComplete;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnConstraintCloseEvent -= CheckComplete;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeImageInSiluetEvent -= CalculateObjectiveItems;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartBotEvent -= StartBot;
        }

        /// <summary>
        /// Shared by the first start and by OnRestart. Timers that already exist are reused and
        /// stopped instead of being created again.
        /// </summary>
        private void StartLevel()
        {
            m_isTimeOver = false;
            m_levelComplete = false;

            m_bonuseScore = Singleton<ApplicationContainer>.Instance.GlobalConst.BONUS_SCORE;

            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLoadingScreen();

            m_builder = new AssociationsBuilder();
            // The builder fills m_instants, m_objectives and m_selectedModels through out
            // parameters, and the leaves list and leaves grid through ref.
            m_builder.Build(CurrentLevelModel, m_modelList, m_levelItemObj, transform, out m_instants, out m_objectives,
                out m_selectedModels, GetCristalSprite, m_commonPrefab, m_leavesPrefab, m_dinamitSprite,
                ref m_leavesList, ref m_leavesGrid);

            // Handled by BuildLevelComplit, which waits for the loading screen and then shows the
            // level-begin popup, stopping the timer that is set up below.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBuildLevelComplite();

            // On a restart, the old time handler is detached and the timer stopped before it is
            // initialised again.
            if (m_timer == null)
                m_timer = AddTimer();
            else
            {
                m_timer.OnChangeTimEvent -= ChangeLevelTime;
                m_timer.Stop();
            }

            m_timer.OnChangeTimEvent += ChangeLevelTime;

            // With Mode 1 the countdown lasts the full Time; with a higher mode it is cut by the
            // HARD_MOD_COOFICIENT fraction, so Time 120 with a coefficient of 0.25 gives 120 - 30
            // = 90 seconds. Mode 0 calls Init with no duration.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                float duration = Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 1
                    ? CurrentLevelModel.Time
                    : CurrentLevelModel.Time - Singleton<ApplicationContainer>.Instance.GlobalConst.HARD_MOD_COOFICIENT * CurrentLevelModel.Time;
                // On expiry the loss is raised at once only when no combine animation is running.
                // Otherwise m_isTimeOver lets the end of the animation call CheckComplete, which
                // sees CurrentTime at 0 and loses.
                m_timer.Init(duration, () =>
                {
                    if (!m_animationInProgress)
                    {
                        LoseLevel(LocalizationManager.GetTermTranslation("common/ho_time_over"));
                    }
                    m_isTimeOver = true;
                });
                // Registers LittleTimeLeft with the timer at the value 15; it plays the warning
                // sound and switches the timer display mode.
                m_timer.AddOptionalAction(15, LittleTimeLeft);
            }
            else
            {
                m_timer.Init();
            }

            m_timer.OnChangeTimEvent += ChangeLevelTime;

            if (m_timerCombo == null)
                m_timerCombo = AddTimer();
            else
            {
                m_timerCombo.Stop();
            }

            // With replace null, the silhouette list is refilled from the objective tail and the
            // components of those objectives are unblocked. OnRestart nulls m_objectiveSprite, so
            // the list is not appended to an old one.
            CalculateObjectiveItems(null, true, 0);

            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePairInIngamePanel(m_objectives.Count);

            if (m_hasBot)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStop();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnRestartBot();
                m_playerScore = 0;
                m_botScore = 0;
                // Integer division. For example, 3 + 2 + 2 = 7 pairs gives (7 - 1) / 2 = 3, so the
                // first side to complete 3 pairs decides the level.
                m_aimScoreForBot = (CurrentLevelModel.PairCount + CurrentLevelModel.SecondPairCount + CurrentLevelModel.ThirdPairCount - 1) / 2;
            }
        }

        /// <summary>
        /// Clears the silhouettes, score and combo factor, destroys the scene items through the
        /// event and announces the start again, all before StartLevel rebuilds the scene.
        /// </summary>
        public override void OnRestart()
        {
            base.OnRestart();
            m_objectiveSprite = null;
            m_currentScore = 0;
            m_scoreBoneseFactor = 1;

            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItem();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLevelStart(CurrentLevelModel);

            StartLevel();
        }
        #endregion End initial functions

        #region Game logic functions
        /// <summary>
        /// Returns the world positions of the hinted items. It returns null when there are no
        /// objectives or when the search finds no objective free of unavailable or bot-claimed
        /// items.
        /// </summary>
        public override List<Vector2> OnHint()
        {
            List<Vector2> output = new List<Vector2>();//Position hinted items
            int backIndex = m_objectives.Count - 1;//index component on which begin highlight
            List<List<Associations_Element>> instants;
            if (backIndex < 0)
                return null;

            // Find hintable item
            bool isNotValid;
            // This loop stops at the first objective whose components are all available to the
            // player and not targeted or held by the bot, or once the first objective is checked.
            // When none qualifies, null is returned and no item is hinted.
            do
            {
                isNotValid = true;
                instants = new List<List<Associations_Element>>();
                // FindComponentInstance splits the model's components into groups. Group 0 holds
                // the direct scene instances, and each nested model opens another group, so each
                // group is one pair to build.
                AssociationsElementModel currentModel = m_selectedModels.Find(x => x.Key == m_objectives[backIndex]);
                int pairNumber = 0;

                FindComponentInstance(currentModel.Components, ref instants, ref pairNumber);
                for (int pNumber = 0; pNumber < instants.Count; pNumber++)
                {
                    foreach (var item in instants[pNumber])
                    {
                        // A single unavailable or bot-claimed item disqualifies the whole
                        // objective, so the player is never hinted at a pair the bot is working
                        // on.
                        if (!item.IsAvailableForPlayer || item.IsTargetedByBot || item.IsActiveByBot)
                            isNotValid = false;
                    }
                }
                backIndex--;
            } while (!isNotValid && backIndex >= 0);
            // Reached with isNotValid false only when the last objective checked was rejected.
            if (!isNotValid)
                return null;
            
            //Hightlite items  
            for (int pNumber = 0; pNumber < instants.Count; pNumber++)
            {
                foreach (var item in instants[pNumber])
                {
                    // IsHinted also keeps OnHintForBot from choosing any objective that contains
                    // these items.
                    item.IsHinted = true;
                    item.HighliteByColor(higliteColor[pNumber], 5);
                    output.Add(item.transform.position);
                }
            }

            //Offset leaves
            if (m_leavesList != null && m_leavesList.Count > 0)
            {
                //All leaves on hintable elements
                List<LeavesHO> leavesForMove = new List<LeavesHO>();
                // Collects every leaf within 2.5 units of a hinted item. A leaf close to two
                // hinted items is added twice, but it can move only once per free cell.
                for (int i = 0; i < output.Count; i++)
                {
                    for (int j = 0; j < m_leavesList.Count; j++)
                    {
                        if (Vector2.Distance(output[i], new Vector2(m_leavesList[j].gameObject.transform.position.x,
                                m_leavesList[j].gameObject.transform.position.y)) < 2.5f)
                        {
                            leavesForMove.Add(m_leavesList[j]);
                        }
                    }
                }

                //Valid positions for leaves
                List<Vector2> correctedPositions = new List<Vector2>();
                // A grid cell is free when no leaf sits exactly on its x and y. Cells within 2.5
                // units of a hinted item are then dropped so that a moved leaf does not cover a
                // hint again.
                foreach (var pos in m_leavesGrid)
                {
                    if (m_leavesList.Find(it => it.transform.position.x == pos.x && it.transform.position.y == pos.y) == null)
                        correctedPositions.Add(pos);
                }
                for (int i = 0; i < output.Count; i++)
                {
                    correctedPositions.RemoveAll(x => Vector2.Distance(output[i], x) < 2.5f);
                }

                //Move all leaves with hint items
                int index = 0;
                // Leaves are paired in order with free cells; once the cells run out, the
                // remaining leaves stay where they are.
                foreach (var item in leavesForMove)
                {
                    if (index < correctedPositions.Count)
                    {
                        Vector2 pos = correctedPositions[index];
                        Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("ho/leaves_move_" + UnityEngine.Random.Range(1, 2));
                        item.SinusMove(new Vector3(pos.x, pos.y, item.transform.localPosition.z), 1, null);
                        index++;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Gives the bot its next target pair. Objectives with a hinted or player-active item are
        /// skipped, so the bot avoids what the player is using. It returns an empty list, never
        /// null, when nothing fits.
        /// </summary>
        public List<LevelItem> OnHintForBot()
        {
            List<List<Associations_Element>> instants;
            List<LevelItem> result = new List<LevelItem>();
            int backIndex = m_objectives.Count - 1;
            if (backIndex < 0)
                return result;
          
            // Find hintable item
            bool isNotValid;
            do
            {
                isNotValid = true;
                instants = new List<List<Associations_Element>>();
                AssociationsElementModel currentModel = m_selectedModels.Find(x => x.Key == m_objectives[backIndex]);
                int pairNumber = 0;

                FindComponentInstance(currentModel.Components, ref instants, ref pairNumber);
                for (int pNumber = 0; pNumber < instants.Count; pNumber++)
                {
                    foreach (var item in instants[pNumber])
                    {
                        if (item.IsHinted || item.IsActive)
                            isNotValid = false;
                    }
                }
                backIndex--;
            } while (!isNotValid && backIndex >= 0);
            if (!isNotValid)
                return result;

            //Select first simple for bot
            for (int pNumber = 0; pNumber < instants.Count; pNumber++)
            {
                if(instants[pNumber].Count == 2)
                {
                    result.Add(instants[pNumber][0]);
                    result.Add(instants[pNumber][1]);
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Recursive. Each key must match either a scene instance in m_instants or a key in
        /// m_selectedModels. The index is captured before recursion, so direct instances stay in
        /// the caller's group. For example, components [a, M] with M = [b, c] give [[a], [b, c]]
        /// and leave pairNumber at 1.
        /// </summary>
        private void FindComponentInstance(List<string> components, ref List<List<Associations_Element>> output, ref int pairNumber)
        {
            output.Add(new List<Associations_Element>());
            int index = pairNumber;
            foreach (var key in components)
            {
                Associations_Element item = m_instants.Find(x => x.Key == key);

                //find real instance in scene
                if (item != null)
                {
                    output[index].Add(item);
                    continue;
                }
                //In case to inner model
                AssociationsElementModel childModel = m_selectedModels.Find(x => x.Key == key);
                pairNumber++;
                FindComponentInstance(childModel.Components, ref output, ref pairNumber);
            }
        }

        /// <summary>
        /// Called after each objective reaches its silhouette, after a combine that does not match
        /// a silhouette if time is over, and on the constraint-close event. In bot levels both
        /// checks run independently against m_aimScoreForBot.
        /// </summary>
        private void CheckComplete()
        {
            if(m_hasBot)
            {
                if (m_playerScore >= m_aimScoreForBot)
                {
                    OnComplete();
                }

                if(m_botScore >= m_aimScoreForBot)
                {
                    LoseLevelBot();
                }
            }
            else
            {
                // Without a bot, the level is won once every objective is built; otherwise it is
                // lost only when the clock reads exactly 0.
                if (m_objectives.Count == 0)
                {
                    OnComplete();
                }

                else if (m_timer.CurrentTime == 0)
                {
                    LoseLevel(LocalizationManager.GetTermTranslation("common/ho_time_over"));
                    m_isTimeOver = true;
                }  
            }    
        }

        /// <summary>
        /// Unsubscribes first, so no event can reach this level once it has finished. Then the
        /// timer is stopped and m_levelData is filled before base.OnComplete runs.
        /// </summary>
        public override void OnComplete()
        {
            UninitEvents();
            if (m_timer != null)
            {
                m_timer.Stop();
            }
            WinCalculateScore();

            m_levelData.IsBot = m_hasBot;
            if (m_hasBot)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStop();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnAllItemsDeactivate();
            }
            base.OnComplete();
        }

        /// <summary>
        /// replace is the sprite of the objective just completed and index its slot. Completion
        /// removes the objective first, so the window now reaches one more key. For example,
        /// objectives [A, B, C, D] with Siluet 2 show [D, C]; completing D leaves [A, B, C], C is
        /// already shown, so B goes into slot 0, giving [B, C].
        /// </summary>
        private void CalculateObjectiveItems(Sprite replace, bool isFirstTime, int index)
        {
            if (m_objectiveSprite == null)
                m_objectiveSprite = new List<Sprite>();

            // Walks backwards from the last objective, visiting at most CurrentLevelModel.Siluet entries, so only
            // the tail of m_objectives is shown as silhouettes. The i >= 0 check stops it when
            // fewer objectives remain than silhouette slots.
            for (int i = m_objectives.Count - 1; i > m_objectives.Count - 1 - CurrentLevelModel.Siluet; i--)
            {
                if (i >= 0)
                {
                    AssociationsElementModel model = m_selectedModels.Find(x => x.Key == m_objectives[i]);
                    if (replace == null)
                    {
                        m_objectiveSprite.Add(model.Sprite);
                        UnlockItemComponent(model.Components);
                    }
                    else if (!m_objectiveSprite.Contains(model.Sprite))
                    {
                        m_objectiveSprite[index] = model.Sprite;
                        UnlockItemComponent(model.Components);
                    }
                }
            }

            // When fewer objectives remain than sprites are shown, no new sprite fills the freed
            // slot and the completed one is dropped. For example, objectives [C] with sprites [B,
            // C] become [C].
            if (m_objectiveSprite.Count > m_objectives.Count)
            {
                m_objectiveSprite.Remove(replace);
            }
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeSiluetItems(m_objectiveSprite, isFirstTime);
        }

        /// <summary>
        /// Clears IsBlocked on every scene instance that can be reached through nested components.
        /// OnItemActive ignores blocked items, so elements become combinable only once their
        /// objective is shown.
        /// </summary>
        private void UnlockItemComponent(List<string> components)
        {
            foreach (var key in components)
            {
                Associations_Element item = m_instants.Find(x => x.Key == key);
                //find real instance in scene
                if (item != null)
                {
                    item.IsBlocked = false;
                    continue;
                }
                //In case toinner model
                AssociationsElementModel childModel = m_selectedModels.Find(x => x.Key == key);
                UnlockItemComponent(childModel.Components);
            }
        }

        /// <summary>
        /// A blocked item never starts a combine. When no combine happens, a player selection
        /// deactivates the player's other active items, so a single one stays selected; items held
        /// by the bot are never touched here.
        /// </summary>
        private void OnItemActive(LevelItem item)
        {
            bool combine = false;
            if (!item.IsBlocked)
            {
                combine = TryToCombine(item.IsActiveByBot);
            }

            if (!combine)
            {
                if (!item.IsActiveByBot)
                {
                    List<Associations_Element> activeItems = m_instants.FindAll(x => x.IsActive);

                    if (activeItems.Count > 1)
                    {
                        foreach (var elem in activeItems)
                        {
                            if (elem != item && !elem.IsActiveByBot)
                            {
                                elem.DeactivateItem();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks only at items selected by the same side and needs exactly two of them. The model
        /// found is the first selected one whose Components contain both keys, in any order and
        /// with other components allowed; if both keys are equal, one occurrence is enough.
        /// </summary>
        private bool TryToCombine(bool isActiveByBot)
        {
            List<Associations_Element> activeItems;
            if (isActiveByBot)
            {
                activeItems = m_instants.FindAll(x => x.IsActive && x.IsActiveByBot);
            }
            else
            {
                activeItems = m_instants.FindAll(x => x.IsActive && !x.IsActiveByBot);
            }

            //Create combination key pairs
            if (activeItems.Count < 2)
                return false;
            if (activeItems.Count > 2)
                return false;

            List<string> combine = new List<string>();
            combine.Add(activeItems[0].Key);
            combine.Add(activeItems[1].Key);
            AssociationsElementModel child =
                m_selectedModels.Find(x => ContainsSublist(x.Components, combine));

            if (child == null)
                return false;

            // Raised before the animations start and cleared once the combined item either moves
            // to a silhouette or is sent back into the scene.
            m_animationInProgress = true;
            // The rest of the flow runs in the callback of the first item's Combine; the second
            // item runs the same animation with no callback.
            activeItems[0].Combine(delegate
            {
                m_instants.Remove(activeItems[0]);
                m_instants.Remove(activeItems[1]);

                // The combined item is created at the first item's position, with a dust effect
                // that is destroyed after 3 seconds.
                Associations_Element newItem = CreateChild(child);
                newItem.transform.position = activeItems[0].transform.position;
                GameObject dust = Instantiate(m_dustAnimation, newItem.transform.position, Quaternion.identity);
                dust.transform.localScale = Vector3.one * 1.6f;
                Destroy(dust, 3);
                newItem.IsMatchItem = true;
                // After 2 seconds, the result counts as an objective only when its sprite is
                // currently shown as a silhouette; any other result is sent back into the scene.
                newItem.WaitForSeconds(2, delegate
                {
                    if (m_objectiveSprite.Contains(child.Sprite))
                    {
                        // The objective is removed before the flight, so the
                        // CalculateObjectiveItems call at the end already sees the shorter list.
                        m_objectives.Remove(child.Key);
                        Vector3 barrierPosition = Singleton<ApplicationContainer>.Instance.UIController.SiluetsInCard
                            .Find(it => it.Key == child.Sprite).Value.position;
                        // A high sorting order keeps the flying item drawn above the other scene
                        // items.
                        newItem.SpriteRenderer.sortingOrder = 111;
                        newItem.ScaleTo((Vector3.one) * 0.5f, Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                        newItem.MoveTo(new Vector3(barrierPosition.x, barrierPosition.y, newItem.transform.localPosition.z),
                            delegate
                            {
                                // Order matters: the silhouettes are updated and the item is
                                // destroyed before scoring, CheckComplete runs last, and the
                                // animation flag is cleared only after that.
                                CalculateObjectiveItems(child.Sprite, false, m_objectiveSprite.IndexOf(child.Sprite));
                                m_instants.Remove(newItem);
                                newItem.DestroySelf();
                                CalculateScore(isActiveByBot);
                                CheckComplete();
                                m_animationInProgress = false;
                            }, Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                    }
                    else
                    {
                        newItem.IsMatchItem = false;
                        m_animationInProgress = false;
                        // The countdown expiry skipped LoseLevel while this animation ran, so the
                        // loss is raised here instead.
                        if (m_isTimeOver)
                            CheckComplete();
                        Vector3 randomPosition = m_builder.GetRandomPosition(newItem.transform.localPosition.z);

                        newItem.MoveTo(randomPosition, null, Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                    }
                });
            }, true);
            activeItems[1].Combine(null, true);
            return true;
        }

        private Associations_Element CreateChild(AssociationsElementModel child)
        {
            return m_builder.CreateItem(child, null, Vector3.one, false, false);
        }

        /// <summary>
        /// Formats the time as minutes and two-digit seconds, so 125.7 becomes "2:05".
        /// </summary>
        private void ChangeLevelTime(float currentTime)
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTimInIngamePanel(string.Format("{0}:{1:00}", (int)currentTime / 60, (int)currentTime % 60));
        }

        /// <summary>
        /// Adds m_scoreStep times the current factor and then raises the factor up to 5. Each pair
        /// restarts the 5 second combo window. Six quick pairs give 5, 10, 15, 20, 25 and 25
        /// points. It then increments the pair counter of whichever side made the pair.
        /// </summary>
        private void CalculateScore(bool isActiveByBot)
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePairInIngamePanel(m_objectives.Count);
            m_currentScore += m_scoreStep * m_scoreBoneseFactor;

            if (m_scoreBoneseFactor < 5)
            {
                m_scoreBoneseFactor++;
            }

            m_timerCombo.Init(5f, 
                delegate
                {
                    m_scoreBoneseFactor = 1;
                });

            Singleton<ApplicationContainer>.Instance.EventHolder.OnAddScore(m_currentScore, false);
            if (isActiveByBot)    
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeBotScore(++m_botScore);
            }
            else
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePlayerScore(++m_playerScore);
            }
        }

        /// <summary>
        /// For Mode above 0, the score is pair points plus the remaining seconds times 50 (10 for
        /// level numbers below 1) plus the bonus. For example, 60 points, 30.5 seconds and a bonus
        /// of 500 give 60 + 1525 + 500 = 2085.
        /// </summary>
        private void WinCalculateScore()
        {
            if(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                int needScoreFromTime = 50;
                if (CurrentLevelModel.LevelNumber < 1)
                {
                    needScoreFromTime = 10;
                }

                m_score = m_currentScore + (int)(m_timer.CurrentTime * needScoreFromTime) + m_bonuseScore;
                m_scoreLevelComplete = m_score;
            }
            else
            {
                // Sorts the level's BotScore list in place, highest first, so the same ordered
                // list goes into m_levelData.BotScore; index 0 then holds the best bot score.
                CurrentLevelModel.BotScore.Sort(delegate (KeyValuePair<PlayersBot, int> a, KeyValuePair<PlayersBot, int> b) { return b.Value - a.Value; });
                m_score = CurrentLevelModel.BotScore[0].Value + 150;

                int needScoreFromTime = 50;
                if (CurrentLevelModel.LevelNumber < 1)
                {
                    needScoreFromTime = 10;
                }
                // In this branch the timer counts up, so the elapsed time is CurrentLevelModel.Time minus the
                // current time, clamped to the range 0 to CurrentLevelModel.Time.
                m_scoreLevelComplete = m_currentScore + ((int)(Mathf.Clamp(CurrentLevelModel.Time - m_timer.CurrentTime, 0, CurrentLevelModel.Time) * needScoreFromTime)) + m_bonuseScore;
            }
           
            // Three stars when m_score is strictly above TotalScore times the three-star constant,
            // two when it is above the two-star product, and one otherwise. In Mode 0 m_score is
            // the best bot score plus 150.
            int starCount = CurrentLevelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR < m_score ? 3 :
                CurrentLevelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR < m_score ? 2 : 1;

            m_levelData.Score = m_scoreLevelComplete;
            m_levelData.CristalFound = m_cristalfound;
            m_levelData.TimeLeft = m_timer.CurrentTime;
            m_levelData.StarCount = starCount;
            m_levelData.NoHintBonuse = m_bonuseHint;
            m_levelData.BotScore = CurrentLevelModel.BotScore;
            m_levelData.LevelNumber = CurrentLevelModel.LevelNumber;
        }

        /// <summary>
        /// Each crystal increments both counters, and every tenth one grants a hint. For example,
        /// 23 crystals give 2 hints, leaving m_bonuseHint at 3.
        /// </summary>
        private void CalculateBonuseHint()
        {
            m_bonuseHint++;
            m_cristalfound++;
            if (m_bonuseHint == 10)
            {
                m_hintCount++;
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("hint_ready");
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeHintCount(m_hintCount);
                m_bonuseHint = 0;
            }
        }

        /// <summary>
        /// A self-repeating chain: after 1 second an item moves for 1 second to a random point kept
        /// 1 unit inside the screen bounds, and the chain then starts again. A selected item is not
        /// moved, and another pick is tried at once.
        /// </summary>
        private void RandomMoveItem()
        {
            if (m_instants.Count == 0)
                return;
            // The index is chosen before the one-second delay. If a combine shrinks m_instants
            // during that time, a new index is picked.
            int randomIndex = UnityEngine.Random.Range(0, m_instants.Count);

            m_timeRundomMove.Init(1, delegate
            {
                LevelItem randomItem = null;
                if (randomIndex >= m_instants.Count)
                {
                    if (m_instants.Count == 0)
                        return;
                    randomIndex = UnityEngine.Random.Range(0, m_instants.Count);
                }
                randomItem = m_instants[randomIndex];

                Vector3 randomPosition = new Vector3(UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x + 1, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x - 1),
                    UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y + 1, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.y - 1),
                    randomItem.transform.localPosition.z);

                if (randomItem.IsActive)
                {
                    m_timeRundomMove.Stop();
                    RandomMoveItem();
                    return;
                }

                randomItem.MoveTo(randomPosition, delegate
                {
                    m_timeRundomMove.Stop();
                    RandomMoveItem();
                }, 1);
            });
        }

        /// <summary>
        /// Snaps a dropped leaf to the nearest grid cell that has no leaf on it. The position is
        /// returned unchanged when no free cell lies within 1000 units.
        /// </summary>
        private Vector2 EndDragLeaves(Vector2 pos)
        {
            float maxDist = 1000;

            Vector2 finalPerentPosition = pos;

            foreach (var item in m_leavesGrid)
            {
                if (Vector2.Distance(item, pos) < maxDist
                    && m_leavesList.Find(it => it.transform.position.x == item.x
                                                && it.transform.position.y == item.y) == null)
                {
                    maxDist = Vector2.Distance(item, pos);
                    finalPerentPosition = item;
                }
            }
            return finalPerentPosition;
        }

        /// <summary>
        /// Destroys the scene items through the event and unsubscribes before the base class
        /// unloads.
        /// </summary>
        public override void UnloadData()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItem();
            UninitEvents();
            base.UnloadData();
        }
        #endregion End game logic functions

        #region Suplementary functions
        /// <summary>
        /// Stops the clock while the intro popup is shown. Bot levels report the type "bot", while
        /// other levels list their active modifiers.
        /// </summary>
        private void ShowLevelBegin()
        {
            if (m_timer != null)
            {
                m_timer.Stop();
            }
            List<string> typesOfBattle = new List<string>();
            string type = string.Empty;

            if (m_hasBot)
            {
                type = "bot";
                typesOfBattle.Add("0");
            }
            else
            {
                type = CurrentLevelModel.Type;
                if (CurrentLevelModel.CountOfBombs > 0)
                {
                    typesOfBattle.Add("isBomb");
                }
                if (CurrentLevelModel.CountOfLeaves > 0)
                {
                    typesOfBattle.Add("isLeaves");
                }
                if (CurrentLevelModel.IsMoving)
                {
                    typesOfBattle.Add("isMoving");
                }
                if (CurrentLevelModel.IsStaying)
                {
                    typesOfBattle.Add("isStaying");
                }
            }

            

            // When the popup closes, a bot level plays the battle animation, while other levels
            // resume the clock and may show the first-visit help.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLevelBegin(type, typesOfBattle, delegate
              {
                  if (m_hasBot)
                  {
                      Singleton<ApplicationContainer>.Instance.EventHolder.ShowBattleAnimation();
                  }
                  else
                  {
                      m_timer.Resume();
                      ShowHintHelp(CurrentLevelModel.Type);
                  }
                    
              });
        }

        /// <summary>
        /// In Mode 0 the bot is slowed to 0.8 of its speed and its wait grows by 20%. For example,
        /// speed 2 and wait 3 become 1.6 and 3.6. Other modes use the model values as they are.
        /// </summary>
        private void StartBot()
        {
            float modCoeff = 1f;
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 0)
                modCoeff = 0.8f;

            InitializeBotController(CurrentLevelModel.BotSpeed*modCoeff, CurrentLevelModel.BotWaitTime + CurrentLevelModel.BotWaitTime * (1 - modCoeff));
            m_timer.Resume();
            ShowHintHelp(CurrentLevelModel.Type);
        }

        /// <summary>
        /// The controller is created once under this transform and reused on restart. OnHintForBot
        /// is handed over as its source of target pairs.
        /// </summary>
        private void InitializeBotController(float botSpeed, float botWaitTime)
        {
            if (m_botController == null)
            {
                m_botController = Instantiate(m_botControllerObject, transform).GetComponent<BotController>();
                m_botController.Initialize(OnHintForBot, botSpeed, botWaitTime, CurrentLevelModel);
            }
            else
            {
                m_botController.RestartBot(OnHintForBot, botSpeed, botWaitTime, CurrentLevelModel);
            }
        }

        protected override void LoseLevel(string message)
        {
            // The timer is stopped before the base class shows the loss, so neither the countdown
            // nor CheckComplete can raise it a second time.
            if (m_timer != null)
            {
                m_timer.Stop();
            }

            if (m_hasBot)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStop();
                // After each loss to the bot in mode 0, the bot becomes 30% slower and its wait
                // time grows by 30%. CurrentLevelModel is changed in place, so this carries into the restart.
                if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 0)
                {
                    CurrentLevelModel.BotSpeed *= 0.7f;
                    CurrentLevelModel.BotWaitTime += CurrentLevelModel.BotWaitTime * 0.3f;
                }
            }
            base.LoseLevel(message);
        }

        /// <summary>
        /// Raised by CheckComplete when the bot reaches m_aimScoreForBot first.
        /// </summary>
        private void LoseLevelBot()
        {
            LoseLevel(LocalizationManager.GetTranslation("common/ho_lost_level"));
        }

        private int CalculateCount()
        {
            return m_objectives.Count;
        }
        #endregion End suplementary functions

        private void TutorialStep()
        {
        }

        #region Application event
        /// <summary>
        /// Runs when the builder finishes. The intro is shown only after the loading screen's
        /// callback, and the current score, which is 0 after a restart, is pushed to the UI.
        /// </summary>
        private void BuildLevelComplit()
        {
            var loadingScreen = Singleton<ApplicationContainer>.Instance.UIController.Loadingscreen;
            if (loadingScreen != null)
                loadingScreen.OnLoadingStart(delegate
                 {
                     ShowLevelBegin();
                 });

            Singleton<ApplicationContainer>.Instance.EventHolder.OnAddScore(m_currentScore, false);
        }

        private void OnResum()
        {
            m_timer.Resume();
        }

        private void NeedShowAutoHint()
        {
            ShowHintHelp(CurrentLevelModel.Type);
        }

        /// <summary>
        /// Fires once per stored key made of FIRST_LEVEL_ENTER, the level type and the bot and
        /// silhouette suffixes; for type T with a bot the key is FIRST_LEVEL_ENTER + T + "_bot". On
        /// the first visit it stores the flag, grants a hint and triggers the hint button.
        /// </summary>
        private void ShowHintHelp(string type)
        {
            string showBotKey = string.Empty;
            string hasSiluet = string.Empty;
            string hasTimer = string.Empty;

            if (m_hasBot)
                showBotKey = "_bot";

            if (m_hasSiluet)
                hasSiluet = "_siluet";

            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.FIRST_LEVEL_ENTER + type
                    + showBotKey + hasSiluet + hasTimer))
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.FIRST_LEVEL_ENTER + type + showBotKey + hasSiluet + hasTimer, 1);
                m_hintCount++;
                Singleton<ApplicationContainer>.Instance.EventHolder.OnHintButtonClick();
                m_bonuseScore = Singleton<ApplicationContainer>.Instance.GlobalConst.BONUS_SCORE;
            }
        }

        private void LittleTimeLeft()
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("ho/timer_end_v2");
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetActiveHoTimerModifing(true);
        }

        /// <summary>
        /// Called when a bomb finishes. The first call creates the move timer only when the level
        /// is moving; later calls stop the pending step and restart the chain with a new pick, and
        /// on a non-moving level nothing happens.
        /// </summary>
        private void RestartRandomMove()
        {
            if(m_timeRundomMove == null && CurrentLevelModel.IsMoving)
            {
                m_timeRundomMove = AddTimer();
                RandomMoveItem();
            }
            else if(m_timeRundomMove != null)
            {
                m_timeRundomMove.Stop();

                RandomMoveItem();
            }
        }
        #endregion End application event

        #region Helpe function
        /// <summary>
        /// Returns true when every element of second appears in first, with order and repeat counts
        /// ignored; an empty second always returns true.
        /// </summary>
        private bool ContainsSublist<T>(List<T> first, List<T> second)//Вспомогательный метод
        {
            foreach (T t in second)
            {
                if (!first.Contains(t))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion End help functions
        /// <summary>
        /// The sprite list must not be empty, because the random index is taken from its count.
        /// </summary>
        private Sprite GetCristalSprite()
        {
            return m_spriteCristal[UnityEngine.Random.Range(0, m_spriteCristal.Count)];
        }
    }
}
