/*
 * Drives one chapter tile in the mirror hall. On initialization it reads the chapter's owned
 * mirror fragments and the current chapter from the level data controller. It then shows either
 * the finished picture or the owned shard images, hides the net over reachable chapters, and plays
 * shard or full-mirror animations once each, tracked by game-state keys. These checks set three
 * flags, m_isActive, m_isCreate and m_isDontComplitePrewChapter. OnClick reads them in that order
 * to open the chapter map, open the buy window, or show a tip. Initialize should therefore run
 * before clicks, and the buy window calls InitData back to redraw the tile.
 */
namespace Assets.Scripts.UI.Panel.MirrorsHallWhitch
{
    using Assets.Scripts.System.Application;
    using global::System;
    using global::System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class Chapter : MonoBehaviour
    {
        /// <summary>
        /// Shard images in fill order: shard i is shown once at least i+1 fragments are owned. An
        /// owned count equal to the list length means the mirror is complete.
        /// </summary>
        [SerializeField]
        protected List<Image> m_partsMirror;
        [SerializeField]
        protected Image m_picture;
        [SerializeField]
        protected Image m_net;
        [SerializeField]
        private Image m_cristal;
        [SerializeField]
        private Image m_cristslGlou;
        [SerializeField]
        private Image m_bug;
        [SerializeField]
        private Image m_bugGlou;
        [SerializeField]
        protected Button m_button;
        /// <summary>
        /// Used in game-state keys and compared with the current chapter. Values of 0 or less keep
        /// the net visible and skip the full-mirror animation.
        /// </summary>
        [SerializeField]
        protected int m_chapterNumber;
        /// <summary>
        /// InitData sets this true when the mirror is complete and the previous chapter is
        /// finished, or this is chapter 1. It clears it when the mirror is incomplete.
        /// </summary>
        [SerializeField]
        protected bool m_isActive;
        /// <summary>
        /// Set when this is the chapter right after the current one. This class only ever sets it
        /// to true.
        /// </summary>
        [SerializeField]
        protected bool m_isCreate;
        /// <summary>
        /// True when the mirror is complete but the previous chapter has no CHAPTER_END key, so
        /// OnClick shows a different tip.
        /// </summary>
        [SerializeField]
        private bool m_isDontComplitePrewChapter;
        [SerializeField]
        private GameObject m_animPart;
        [SerializeField]
        private GameObject m_animAllMirror;
        /// <summary>
        /// Owned fragments, loaded in InitData. The list count minus this value is what the buy
        /// window is told is missing.
        /// </summary>
        protected int m_currentFragments;

        public Chapter()
        {
        }

        /// <summary>
        /// Toggles every shard image together. InitData hides them all first so that only the owned
        /// ones are shown again.
        /// </summary>
        protected void ActivateMirrorParts(bool active)
        {
            foreach (Image image in this.m_partsMirror)
            {
                image.gameObject.SetActive(active);
            }
        }

        protected void ActivateMirorParts(int count)
        {
            for (int i = this.m_currentFragments; i <= (this.m_currentFragments + count); i++)
            {
                this.m_partsMirror[i].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Rebuilds the tile from saved progress. It is also given to the buy window as a callback,
        /// so it can run many times. Each animation key is written before its animation spawns,
        /// which stops repeat runs from replaying it.
        /// </summary>
        protected void InitData()
        {
            if ((this.m_picture != null) && !this.m_isActive)
            {
                this.m_picture.gameObject.SetActive(false);
            }
            this.m_currentFragments = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetMirrorFragments(this.m_chapterNumber);
            // The chapter right after the current one is the one whose fragments can be bought.
            // For example, a current chapter of 3 marks chapter 4.
            if (this.m_chapterNumber == (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter() + 1))
            {
                this.m_isCreate = true;
            }
            // With a current chapter of 3, chapters 1 to 4 lose the net and chapter 5 and later
            // keep it.
            if ((this.m_chapterNumber > 0) && (this.m_chapterNumber <= (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter() + 1)))
            {
                this.m_net.gameObject.SetActive(false);
            }
            this.ActivateMirrorParts(false);
            if (this.m_currentFragments == this.m_partsMirror.Count)
            {
                this.ActivateMirrorParts(false);
                this.m_picture.gameObject.SetActive(true);
                // The key joins the progress type, ALL_MIRROR_ANIM and the chapter number. The
                // full-mirror animation and sound therefore play once per chapter for each
                // progress type.
                if ((this.m_chapterNumber > 0) && !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + Singleton<ApplicationContainer>.Instance.GlobalConst.ALL_MIRROR_ANIM + this.m_chapterNumber))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + Singleton<ApplicationContainer>.Instance.GlobalConst.ALL_MIRROR_ANIM + this.m_chapterNumber, 1);
                    GameObject allMirrorAnim = Instantiate(this.m_animAllMirror, base.transform);
                    Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("mirror/All Mirror Ready");
                    // The spawned animation object is destroyed after 1.5 seconds.
                    DestroyObject(allMirrorAnim, 1.5f);
                }
                // The previous chapter's number. Chapter 1 gives 0, which needs no finished
                // predecessor.
                int index = this.m_chapterNumber - 1;
                // This key puts CHAPTER_END before the progress type, the reverse of the order
                // used in the animation keys above.
                if ((index == 0) || Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.CHAPTER_END + Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType.ToString() + index))
                {
                    this.m_isDontComplitePrewChapter = false;
                    this.m_isActive = true;
                }
                else
                {
                    this.m_isDontComplitePrewChapter = true;
                }
            }
            else
            {
                this.m_picture.gameObject.SetActive(false);
                this.m_isActive = false;
                // With no shard images the method returns here, so the refresh notification at the
                // end is not raised.
                if (this.m_partsMirror.Count == 0)
                {
                    return;
                }
                // Shows shards 0 to m_currentFragments-1, so the owned count must not exceed the
                // list count. Each shard animates once, under a key ending in the chapter and
                // shard index, e.g. "2_0" for chapter 2, shard 0.
                for (int i = 0; i < this.m_currentFragments; i++)
                {
                    this.m_partsMirror[i].gameObject.SetActive(true);
                    if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + Singleton<ApplicationContainer>.Instance.GlobalConst.PART_MIRROR_PLAYANIM + this.m_chapterNumber + "_" + i))
                    {
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + Singleton<ApplicationContainer>.Instance.GlobalConst.PART_MIRROR_PLAYANIM + this.m_chapterNumber + "_" + i, 1);
                        GameObject partAnim = Instantiate(this.m_animPart, this.m_partsMirror[i].transform);
                        Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("mirror/Shard In");
                        DestroyObject(partAnim, 1.5f);
                    }
                }
            }
            // Raised after each successful InitData. MirrorsHallWhitch subscribes its RefreshUI to
            // the matching event.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRfreshMirrorFragment();
        }

        private void InitEvents()
        {
        }

        /// <summary>
        /// In story progress the single bug and its glow are hidden. The crystal shows its glowing
        /// form only if the hidden-object chapter with the same number has a CHAPTER_END key.
        /// </summary>
        public virtual void Initialize()
        {
            this.InitData();
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType == ProgresType.Story)
            {
                this.m_bug.gameObject.SetActive(false);
                this.m_bugGlou.gameObject.SetActive(false);
                if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.CHAPTER_END + ProgresType.HiddenObject.ToString() + this.m_chapterNumber))
                {
                    this.m_cristslGlou.gameObject.SetActive(true);
                    this.m_cristal.gameObject.SetActive(false);
                }
                else
                {
                    this.m_cristal.gameObject.SetActive(true);
                    this.m_cristslGlou.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Flags are checked in priority order, so a tile that is both active and purchasable opens
        /// its map. In a survey build, chapter 2 instead shows a demo-completion dialog whose close
        /// returns to the main menu.
        /// </summary>
        public void OnClick()
        {
            if (this.m_isActive)
            {
                if (Singleton<ApplicationContainer>.Instance.IsSurvey && (this.m_chapterNumber == 2))
                {
                    Singleton<ApplicationContainer>.Instance.UIController.ShowMessageDialog("You successfully completed demo version of Hiddenverse: Witch's Tales 2. Please take a few minutes to fill out the survey after exiting the game! Thank you for playing and we hope you had a good playing experience.", delegate {
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMainMenu();
                    });
                }
                else
                {
                    // The first time a playable chapter is opened, tutorial step 18 is marked done
                    // and the open tutorial step is closed.
                    if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 18))
                    {
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 18, 1);
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    }
                    // Exit-to-map is raised before the load, and the hall panel responds by
                    // closing itself.
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnExitToMap();
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnLoadMap(this.m_chapterNumber, false);
                }
            }
            else if (this.m_isCreate)
            {
                if (Singleton<ApplicationContainer>.Instance.IsSurvey && (this.m_chapterNumber == 2))
                {
                    Singleton<ApplicationContainer>.Instance.UIController.ShowMessageDialog("You successfully completed demo version of Hiddenverse: Witch's Tales 2. Please take a few minutes to fill out the survey after exiting the game! Thank you for playing and we hope you had a good playing experience.", delegate {
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMainMenu();
                    });
                }
                else
                {
                    // The first buy click records step 14 and also step 1. Step 1 is the key the
                    // hall's InitData checks before showing any tutorial step.
                    if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 14))
                    {
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 14, 1);
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 1, 1);
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    }
                    // Passes the missing fragment count, e.g. 5 shards with 3 owned gives 2. It
                    // also passes InitData so the tile redraws after a purchase.
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnShowBuyWindow(this.m_chapterNumber, this.m_partsMirror.Count - this.m_currentFragments, new Action(this.InitData));
                }
            }
            else if (this.m_isDontComplitePrewChapter)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnNetClick("Dont Complite Prew Chapter");
            }
            else
            {
                // Chapter 1 gets its own wording. Other chapters are told to finish all earlier
                // chapters.
                string message = (this.m_chapterNumber == 1) ? "Complete the first chapter in order to access this mirror" : "Complete all previous chapters in order to access this mirror";
                Singleton<ApplicationContainer>.Instance.EventHolder.OnNetClick(message);
            }
        }

        private void UnInitEvents()
        {
        }
    }
}
