/*
 * Runs an odd-one-out level in which the player picks the outsider element whose sprite and colour
 * both differ from every item on the card on top of stack 1, while stack 0 holds the cards still
 * to deal. Initialize subscribes to events and then calls StartLevel, which builds the layout
 * through Outsider_Builder, raises the build-complete event and leaves the main timer stopped.
 * BuildLevelComplit shows the loading screen, whose callback ShowLevelBegin resumes the timer and
 * deals the first card. OnItemActive judges each pick and locks input through
 * m_animationInProgress until the card animations release it. A correct pick flies a clone to the
 * match counter, and when the hit count reaches CardSpot, OnComplete computes score and stars.
 */
namespace Assets.Scripts.Core.Level.Outsider
{
    using Assets.Scripts.DataTools;
    using Assets.Scripts.System.Application;
    using Assets.Scripts.System.DataBase.Models.Level;
    using Assets.Scripts.System.Tools;
    using DG.Tweening;
    using I2.Loc;
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using UnityEngine;

    internal class LevelOutsider : LevelBase
    {
        [SerializeField]
        private List<Sprite> m_sprites;
        /// <summary>
        /// Slot transforms that parent the elements; ShuffleOutsiders moves these slots rather than
        /// the elements themselves.
        /// </summary>
        [SerializeField]
        private List<Transform> m_outsiderSlots;
        [SerializeField]
        private GameObject m_cardPrefab;
        [SerializeField]
        private Transform m_outsidersPanel;
        [SerializeField]
        private Transform m_backFrame;
        /// <summary>
        /// Stack 0 is the deck still to deal and stack 1 holds the card being judged; GetCount(0)
        /// is shown as the number of pairs left.
        /// </summary>
        [SerializeField]
        private AdvansedCardController m_cardsController;
        [SerializeField]
        private GameObject m_magickPrefab;
        /// <summary>
        /// Filled by the builder through a ref argument on every StartLevel; the tutorial reads
        /// indices 0 to 2 from it.
        /// </summary>
        private List<Outsider_Element> m_outsiderItems;
        protected int m_currentScore;
        protected Timer m_timer;
        protected Timer m_timerCombo;
        private bool m_isTimeOver;
        /// <summary>
        /// Added to the win score, and reset to zero as soon as a hint is used.
        /// </summary>
        private int m_bonuseScore;
        private bool m_levelComplete;
        /// <summary>
        /// Set on every accepted pick and cleared only by animation callbacks, so picks made during
        /// an animation are ignored.
        /// </summary>
        private bool m_animationInProgress;
        /// <summary>
        /// Counts wrong picks in a row; the third one opens help and resets the count.
        /// </summary>
        private int m_wrongAnsvers;
        /// <summary>
        /// Correct picks so far; the level completes when it equals CurrentLevelModel.CardSpot.
        /// </summary>
        private int m_hitCount;
        private bool m_tutorialActive;
        private Outsider_Builder m_builder = new Outsider_Builder();
        /// <summary>
        /// Base points per correct pick, multiplied by the combo factor, which runs from 1 up to 5.
        /// </summary>
        protected int m_scoreStep = 5;
        protected int m_scoreBoneseFactor = 1;
        /// <summary>
        /// When true, a correctly picked element gets a new avatar from the builder while its slot
        /// is squashed flat; StartLevel turns this off for "outsiderHard".
        /// </summary>
        private bool m_useAvatarReplacement = true;

        public override void Initialize(LevelModel levelModel)
        {
            base.Initialize(levelModel);
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySelectedRandomMusic(new List<string> { "HO_Game_1", "HO_Game_2", "HO_Game_3" });
            // Ratio of the screen aspect to the base aspect. With a 9:16 base and a 9:19.5 screen,
            // aspectScale = (16*9)/(9*19.5) ≈ 0.82, so the panel shrinks to 0.6*0.82 ≈ 0.49 and the back
            // frame narrows to 0.82 width.
            float aspectScale = (Singleton<ApplicationContainer>.Instance.GlobalConst.BASE_SCREEN_HEIGHT * Screen.width) / (Singleton<ApplicationContainer>.Instance.GlobalConst.BASE_SCREEN_WIDTH * Screen.height);
            this.m_outsidersPanel.localScale = (Vector3.one * 0.6f) * aspectScale;
            this.m_backFrame.localScale = new Vector3(aspectScale, 1f, 1f);
            // Events must be subscribed before StartLevel, because StartLevel raises
            // OnBuildLevelComplite synchronously and BuildLevelComplit has to receive it.
            this.InitEvents();
            this.StartLevel();
        }

       private void InitEvents()
        {
            // These handlers are removed in UninitEvents, which both OnComplete and UnloadData
            // call. Removing with a new delegate works because delegates compare equal by target
            // and method.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActiveEvent += new Action<LevelItem>(this.OnItemActive);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadButtonClickEvent += new Action(this.OnRestart);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBuildLevelCompliteEvent += new Action(this.BuildLevelComplit);
        }

        private void UninitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActiveEvent -= new Action<LevelItem>(this.OnItemActive);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadButtonClickEvent -= new Action(this.OnRestart);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBuildLevelCompliteEvent -= new Action(this.BuildLevelComplit);
        }

        private void StartLevel()
        {
            this.m_isTimeOver = false;
            this.m_levelComplete = false;
            this.m_useAvatarReplacement = CurrentLevelModel.Type != "outsiderHard";
            this.m_wrongAnsvers = 0;
            this.m_bonuseScore = Singleton<ApplicationContainer>.Instance.GlobalConst.BONUS_SCORE;
            this.m_currentScore = 0;
            this.m_scoreBoneseFactor = 1;
            // The loading screen is raised before the build; BuildLevelComplit later runs the
            // loading sequence that leads to ShowLevelBegin.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLoadingScreen(null);
            this.m_builder.Build(CurrentLevelModel, this.m_outsiderSlots, this.m_sprites, this.m_levelItemObj, ref this.m_outsiderItems, this.m_cardPrefab, this.m_cardsController);
            // Handled by BuildLevelComplit in this class once the builder has finished.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBuildLevelComplite();
            this.m_hitCount = 0;
            // The main timer is created once and reused across restarts, so its handler is removed
            // and the timer stopped before it is initialised again.
            if (this.m_timer == null)
            {
                this.m_timer = this.AddTimer();
            }
            else
            {
                this.m_timer.OnChangeTimEvent -= new Action<float>(this.ChangeLevelTime);
                this.m_timer.Stop();
            }
            this.m_timer.OnChangeTimEvent += new Action<float>(this.ChangeLevelTime);
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                // Mode 1 gets the full CurrentLevelModel.Time. Every other positive mode cuts it by
                // HARD_MOD_COOFICIENT. With Time 120 and a coefficient of 0.25, the limit becomes
                // 90 seconds.
                float time = (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode != 1) ? (CurrentLevelModel.Time - (CurrentLevelModel.Time * Singleton<ApplicationContainer>.Instance.GlobalConst.HARD_MOD_COOFICIENT)) : CurrentLevelModel.Time;
                // When the time limit runs out, the level is lost with the localized time-over
                // message.
                this.m_timer.Init(time, delegate {
                    this.LoseLevel(LocalizationManager.GetTermTranslation("common/ho_time_over", true, 0, true, false, null, null));
                    this.m_isTimeOver = true;
                });
                // Hooks LittleTimeLeft to the timer at the 15-second mark to play the warning
                // sound and switch the timer display.
                this.m_timer.AddOptionalAction(15f, new Action(this.LittleTimeLeft));
            }
            else
            {
                this.m_timer.Init();
            }
            this.m_timer.OnChangeTimEvent += new Action<float>(this.ChangeLevelTime);
            // The timer stays stopped until ShowLevelBegin resumes it after the level intro.
            this.m_timer.Stop();
            // The combo timer is reused as well; CalculateScore re-initialises it after every
            // correct pick.
            if (this.m_timerCombo == null)
            {
                this.m_timerCombo = this.AddTimer();
            }
            else
            {
                this.m_timerCombo.Stop();
            }
        }

        private void StopTimers()
        {
            this.m_timer.Stop();
            this.m_timerCombo.Stop();
        }

        public override void OnRestart()
        {
            base.OnRestart();
            // A restart can come in the middle of an animation, so the input lock is cleared here
            // or no pick would ever be accepted again.
            this.m_animationInProgress = false;
            this.StopTimers();
            this.StopTimers();
            // Elements and card stacks are destroyed before StartLevel builds fresh ones.
            this.DestroyOutsiders();
            this.m_cardsController.DestroyAllStacks();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItem();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLevelStart(CurrentLevelModel);
            this.StartLevel();
        }

        private void DestroyOutsiders()
        {
            // Only the game objects are destroyed; the list itself is refilled by the builder in
            // StartLevel.
            foreach (Outsider_Element outsider in this.m_outsiderItems)
            {
                UnityEngine.Object.Destroy(outsider.gameObject);
            }
        }

        public override void UnloadData()
        {
            // Picks disable the hint button, so it is switched back on before the level unloads.
            Singleton<ApplicationContainer>.Instance.EventHolder.SetHintActive(true);
            this.UninitEvents();
            base.UnloadData();
        }

        private void BuildLevelComplit()
        {
            // ShowLevelBegin, which resumes the timer and deals the first card, is reached only
            // through the loading screen callback.
            if (Singleton<ApplicationContainer>.Instance.UIController.Loadingscreen != null)
            {
                Singleton<ApplicationContainer>.Instance.UIController.Loadingscreen.OnLoadingStart(new Action(this.ShowLevelBegin));
            }
            // Pushes the starting score and the number of cards left in the deck to the in-game
            // panel.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAddScore(this.m_currentScore, false);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePairInIngamePanel(this.m_cardsController.GetCount(0));
            // The tutorial is keyed by step 138 and runs until the state is written when the
            // first correct tutorial pick is made.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 138))
            {
                this.PrepareForTutorial();
            }
        }

        private void ShowLevelBegin()
        {
            // After the intro closes, the timer resumes and the top card of stack 0 moves onto
            // stack 1, then TutorialStep runs.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLevelBegin(CurrentLevelModel.Type, new List<string>(), new Action(delegate {
                this.m_timer.Resume();
                this.m_cardsController.ShiftTopTop(0, 1, new Action(this.TutorialStep));
            }));
        }

        /// <summary>
        /// No card has been dealt yet, so the first correct answer is found against the top of
        /// stack 0, which is the card ShowLevelBegin deals next. That element's slot then swaps
        /// positions with the rightmost slot, so the tutorial answer always sits at the largest x.
        /// </summary>
        private void PrepareForTutorial()
        {
            this.m_tutorialActive = true;
            Outsider_Element item = this.FindAnsvers(this.m_cardsController.GetTop(0))[0];
            float maxX = this.m_outsiderItems.Max<Outsider_Element>(x => x.transform.parent.localPosition.x);
            // Example: with slots at x = -3, 0 and 3 and the answer at -3, the answer's slot moves
            // to 3 and the slot that was at 3 moves to -3.
            if (item.transform.parent.localPosition.x != maxX)
            {
                Outsider_Element element2 = this.m_outsiderItems.Find(x => x.transform.parent.localPosition.x == maxX);
                Vector3 localPosition = item.transform.parent.localPosition;
                item.transform.parent.localPosition = element2.transform.parent.localPosition;
                element2.transform.parent.localPosition = localPosition;
            }
        }

        /// <summary>
        /// Runs as the callback of the first deal. It highlights the three outsider slots and the
        /// first item of the dealt card, then stops the timer, which stays stopped until the first
        /// correct tutorial pick resumes it.
        /// </summary>
        private void TutorialStep()
        {
            if (this.m_tutorialActive)
            {
                Outsider_Element answer = this.FindAnsvers()[0];
                TutorialData data = new TutorialData {
                    objects = new GameObject[] { this.m_outsiderItems[0].transform.parent.gameObject, this.m_outsiderItems[1].transform.parent.gameObject, this.m_outsiderItems[2].transform.parent.gameObject, this.m_cardsController.GetTop(1).CardItems[0].gameObject },
                    IsArrow = false,
                    Step = 138,
                    Z = 220f,
                    NeedOkBtn = false,
                    Texts = new List<string> { LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + 138, true, 0, true, false, null, null) }
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(data);
                this.m_timer.Stop();
            }
        }

        private void OnItemActive(LevelItem item)
        {
            if (!this.m_levelComplete && !this.m_animationInProgress)
            {
                this.m_animationInProgress = true;
                Singleton<ApplicationContainer>.Instance.EventHolder.SetHintActive(false);
                // A pick is wrong when any item on the shown card shares its sprite or its colour.
                if (!this.HaveUnickProperties(item, this.m_cardsController.GetTop(1)))
                {
                    // During the tutorial a wrong pick is only highlighted: there is no count, no
                    // shuffle and no card change.
                    if (this.m_tutorialActive)
                    {
                        this.HighliteMatch(item, delegate {
                            this.m_animationInProgress = false;
                            Singleton<ApplicationContainer>.Instance.EventHolder.SetHintActive(true);
                        });
                    }
                    else
                    {
                        this.m_wrongAnsvers++;
                        // Example: after two wrong picks the third one opens help and sets the
                        // count back to 0.
                        if (this.m_wrongAnsvers >= 3)
                        {
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnHelpButtonClick();
                            this.m_wrongAnsvers = 0;
                        }
                        this.HighliteMatch(item, delegate {
                            // The wrong card goes to the bottom of the deck and NextCard deals the
                            // next one. With an empty deck the current card stays, and only the
                            // lock is released.
                            if (this.m_cardsController.GetCount(0) > 0)
                            {
                                this.ShuffleOutsiders();
                                this.m_cardsController.ShiftTopBottom(1, 0, new Action(this.NextCard));
                            }
                            else
                            {
                                this.m_animationInProgress = false;
                                Singleton<ApplicationContainer>.Instance.EventHolder.SetHintActive(true);
                            }
                        });
                    }
                }
                else
                {
                    this.m_wrongAnsvers = 0;
                    if (this.m_tutorialActive)
                    {
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 138, 1);
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                        this.m_tutorialActive = false;
                        // Starting at 2 means the first wrong pick after the tutorial already
                        // reaches 3 and opens help.
                        this.m_wrongAnsvers = 2;
                        this.m_timer.Resume();
                    }
                    Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("ho/pair_find_1");
                    // HitItem only starts animations. NextCard deals at once when the deck has
                    // cards; with an empty deck, NextCard does nothing and the lock stays set
                    // until OnComplete from the fly-out callback.
                    this.HitItem(item);
                    this.NextCard();
                    // Scoring runs after dealing, so the combo timer restarts from this pick.
                    this.CalculateScore();
                }
            }
        }

        private void NextCard()
        {
            if (this.m_cardsController.GetCount(0) > 0)
            {
                this.m_cardsController.ShiftTopTop(0, 1, delegate {
                    this.m_animationInProgress = false;
                    Singleton<ApplicationContainer>.Instance.EventHolder.SetHintActive(true);
                });
            }
        }

        /// <summary>
        /// The hit is counted at once, but completion is checked only when the flying clone arrives
        /// at the counter.
        /// </summary>
        private void HitItem(LevelItem item)
        {
            this.m_hitCount++;
            Vector3 localScale = item.transform.parent.localScale;
            Vector3 localPosition = item.transform.parent.localPosition;
            // The slot squashes to zero height over 20% of ITEM_HIGHLITE_DURATION and grows back
            // over the remaining 80%. The avatar is replaced at the flat point, so the swap is not
            // seen.
            base.StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusMove(item.transform.parent, localPosition, new Vector3(localPosition.x, 0f, localPosition.z), Singleton<ApplicationContainer>.Instance.GlobalConst.ITEM_HIGHLITE_DURATION * 0.2f, null));
            base.StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusScale(item.transform.parent, localScale, new Vector3(localScale.x, 0f, localScale.z), Singleton<ApplicationContainer>.Instance.GlobalConst.ITEM_HIGHLITE_DURATION * 0.2f, delegate {
                base.StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusMove(item.transform.parent, new Vector3(localPosition.x, 0f, localPosition.z), localPosition, Singleton<ApplicationContainer>.Instance.GlobalConst.ITEM_HIGHLITE_DURATION * 0.8f, null));
                base.StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusScale(item.transform.parent, new Vector3(localScale.x, 0f, localScale.z), localScale, Singleton<ApplicationContainer>.Instance.GlobalConst.ITEM_HIGHLITE_DURATION * 0.8f, null));
                if (this.m_useAvatarReplacement)
                {
                    this.m_builder.ReplaceAvatar(item);
                }
            }));
            // A clone of the picked item, parented to the level and drawn at sorting order 115,
            // flies to the match counter and is destroyed on arrival.
            GameObject magicAnimation = UnityEngine.Object.Instantiate<GameObject>(item.gameObject, item.transform.position, Quaternion.identity, base.transform);
            magicAnimation.transform.localScale = item.transform.localScale;
            magicAnimation.GetComponent<SpriteRenderer>().sortingOrder = 115;
            Vector3 counterPosition = new Vector3(Singleton<ApplicationContainer>.Instance.UIController.MatchCounterPosition.x, Singleton<ApplicationContainer>.Instance.UIController.MatchCounterPosition.y, 100f);
            base.StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusScale(magicAnimation.transform, magicAnimation.transform.localScale, magicAnimation.transform.localScale * 0.2f, 1.4f, null));
            // Both Bezier control points are pulled 4 units toward the centre and above the
            // counter. Example: a clone at x = 3 gets control points at x = -1, at counter y + 5
            // and counter y + 1.
            base.StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.BezierMove(magicAnimation.transform, magicAnimation.transform.localPosition, new Vector3(magicAnimation.transform.localPosition.x + (4f * -Mathf.Sign(magicAnimation.transform.localPosition.x)), counterPosition.y + 5f, 0f), new Vector3(magicAnimation.transform.localPosition.x + (4f * -Mathf.Sign(magicAnimation.transform.localPosition.x)), counterPosition.y + 1f, 0f), counterPosition, 1.4f, delegate {
                UnityEngine.Object.Destroy(magicAnimation);
                // Shows the pairs still needed; with CardSpot 10 and 4 hits the panel shows 6.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePairInIngamePanel(CurrentLevelModel.CardSpot - this.m_hitCount);
                if (CurrentLevelModel.CardSpot == this.m_hitCount)
                {
                    this.OnComplete();
                }
            }));
        }

        public override void OnComplete()
        {
            // Blocks any further picks in OnItemActive.
            this.m_levelComplete = true;
            if (this.m_timer != null)
            {
                this.m_timer.Stop();
                this.m_timer.OnChangeTimEvent -= new Action<float>(this.ChangeLevelTime);
            }
            this.UninitEvents();
            this.WinCalculateScore();
            // Records the first completion separately for each outsider level type.
            if (CurrentLevelModel.Type == "outsiderEasy")
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState("outsiderEasyFirstComplete", 1);
            }
            else if (CurrentLevelModel.Type == "outsider")
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState("outsiderFirstComplete", 1);
            }
            else if (CurrentLevelModel.Type == "outsiderHard")
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState("outsiderHardFirstComplete", 1);
            }
            base.OnComplete();
        }

        protected override void LoseLevel(string message)
        {
            // Stops the countdown so the time display no longer updates after the loss.
            if (this.m_timer != null)
            {
                this.m_timer.Stop();
                this.m_timer.OnChangeTimEvent -= new Action<float>(this.ChangeLevelTime);
            }
            base.LoseLevel(message);
        }

        /// <summary>
        /// Returns true only when no item on the card has the same sprite reference and none has an
        /// equal Color. Example: against a card holding a red circle and a blue square, a green
        /// triangle passes, while a red triangle or a green circle fails. Every item is cast to
        /// Outsider_Element.
        /// </summary>
        private bool HaveUnickProperties(LevelItem item, Card card)
        {
            bool spriteUnique = card.CardItems.FindAll(x => ((Outsider_Element) x).Sprite == ((Outsider_Element) item).Sprite).Count == 0;
            return (spriteUnique && ((card.CardItems.FindAll(x => ((Outsider_Element) x).Color.Equals(((Outsider_Element) item).Color)).Count == 0)));
        }

        private void HighliteMatch(LevelItem ansver, Action onFinish)
        {
            // The picked item pulses with onFinish attached, so the caller continues only after
            // its own pulse ends. Each clashing card item pulses alongside it.
            List<LevelItem> list = this.FindPropertyMatch(ansver);
            this.ItemHiglite(ansver.gameObject.transform, 1f, onFinish);
            foreach (LevelItem item in list)
            {
                this.ItemHiglite(item.gameObject.transform, 1f, null);
            }
        }

        private List<LevelItem> FindPropertyMatch(LevelItem item)
        {
            // Sprite matches come first and colour matches are appended, so an item matching on
            // both appears twice and gets two overlapping pulses.
            List<LevelItem> range = this.m_cardsController.GetTop(1).CardItems.FindAll(x => ((Outsider_Element) x).Sprite == ((Outsider_Element) item).Sprite);
            range.AddRange(this.m_cardsController.GetTop(1).CardItems.FindAll(x => ((Outsider_Element) x).Color.Equals(((Outsider_Element) item).Color)));
            return range;
        }

        /// <summary>
        /// Moves each slot to the position of the slot step places ahead, wrapping around. With
        /// three slots, Range(1, 2) always gives step 1; starting at index 2, slot 2 goes to slot
        /// 0's place, slot 0 to slot 1's and slot 1 to slot 2's.
        /// </summary>
        private void ShuffleOutsiders()
        {
            int index = UnityEngine.Random.Range(0, this.m_outsiderItems.Count);
            int step = UnityEngine.Random.Range(1, this.m_outsiderItems.Count - 1);
            for (int i = 0; i < this.m_outsiderItems.Count; i++)
            {
                int nextIndex = (index + step) % this.m_outsiderItems.Count;
                this.SinusMoveTo(this.m_outsiderSlots[index].transform, this.m_outsiderSlots[nextIndex].transform.localPosition, 1f, null);
                index = nextIndex;
            }
        }

        /// <summary>
        /// Collects every element that passes HaveUnickProperties against the given card; the order
        /// follows m_outsiderItems.
        /// </summary>
        private List<Outsider_Element> FindAnsvers(Card card)
        {
            List<Outsider_Element> list = new List<Outsider_Element>();
            for (int i = 0; i < this.m_outsiderItems.Count; i++)
            {
                if (this.HaveUnickProperties(this.m_outsiderItems[i], card))
                {
                    list.Add(this.m_outsiderItems[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// Checks answers against the card currently shown on stack 1.
        /// </summary>
        private List<Outsider_Element> FindAnsvers() => 
            this.FindAnsvers(this.m_cardsController.GetTop(1));

        private void CalculateScore()
        {
            // The factor is applied before it grows, so a run of correct picks scores 5, 10, 15,
            // 20, 25 and then 25 on each later pick.
            this.m_currentScore += this.m_scoreStep * this.m_scoreBoneseFactor;
            if (this.m_scoreBoneseFactor < 5)
            {
                this.m_scoreBoneseFactor++;
            }
            // Restarts a 5-second window; if no correct pick arrives before it expires, the combo
            // factor falls back to 1.
            this.m_timerCombo.Init(5f, delegate {
                this.m_scoreBoneseFactor = 1;
            });
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAddScore(this.m_currentScore, false);
        }

        private void WinCalculateScore()
        {
            // In timed modes the score adds 50 points per remaining second to the combo score and
            // the bonus; levels numbered below 1 give 10 per second. Example: 120 points, 40
            // seconds left and a bonus of 0 give 2120.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                int pointsPerSecond = 50;
                if (CurrentLevelModel.LevelNumber < 1)
                {
                    pointsPerSecond = 10;
                }
                this.m_score = (this.m_currentScore + ((int) (this.m_timer.CurrentTime * pointsPerSecond))) + this.m_bonuseScore;
                this.m_scoreLevelComplete = this.m_score;
            }
            else
            {
                // Sorted from highest to lowest. The star score is set 150 above the best bot, so
                // it throws when BotScore is empty. The displayed score instead uses elapsed time,
                // clamped to the range 0 to CurrentLevelModel.Time.
                this.CurrentLevelModel.BotScore.Sort((a,  b) => b.Value - a.Value);
                this.m_score = this.CurrentLevelModel.BotScore[0].Value + 150;
                int pointsPerSecond = 50;
                if (CurrentLevelModel.LevelNumber < 1)
                {
                    pointsPerSecond = 10;
                }
                this.m_scoreLevelComplete = (this.m_currentScore + ((int) (Mathf.Clamp(CurrentLevelModel.Time - this.m_timer.CurrentTime, 0f, CurrentLevelModel.Time) * pointsPerSecond))) + this.m_bonuseScore;
            }
            // Stars come from m_score measured against TotalScore times the star thresholds. The
            // comparison is strict, so a score exactly on a threshold gets the lower count.
            int starCount = ((CurrentLevelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR) < this.m_score) ? 3 : (((CurrentLevelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR) < this.m_score) ? 2 : 1);
            this.m_levelData.Score = this.m_scoreLevelComplete;
            // TimeLeft stores the timer's raw current value.
            this.m_levelData.TimeLeft = this.m_timer.CurrentTime;
            this.m_levelData.StarCount = starCount;
            this.m_levelData.BotScore = this.CurrentLevelModel.BotScore;
            this.m_levelData.LevelNumber = this.CurrentLevelModel.LevelNumber;
        }

        private void ChangeLevelTime(float currentTime)
        {
            // Formats the time as minutes and zero-padded seconds; 125.7 seconds shows "2:05".
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTimInIngamePanel(string.Format("{0}:{1:00}", (int) (currentTime / 60f), (int) (currentTime % 60f)));
        }

        private void LittleTimeLeft()
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("ho/timer_end_v2");
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetActiveHoTimerModifing(true);
        }

        public override List<Vector2> OnHint()
        {
            // Using a hint forfeits the whole bonus score for this run.
            this.m_bonuseScore = 0;
            List<Vector2> list = new List<Vector2>();
            // Returns the world position of every element that is a correct answer for the shown
            // card.
            foreach (Outsider_Element element in this.FindAnsvers())
            {
                list.Add(element.transform.position);
            }
            return list;
        }

        public void SinusMoveTo(Transform transform, Vector3 destination, float duration = 1f, Action onFinish = null)
        {
            // The move starts from the transform's current local position.
            base.StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusMove(transform, transform.localPosition, destination, duration, onFinish));
        }

        public void ItemHiglite(Transform objTransform, float duration, Action onFinish)
        {
            Vector3 localScale = objTransform.localScale;
            // Five phases, each 20% of duration, scale the object 1 to 0.6 to 1.2 to 0.6 to 1.2
            // and back to 1 of the scale captured at the start. onFinish runs only after the last
            // phase; with a duration of 1, each phase lasts 0.2 seconds.
            base.StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusScale(objTransform, localScale, localScale * 0.6f, duration * 0.2f, delegate {
                base.StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusScale(objTransform, localScale * 0.6f, localScale * 1.2f, duration * 0.2f, delegate {
                    base.StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusScale(objTransform, localScale * 1.2f, localScale * 0.6f, duration * 0.2f, delegate {
                        base.StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusScale(objTransform, localScale * 0.6f, localScale * 1.2f, duration * 0.2f, delegate {
                            base.StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusScale(objTransform, localScale * 1.2f, localScale, duration * 0.2f, onFinish));
                        }));
                    }));
                }));
            }));
        }
    }
}
