/*
 * Runs the pipe-rotation minigame level. Initialize has PeplineBuilder fill the item lists,
 * subscribes handlers to the shared EventHolder and starts turning the pieces that touch start
 * items. A rotation raises a start event, handled by InitDefaults, and an end event, handled by
 * CheckItems. CheckItems waits 0.2 seconds on a timer, resets every finish flag, spreads colour
 * from start and mix items and recolours the field. Finish results arrive through CheckFinish;
 * once every finish item reports a matching colour, OnComplete scores the level and plays the lock
 * animation. UnloadData removes every subscription that InitEvents added.
 */
using Assets.Scripts.Core.Level.Builders;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Pepline
{
	public class LevelPepline : LevelBase 
	{
		[SerializeField] GameObject m_fieldParent;
		[SerializeField] List<Sprite> m_spritesBack;
        [SerializeField] GameObject m_blocker;
        [SerializeField] List<GameObject> m_peplitesObject;
        [SerializeField] List<PeplineItem> m_startItems;
        /// <summary>
        /// Keyed by finish item; the value tells whether the latest check delivered a matching
        /// colour to it. The builder supplies the keys, and CheckItems resets the values.
        /// </summary>
        [SerializeField] Dictionary<PeplineItem, bool> m_fishItems;
        /// <summary>
        /// Mix items that the timer callback in CheckItems checks after the start items; refilled
        /// from m_fildLogic after each build.
        /// </summary>
        [SerializeField] List<PeplineItem> m_CheckItems;
        [SerializeField] GameObject m_radlockLoopObj;

        /// <summary>
        /// Lets ShowBlock switch the blocker on only once; CheckItems and ShowTurorial clear it
        /// whenever they hide the blocker.
        /// </summary>
        private bool m_isBlockerShowed;
        private float[,] m_fild;

		/// <summary>
		/// Every built item of the field, in the order PeplineBuilder produces; ShowTurorial points
		/// its arrow at index 1.
		/// </summary>
		[SerializeField] List<PeplineItem> m_fildLogic;

		private PeplineBuilder m_builder;

		private Assets.Scripts.System.DataBase.Models.Level.LevelModel m_currentLevelModel;

        /// <summary>
        /// One timer created in Initialize and reused by every CheckItems call; OnRestart keeps the
        /// same one.
        /// </summary>
        private Timer m_contactCheckTimer;

        /// <summary>
        /// Set by OnComplete; while it is true, CheckFinish ignores results and CheckItems leaves
        /// the blocker shown.
        /// </summary>
        private bool m_isWin;

		/// <summary>
		/// The lists are created fresh before Build fills them, and the timer exists before any
		/// rotation can reach CheckItems. InitEvents runs before OnBuildLevelComplite, so
		/// BuildLevelComplit receives that event and starts the loading-screen flow.
		/// </summary>
		public override void Initialize (Assets.Scripts.System.DataBase.Models.Level.LevelModel levelModel)
		{
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLoadingScreen(null);
            m_currentLevelModel = levelModel;

            ApplicationContainer.Instance.AudioController.PlaySelectedRandomMusic(new List<string>() { "LockPick" });

            m_fildLogic = new List<PeplineItem>();
            m_startItems = new List<PeplineItem>();

            m_fishItems = new Dictionary<PeplineItem, bool>();
            m_fild = new float[Singleton<ApplicationContainer>.Instance.GlobalConst.SIZE_PEPLINE_FIELD.x, Singleton<ApplicationContainer>.Instance.GlobalConst.SIZE_PEPLINE_FIELD.y];
            m_builder = new PeplineBuilder();
			m_builder.Build(levelModel, m_peplitesObject, m_fieldParent.transform, m_fildLogic, m_startItems, m_fishItems, GetSprite);

            m_contactCheckTimer = AddTimer();
			base.Initialize ( levelModel );
            InitEvents();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBuildLevelComplite();

            foreach (var item in m_fildLogic)
            {
                if (item.IsMix)
                {
                    // Mix items are appended and the list is never cleared here, so repeated
                    // builds add them again and the check loops visit them more than once.
                    m_CheckItems.Add(item);
                }
            }

            // Automatic turning starts only after the field is built and the mix items are listed.
            StartCoroutine(Check());
		}

        /// <summary>
        /// Rebuilds the field from the stored model without adding handlers or a timer, because
        /// those from Initialize stay in place; m_CheckItems is cleared before it is refilled.
        /// </summary>
        public override void OnRestart()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLoadingScreen(null);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItem();

            m_fildLogic = new List<PeplineItem>();
            m_startItems = new List<PeplineItem>();

            m_fishItems = new Dictionary<PeplineItem, bool>();
            m_fild = new float[Singleton<ApplicationContainer>.Instance.GlobalConst.SIZE_PEPLINE_FIELD.x, Singleton<ApplicationContainer>.Instance.GlobalConst.SIZE_PEPLINE_FIELD.y];
            m_builder = new PeplineBuilder();
            m_builder.Build(m_currentLevelModel, m_peplitesObject, m_fieldParent.transform, m_fildLogic, m_startItems, m_fishItems, GetSprite);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBuildLevelComplite();

            m_CheckItems.Clear();
            foreach (var item in m_fildLogic)
            {
                if (item.IsMix)
                {
                    m_CheckItems.Add(item);
                }
            }

            // Starts turning again for the rebuilt field before base.OnRestart runs.
            StartCoroutine(Check());

            base.OnRestart();
        }

        protected override void LoseLevel(string message)
        {
            base.LoseLevel(message);
        }

        /// <summary>
        /// Formats seconds as minutes and zero-padded seconds: 125.7 becomes 2:05.
        /// </summary>
        private void ChangeLevelTime(float currentTime)
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTimInIngamePanel(string.Format ( "{0}:{1:00}", (int)currentTime / 60, (int)currentTime % 60 ));
        }

        /// <summary>
        /// After a 0.1 second delay, and for each start item in turn, turns the piece touching the
        /// item's first connection by -90 degrees every 0.1 seconds until that connection stops
        /// reporting a neighbour.
        /// </summary>
        IEnumerator Check()
        {
            yield return new WaitForSeconds(0.1f);

            foreach (var item in m_startItems)
            {
                while ( item.Elements[0].Elements[0].triggerPeplet != null )
                {
                    Peplet temp = item.Elements[0].Elements[0].triggerPeplet;
                    // The link is cleared before the turn, so the loop continues only if a
                    // neighbour registers on this connection again after the rotation.
                    item.Elements[0].Elements[0].triggerPeplet = null;
                    temp.MyItem.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, temp.MyItem.transform.localRotation.eulerAngles.z - 90));
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        /// <summary>
        /// Each handler added here has a matching removal in UnInitEvent; the two lists must change
        /// together.
        /// </summary>
        void InitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRotatePepletEvent += CheckItems;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnPepletClickEvent += ShowBlock;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRotatePepletStartEvent += InitDefaults;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCheckFinishEvent += CheckFinish;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadButtonClickEvent += OnRestart;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBuildLevelCompliteEvent += BuildLevelComplit;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetTutorialStepEvent += ShowTurorial;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnResumePipelineTimerEvent += ResumeTimer;
        }

        /// <summary>
        /// The int overload of Random.Range excludes Count, so every index it returns is valid when
        /// the list is not empty.
        /// </summary>
        private Sprite GetSprite()
        {
            return m_spritesBack[UnityEngine.Random.Range(0, m_spritesBack.Count)];
        }

        private void DisableRotate()
        {
            foreach (var item in m_fildLogic)
            {
                item.ScipRotate();
            }
        }

        private void AddCheckedElenet(PeplineItem item)
        {
            m_CheckItems.Add(item);
        }

        /// <summary>
        /// Runs when a rotation starts: ordinary pieces lose their colliders, and every item is
        /// reset and marked unchecked before CheckItems recomputes the colours.
        /// </summary>
        private void InitDefaults()
        {
            foreach (var item in m_fildLogic)
            {
                if(!item.IsStart && !item.IsFinish)
                {
                    item.GetComponent<BoxCollider>().enabled = false;
                }

                item.InitDefaults();
                item.IsCheck = false;
            }
        }

        private void CheckItems()
        {
            // The first rotation records tutorial step 51 as seen, so ShowTurorial skips that step
            // from then on.
            if(!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 51))
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 51, 1);
            }

            foreach (var item in m_fildLogic)
            {
                if (!item.IsStart && !item.IsFinish)
                {
                    item.ResetColor();
                }
            }

            foreach (var item in m_fildLogic)
            {
                item.TurnOnColliders();
            }

            float time = 0.2f;

            // Everything inside this callback runs when the 0.2 second timer fires, not during
            // this call.
            m_contactCheckTimer.Init(time, () =>
            {
                // Every finish item begins the pass as not reached; finish results that arrive
                // during the checks below overwrite these false values.
                Dictionary<PeplineItem, bool> temp = new Dictionary<PeplineItem, bool>();

                foreach (var item in m_fishItems)
                {
                    temp.Add(item.Key, false);
                }

                m_fishItems = temp;

                // Start items are checked first; a mix item is checked only if its first peplet
                // has been marked active by colour reaching it.
                foreach (var item in m_startItems)
                {
                    item.ChekElements(item);
                }

                foreach (var item in m_CheckItems)
                {
                    if (item.Elements[0].isActive)
                    {
                        item.ChekElements(item);
                    }
                }

                foreach (var item in m_fildLogic)
                {
                    if (!item.IsStart && !item.IsFinish)
                    {
                        item.SetFluidColor();
                        item.GetComponent<BoxCollider>().enabled = true;
                    }
                }

                // After a win the blocker stays shown and the flag stays set.
                if (!m_isWin)
                {
                    m_isBlockerShowed = false;
                    m_blocker.SetActive(false);
                }
            });
        }

        /// <summary>
        /// Records one finish item's result and completes the level only when every value in
        /// m_fishItems is true; a single false entry means it keeps waiting. A key the builder did
        /// not add is inserted by the indexer.
        /// </summary>
        private void CheckFinish(PeplineItem item, bool sameColor)
        {
            if (m_isWin) return;

            m_fishItems[item] = sameColor;

            foreach (var pair in m_fishItems)
            {
                if (pair.Value == false) return;
            }

            OnComplete();
        }

		/// <summary>
		/// The saved score is TotalScore times the one-star constant. In Mode 0 the displayed score
		/// is the best bot score plus 150: bot scores 500 and 300 sort to 500 first, so m_score is
		/// 650.
		/// </summary>
		public override void OnComplete ()
		{
            m_isWin = true;
            ShowBlock();
			float scores = m_currentLevelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_ONE_STAR;
            if(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                m_score = (int)scores;
                m_scoreLevelComplete = m_score;
            }
            else
            {
                // Sorts the model's own list in place, highest first; the same sorted list is then
                // stored in m_levelData.BotScore.
                m_currentLevelModel.BotScore.Sort((a, b) => b.Value - a.Value);
                m_score = m_currentLevelModel.BotScore[0].Value + 150;
                m_scoreLevelComplete = (int)scores;
            }
			// Uses strict less-than against TotalScore times the three-star and two-star
			// constants, so a score exactly on a threshold gets the lower star count.
			int star = m_currentLevelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR <  m_score ? 3 : (m_currentLevelModel.TotalScore*Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR < m_score ? 2 : 1);

			m_levelData.Score = m_scoreLevelComplete;
			m_levelData.LevelNumber = m_currentLevelModel.LevelNumber;
            m_levelData.BotScore = m_currentLevelModel.BotScore ;
			m_levelData.StarCount = star;
            // Unloading, returning to the hub and marking the minigame complete happen only after
            // the 1.4 second wait in DoOnCompleteAnimations.
            DoOnCompleteAnimations(() =>
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadLevel();
                Singleton<ApplicationContainer>.Instance.EventHolder.ShowMainHub();
                Singleton<ApplicationContainer>.Instance.StorylineController.CompleteCurrentMinigame(true);
            });
		}

        private void UnInitEvent()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRotatePepletEvent -= CheckItems;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnPepletClickEvent -= ShowBlock;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRotatePepletStartEvent -= InitDefaults;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCheckFinishEvent -= CheckFinish;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadButtonClickEvent -= OnRestart;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBuildLevelCompliteEvent -= BuildLevelComplit;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetTutorialStepEvent -= ShowTurorial;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnResumePipelineTimerEvent -= ResumeTimer;
        }

		/// <summary>
		/// Raises the destroy event and removes every handler before the base class unloads.
		/// </summary>
		public override void UnloadData ()
		{
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItem();
            UnInitEvent();
			base.UnloadData ();
		}

        private void ShowBlock()
        {
            if (m_isBlockerShowed) return;

            m_isBlockerShowed = true;
            m_blocker.SetActive(true);
        }

        /// <summary>
        /// When no loading screen is present nothing more happens, so neither ShowLevelBegin nor
        /// the first tutorial step is shown.
        /// </summary>
        private void BuildLevelComplit()
        {
            if (Singleton<ApplicationContainer>.Instance.UIController.Loadingscreen != null)
            {
                Singleton<ApplicationContainer>.Instance.UIController.Loadingscreen.OnLoadingStart(ShowLevelBegin);
            }
        }

        /// <summary>
        /// Hides the blocker when the level-begin display finishes; ShowTurorial then decides
        /// whether to show it again for step 50.
        /// </summary>
        private void ShowLevelBegin()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLevelBegin(m_currentLevelModel.Type, new List<string>(), () => {
                m_blocker.SetActive(false);
                ShowTurorial();
            });
        }

        /// <summary>
        /// The callback runs 1.4 seconds after the animation starts, whatever the animation
        /// coroutines are doing at that moment.
        /// </summary>
        private void DoOnCompleteAnimations(Action onFinish)
        {
            PlayRadlockOpeningAnim();
            StartCoroutine(WaitFor(1.4f, onFinish));
        }

        /// <summary>
        /// Slides the lock object 0.8 units along local x and starts a -20 rotation about the
        /// forward axis when the slide reports completion.
        /// </summary>
        private void PlayRadlockOpeningAnim()
        {
            ApplicationContainer.Instance.AudioController.PlaySound("pipeline/Open_Pipe_Lock");
            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove(m_radlockLoopObj.transform, m_radlockLoopObj.transform.localPosition, m_radlockLoopObj.transform.localPosition + new Vector3(0.8f, 0, 0), 1.1f, () =>
            {
                StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.Rotate(m_radlockLoopObj.transform, Vector3.forward, -20f, 0.8f));
            }));
        }

        /// <summary>
        /// Shows at most one step per call. Step 50 comes first, with the blocker raised; step 51
        /// comes next, with an arrow on m_fildLogic[1] and the blocker lowered. Once both keys
        /// exist, it only lowers the blocker. CheckItems writes the key for step 51; this class
        /// never writes the key for step 50.
        /// </summary>
        private void ShowTurorial()
        {
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 50))
            {
                ShowBlock();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(new DataTools.TutorialData()
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string>()
                    {
                        I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}_{1}", 50, 0), true, 0, true, false, null, null),
                        I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}_{1}", 50, 1), true, 0, true, false, null, null)

                    },
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_OBJECT_Z,
                    Step = 50
                });
            }
            else if(!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 51))
            {
                Debug.Log("show 51");
                m_isBlockerShowed = false;
                m_blocker.SetActive(false);

                List<GameObject> objs = new List<GameObject>();
                objs.Add(m_fildLogic[1].gameObject);

                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(new DataTools.TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = null,
                    Texts = new List<string>() {
                        I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 51), true, 0, true, false, null, null)
                    },
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_OBJECT_Z,
                    Step = 51,
                    IsArrow = true
                });
            }
            else
            {
                m_isBlockerShowed = false;
                m_blocker.SetActive(false);
            }
        }

        private void ResumeTimer()
        {
        }

		/// <summary>
		/// Delayed callback used by the completion sequence; a null callback is skipped.
		/// </summary>
		IEnumerator WaitFor(float seconds, Action onFinish)
		{
			yield return new WaitForSeconds(seconds);
			if (onFinish != null) onFinish();
		}
	}
}
