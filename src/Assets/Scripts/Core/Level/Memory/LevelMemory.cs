/*
 * Runs a memory (pairs) level built from stacked card layers. Only the top layer can be clicked;
 * layers below it are disabled until the one above is cleared. The level builds every layer listed
 * in the level model and hands each layer a shared sprite picker. It keeps one list of unmatched
 * cards per layer key and listens for match events. Each match removes the pair, adds score and
 * updates the pairs counter. Once a layer is empty it is destroyed and the next one is enabled,
 * and once no layers remain it computes the final score and stars. A timer, with a time limit only
 * in profile modes above zero, can end the level as lost.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using Assets.Scripts.System.DataBase.Models;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;

namespace Assets.Scripts.Core.Level.Memory
{
    public class LevelMemory : LevelBase
    {
        [SerializeField]
        private List<Sprite> m_sprites;
        [SerializeField]
        private List<GameObject> m_layersObject;
        /// <summary>
        /// Object that is shown while card animations play and hidden when they finish, switched
        /// through the show/hide-block event.
        /// </summary>
        [SerializeField]
        private GameObject m_block;

        protected Timer m_timer;

        private List<MemoryLayer> m_layers;
        private List<int> m_usedIndexSprits;
        /// <summary>
        /// Flat bonus added to the completion score in both scoring branches.
        /// </summary>
        private int m_bonuseScore = 500;

        /// <summary>
        /// Unmatched cards keyed by layer index; each list is filled by its layer and shrinks by
        /// two on every match.
        /// </summary>
        private Dictionary<int, List<MemoryItem>> m_pair;
        /// <summary>
        /// Key of the topmost layer still in play. After building, it equals the last index in the
        /// level's layer list.
        /// </summary>
        private int m_currentLayer;
        private int m_currentScore;

        private int m_indexLayer;

        public override void Initialize(LevelModel levelModel)
        {
            base.Initialize(levelModel);
            ApplicationContainer.Instance.AudioController.PlaySelectedRandomMusic(new List<string>() { "HO_Game_1", "HO_Game_2", "HO_Game_3" });
            InitEvent();
            IniteObjects();
        }
        
        /// <summary>
        /// Each handler added here is removed again in UnloadData.
        /// </summary>
        private void InitEvent()
        {
            ApplicationContainer.Instance.EventHolder.OnItemMatchEvent += OnChavkActiveItem;
            ApplicationContainer.Instance.EventHolder.OnBuildLevelCompliteEvent += BuildLevelComplit;
            ApplicationContainer.Instance.EventHolder.OnReloadButtonClickEvent += OnRestart;
            ApplicationContainer.Instance.EventHolder.OnShowHidBlockEvent += ShowHidBlocker;
        }

        /// <summary>
        /// Raising the destroy-item event makes every live card destroy itself before the layers
        /// are rebuilt.
        /// </summary>
        public override void OnRestart()
        {
            base.OnRestart();
            ApplicationContainer.Instance.EventHolder.OnDestroyItem();
            IniteObjects();
        }

        /// <summary>
        /// Rebuilds the board from scratch: it resets the used-sprite list, the score and the pair
        /// dictionary, then recreates the timer state.
        /// </summary>
        private void IniteObjects()
        {
            ApplicationContainer.Instance.EventHolder.OnShowLoadingScreen();
            if (m_layers != null && m_layers.Count > 0)
            {
                foreach (MemoryLayer layer in m_layers)
                {
                    Destroy(layer);
                }
            }

            m_layers = new List<MemoryLayer>();
            m_usedIndexSprits = new List<int>();
            m_currentScore = 0;
            m_pair = new Dictionary<int, List<MemoryItem>>();

            m_currentLayer = 0;

            // Layers are built in list order, so the last one built sits on top and stays
            // clickable. Each new layer disables the one built before it.
            foreach (int layerIndex in CurrentLevelModel.Layers)
            {
                MemoryLayer layer = Instantiate(m_layersObject[layerIndex], transform).GetComponent<MemoryLayer>();
                m_pair.Add(layerIndex, new List<MemoryItem>());
                layer.Initialize(GetSprite, m_pair[layerIndex]);
                m_currentLayer = layerIndex;
                m_layers.Add(layer);
                if (m_layers.Count > 1)
                {
                    m_layers[m_layers.Count - 2].ActiveLayer(false);
                }
                m_indexLayer++;
            }
            // Raising this event leads to BuildLevelComplit, which shows the loading screen and
            // then the level intro.
            ApplicationContainer.Instance.EventHolder.OnBuildLevelComplite();

            // On a restart the old tick handler is removed before Init. This keeps the handler
            // from being added twice by the subscription at the end.
            if (m_timer == null)
            {
                m_timer = AddTimer();
            }
            else
            {
                m_timer.OnChangeTimEvent -= ChangeLevelTime;
                m_timer.Stop();
            }
            
            if(ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                // Mode 1 gives the full level time. Any higher mode cuts it by the hard
                // coefficient; for example, a time of 120 with a coefficient of 0.25 gives 120 -
                // 30 = 90.
                float allTime = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 1 ? CurrentLevelModel.Time : CurrentLevelModel.Time - (CurrentLevelModel.Time * ApplicationContainer.Instance.GlobalConst.HARD_MOD_COOFICIENT);
                m_timer.Init(allTime, delegate
                {
                    LoseLevel(LocalizationManager.GetTermTranslation("common/ho_time_over"));
                });
            }
            else
            {
                m_timer.Init();
            }

            ApplicationContainer.Instance.EventHolder.OnAddScore(m_currentScore, true);
            ApplicationContainer.Instance.EventHolder.OnChangePairInIngamePanel(CalculateCurentItems());
            m_timer.OnChangeTimEvent += ChangeLevelTime;
        }

        /// <summary>
        /// Draws random indices until it finds one not yet used, so each pair across all layers
        /// gets a different sprite. Used indices are cleared only when the board is rebuilt, so
        /// m_sprites must hold at least as many sprites as the level has pairs.
        /// </summary>
        private Sprite GetSprite()
        {
            int index = -1;
            if (m_sprites.Count > 0)
            {
                do
                {
                    index = UnityEngine.Random.Range(0, m_sprites.Count);
                } while (m_usedIndexSprits.Contains(index));

            }
            m_usedIndexSprits.Add(index);

            return m_sprites[index];
        }


        protected override void LoseLevel(string message)
        {
            base.LoseLevel(message);
        }

        /// <summary>
        /// Each match adds a fixed 20 points to the running score.
        /// </summary>
        private void OnChavkActiveItem(List<MemoryItem> items)
        {
            foreach (MemoryItem item in items)
            {
                m_pair[m_currentLayer].Remove(item);
            }

            m_currentScore += 20;

            ApplicationContainer.Instance.EventHolder.OnAddScore(m_currentScore, true);
            ApplicationContainer.Instance.EventHolder.OnChangePairInIngamePanel(CalculateCurentItems());

            // When the top layer's list empties, that layer is destroyed and m_currentLayer is
            // decremented. This reaches the key of the layer below only when the level's layer
            // indices are consecutive ascending numbers.
            if (m_pair[m_currentLayer].Count == 0)
            {
                Debug.Log("Current layer = " + m_layers.Count);
                m_layers[m_layers.Count - 1].OnDestroy();
                m_layers.Remove(m_layers[m_layers.Count - 1]);
                m_pair.Remove(m_currentLayer);

                m_currentLayer--;

                Debug.Log("Current layer = " + m_layers.Count);

                if (m_layers.Count > 0)
                {
                    m_layers[m_layers.Count - 1].ActiveLayer(true);
                }

                if (m_layers.Count == 0)
                {
                    OnComplete();
                }
            }
        }

        public override void OnComplete()
        {
            if (m_timer != null)
            {
                m_timer.Stop();
            }

            if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                // Timed modes score the timer's current value times 50 plus the bonus; for
                // example, 30 on the timer gives 30 * 50 + 500 = 2000.
                m_score = (int)(m_timer.CurrentTime * 50) + m_bonuseScore;
                m_scoreLevelComplete = m_score;
            }
            else
            {
                // Sorts the bot scores in descending order, so entry 0 holds the best bot. The
                // player's score is then set 150 above it.
                CurrentLevelModel.BotScore.Sort(delegate (KeyValuePair<PlayersBot, int> a, KeyValuePair<PlayersBot, int> b)
                {
                    return b.Value - a.Value;
                });

                m_score = CurrentLevelModel.BotScore[0].Value + 150;

                // The elapsed time is taken as level time minus the timer value, clamped to the
                // range 0 to level time. For example, Time 120 and timer 100 give 20 * 50 + 500 =
                // 1500.
                m_scoreLevelComplete = (int)(Mathf.Clamp(CurrentLevelModel.Time - m_timer.CurrentTime, 0, CurrentLevelModel.Time) * 50) + m_bonuseScore;
            }

            // The player gets three stars if the score is above TotalScore times the three-star
            // factor, two stars if it is above TotalScore times the two-star factor, and one star
            // otherwise.
            int star = CurrentLevelModel.TotalScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR < m_score ? 3 : CurrentLevelModel.TotalScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR < m_score ? 2 : 1;

            m_levelData.Score = m_scoreLevelComplete;
            m_levelData.LevelNumber = CurrentLevelModel.LevelNumber;
            m_levelData.StarCount = star;
            m_levelData.BotScore = CurrentLevelModel.BotScore;

            base.OnComplete(true);
        }

        /// <summary>
        /// Picks the last unmatched card of the top layer and then finds the other card with the
        /// same key. It appends both local positions to the base hint list, so the top layer's list
        /// must not be empty.
        /// </summary>
        public override List<Vector2> OnHint()
        {
            MemoryItem card = m_pair[m_currentLayer][m_pair[m_currentLayer].Count - 1];
            List<Vector2> v2List = base.OnHint();
            v2List.Add(new Vector2(card.transform.localPosition.x, card.transform.localPosition.y));
            card = m_pair[m_currentLayer].Find(it => it.Key == card.Key && it != card );
            v2List.Add(new Vector2(card.transform.localPosition.x, card.transform.localPosition.y));
            return v2List;
        }

        private void ChangeLevelTime(float currentTime)
        {
            // Formats the time as minutes and zero-padded seconds; 125.7 becomes "2:05".
            ApplicationContainer.Instance.EventHolder.OnChangeTimInIngamePanel(string.Format("{0}:{1:00}", (int)currentTime / 60, (int)currentTime % 60));
        }

        /// <summary>
        /// Counts the cards left on every layer and halves the total to get pairs; lists of 12 and
        /// 8 give 10.
        /// </summary>
        private int CalculateCurentItems()
        {
            int currentItems = 0;
            foreach (var item in m_pair)
            {
                currentItems += item.Value.Count;
            }

            return currentItems /2;
        }

        /// <summary>
        /// Pauses the timer while the intro panel is open. Closing the panel resumes the timer and
        /// hides the blocker.
        /// </summary>
        private void ShowLevelBegin()
        {
            List<string> content = new List<string>();
            if (m_timer != null)
            {
                m_timer.Stop();
            }
                        
            ApplicationContainer.Instance.EventHolder.OnShowLevelBegin(CurrentLevelModel.Type, content, () =>
            {
                m_timer.Resume();
                ShowHidBlocker(false);
            });
        }

        private void ShowHidBlocker(bool show)
        {
            m_block.SetActive(show);
        }

        public override void UnloadData()
        {
            ApplicationContainer.Instance.EventHolder.OnItemMatchEvent -= OnChavkActiveItem;
            ApplicationContainer.Instance.EventHolder.OnBuildLevelCompliteEvent -= BuildLevelComplit;
            ApplicationContainer.Instance.EventHolder.OnReloadButtonClickEvent -= OnRestart;
            ApplicationContainer.Instance.EventHolder.OnShowHidBlockEvent -= ShowHidBlocker;
            base.UnloadData();
        }

        /// <summary>
        /// Shows the intro only when a loading screen exists, passing ShowLevelBegin as the
        /// callback for when loading finishes.
        /// </summary>
        private void BuildLevelComplit()
        {
            if (ApplicationContainer.Instance.UIController.Loadingscreen != null)
            {
                ApplicationContainer.Instance.UIController.Loadingscreen.OnLoadingStart(ShowLevelBegin);
            }
        }
    }
}
