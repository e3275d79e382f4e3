/*
 * Owns the map screen's chapter view: it survives scene loads, subscribes to map events, and keeps
 * one instantiated chapter prefab plus the index of the chapter on display. Loading the map or
 * stepping with NextChapter destroys the previous chapter, instantiates the requested one under
 * this transform, initializes it and reports puzzle progress for it. The request event hands back
 * the displayed index.
 */
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Map
{
    public class MapController : MonoBehaviour
    {
        [SerializeField]
        private global::System.Collections.Generic.List<GameObject> m_chaptersObject;
        private Chapter m_chapters;
        private int m_currentChapter = 0;

        public void Initialize()
        {
            DontDestroyOnLoad(gameObject);

            Singleton<ApplicationContainer>.Instance.EventHolder.OnNextChapterEvent += NextChapter;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLoadMapEvent += InitChapter;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLoadMapEvent += ActiveDoors;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLoadMapEvent += SetCurrentChapter;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLoadMapEvent += PlayMapMusic;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadMapEvent += DeleteChapter;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRequestCurrentOpenedChapterEvent += RequestChapter;

            // Starts from the player's saved chapter; SetCurrentChapter with no argument reads the
            // same value again.
            m_currentChapter = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter();
            SetCurrentChapter();
        }

        /// <summary>
        /// Steps by modifier and wraps: any negative result becomes the last chapter and any result
        /// at or past the count becomes 0. With 5 chapters, 4 plus 1 gives 0 and 0 minus 1 gives 4.
        /// </summary>
        private void NextChapter(int modifier, bool isActiveAfterPuzzle = false)
        {
            DeleteChapter();
            m_currentChapter += modifier;
            if (m_currentChapter < 0)
            {
                m_currentChapter = m_chaptersObject.Count - 1;
            }

            if (m_currentChapter >= m_chaptersObject.Count)
            {
                m_currentChapter = 0;
            }
            InitChapter(m_currentChapter, isActiveAfterPuzzle);
        }

        private void PlayMapMusic(int numberChapter, bool isActiveAfterPuzzle)
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlayMusic("track04");
        }

        /// <summary>
        /// numberChapter must be a valid index into m_chaptersObject. Listeners hear the new number
        /// before the old chapter is removed and the map is activated.
        /// </summary>
        private void InitChapter(int numberChapter, bool isActiveAfterPuzzle = false)
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetCurrentCHapterNumber(numberChapter);

            DeleteChapter();
            m_currentChapter= numberChapter ;
            ActiveDoors();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMapActive();
            
            // The chapter is parented to this object, which persists across scenes, so the chapter
            // does too until DeleteChapter destroys it.
            m_chapters = Instantiate(m_chaptersObject[numberChapter], transform).GetComponent<Chapter>();
            m_chapters.Initialize(isActiveAfterPuzzle);
            // Puzzle counts are stored per chapter under a 1-based suffix: chapter index 0 reads
            // the key made of the PUZZLES constant, an underscore and 1, defaulting to 0. Chapters
            // other than the saved current one report no puzzle.
            if (m_currentChapter == Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter())
            {
                var count = Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.GetStateIntValue(Singleton<ApplicationContainer>.Instance.GlobalConst.PUZZLES + "_" + (m_currentChapter + 1), 0);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCurrentPuzzleSet(true, count);
            }
            else
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCurrentPuzzleSet(false, 0);
            }

            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetActiveRightPuzzlePanel(numberChapter, false);
        }

        /// <summary>
        /// Only destroys the instance; the field keeps its reference, and InitChapter replaces it
        /// right after.
        /// </summary>
        private void DeleteChapter()
        {
            if (m_chapters != null)
            {
                Destroy(m_chapters.gameObject);
            } 
        }

        /// <summary>
        /// Any negative chapter, the default included, resyncs with the saved current chapter;
        /// otherwise the given index is taken as is.
        /// </summary>
        private void SetCurrentChapter(int chapter = -1, bool isActiveAfterPuzzle = false)
        {
            if (chapter < 0 )
            {
                m_currentChapter = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter();
            }
            else
            {
                m_currentChapter = chapter;
            }
        }

        private void ActiveDoors(int coef = 0, bool isActiveAfterPuzzle = false)
        {
        }

        /// <summary>
        /// Handler for the request event; returns the index set last, which can differ from the
        /// saved chapter after NextChapter.
        /// </summary>
        private int RequestChapter()
        {
            return m_currentChapter;
        }
    }
}
