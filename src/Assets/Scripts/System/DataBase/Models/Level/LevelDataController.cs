/*
 * Holds every level definition read from XML, together with progress for each game mode, and
 * forwards progress reads and writes to the LevelProgres of the current mode. The constructor
 * loads the levels and subscribes to the events that switch mode or reload progress. Initialize
 * must follow, to read match-three and bomb-explosion markup and attach it to the levels. The
 * current mode changes only through the mode-change event, which also stores its name in
 * GameState. Level lookups filter by level number, by mode and, optionally, by map-hub chapter.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using Assets.Scripts.System.DataBase.Tools;

namespace Assets.Scripts.System.DataBase.Models.Level
{
    public class LevelDataController
    {
        //Fields

        private ProgresType m_currentType;
        /// <summary>
        /// One LevelProgres per mode, keyed by the mode; the constructor and the reload handler
        /// both add only the HiddenObject entry.
        /// </summary>
        private Dictionary<ProgresType, LevelProgres> m_levelProgres = new Dictionary<ProgresType, LevelProgres>();
        private List<LevelModel> m_levels = new List<LevelModel>();
        private List<MatchThreeMarckUpModel> m_matchesMarkup = new List<MatchThreeMarckUpModel>();
        private MatchThreeBombExplosionMarkUpModel m_bombsMarkup = new MatchThreeBombExplosionMarkUpModel();
        //Getters

        public ProgresType CurrentProgresType
        {
            get { return m_currentType; }
        }

        public MatchThreeBombExplosionMarkUpModel BombsMarkup
        {
            get
            {
                return m_bombsMarkup;
            }
        }

        public LevelDataController()
        {
            // Reads levels through the holder reached from ApplicationContainer, so that holder's
            // FileManager must be set before this runs.
            m_levels = Singleton<ApplicationContainer>.Instance.DataBaseHolder.FileManager.ReadXMLLevelModel(Singleton<ApplicationContainer>.Instance.GlobalConst.NAME_XML_DOC);
            m_levelProgres.Add(ProgresType.HiddenObject, new LevelProgres(ProgresType.HiddenObject));

            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeProgressTypeEvent += SetProgressType;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadProgresEvent += ChangeProgras;
        }

        /// <summary>
        /// This and the other progress methods below index the dictionary with the current mode, so
        /// an entry for that mode must exist or KeyNotFoundException is thrown.
        /// </summary>
        public void SetScore(int level, string chapter,float score)
        {
            m_levelProgres[m_currentType].SetScore(level,chapter, score);
        }

        public void SetChapterFragment(int chapter, int fragments)
        {
            m_levelProgres[m_currentType].SetChapterFragment(chapter, fragments);
        }

        public int GetMirrorFragments(int chapter)
        {
            return m_levelProgres[m_currentType].GetMirrorFragment(chapter);
        }

        /// <summary>
        /// Handler for the mode-change event; saving the mode name under PROGRESS_TYPE keeps
        /// GameState in step with the in-memory mode.
        /// </summary>
        private void SetProgressType(ProgresType currentProgressType)
        {
            m_currentType = currentProgressType;
            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.PROGRESS_TYPE,m_currentType.ToString());
         }

        //Public methods

        public int GetCurrentChapter()
        {
           return  m_levelProgres[m_currentType].GetCurrentChapter();
        }

        public int GetStarCount()
        {
            return m_levelProgres[m_currentType].StarCount;
        }

        public void SetStarCount(int starcount)
        {
            m_levelProgres[m_currentType].SetStars(starcount);
        }

        public void BuyFragment()
        {
            m_levelProgres[m_currentType].ByFragment();
        }

        public float GetScore(int level)
        {
            return m_levelProgres[m_currentType].GetScore(level);
        }

        public int GetLevelCountComplete()
        {
            return m_levelProgres[m_currentType].GetLevelCountComplite();
        }

        public void SetChapter(int chapter)
        {
            m_levelProgres[m_currentType].SetChapter(chapter);
        }

        public int GetPriceMirrorFragment()
        {
            return m_levelProgres[m_currentType].PriceFragmentMirror;
        }

        /// <summary>
        /// A level matches when its number equals levelNumber and its TypeGP is the mode name,
        /// "All" or empty; Find returns the first match or null. Passing None means the current
        /// mode, but leaving the argument out means HiddenObject. Example: level 5 with an empty
        /// TypeGP is returned for every mode.
        /// </summary>
        public LevelModel GetLevelModel(int levelNumber, ProgresType modeType = ProgresType.HiddenObject)
        {
            if (modeType == ProgresType.None)
            {
                modeType = m_currentType;
            }

            return m_levels.Find(item => item.LevelNumber == levelNumber && (item.TypeGP == modeType.ToString() || item.TypeGP == ProgresType.All.ToString() || item.TypeGP==string.Empty));
        }

        public LevelModel GetLevelModel(int levelNumber, string chapter,ProgresType modeType = ProgresType.HiddenObject)
        {
            // A null chapter drops the chapter filter and delegates to the other overload;
            // otherwise MapHubChapterId must also equal chapter exactly.
            if (chapter != null)
            {
                if (modeType == ProgresType.None)
                {
                    modeType = m_currentType;
                }

                return m_levels.Find(item => item.LevelNumber == levelNumber && item.MapHubChapterId== chapter && (item.TypeGP == modeType.ToString() || item.TypeGP == ProgresType.All.ToString() || item.TypeGP == string.Empty));
            }
            else
            {
                return GetLevelModel(levelNumber, modeType);
            }
        }

        /// <summary>
        /// Attaches markup by LevelNumber to each "matchthree" level and to the "matchthree"
        /// sub-levels of "bonuse" levels, one nesting level deep. Where no markup has that number,
        /// Find yields null, which replaces the default model.
        /// </summary>
        private void ConcotinationsOfLists()
        {
            foreach(LevelModel levelModel in m_levels)
            {
                if (levelModel.Type == "matchthree")
                {
                    levelModel.ModelForMatchTree = m_matchesMarkup.Find(el => el.LevelNumber == levelModel.LevelNumber);
                }
                else if (levelModel.Type == "bonuse")
                {
                    foreach (LevelModel levelModelSub in levelModel.SubLevels)
                    {
                        if (levelModelSub.Type == "matchthree")
                        {
                            levelModelSub.ModelForMatchTree = m_matchesMarkup.Find(el => el.LevelNumber == levelModelSub.LevelNumber);
                        }
                    }
                }
            }
        }

        public void Initialize()
        {
            // Order matters: markup parsing takes the level list loaded by the constructor, and
            // linking must come after both reads.
            m_matchesMarkup = Singleton<ApplicationContainer>.Instance.DataBaseHolder.FileManager.XMLMatchThree(m_levels);
            m_bombsMarkup = Singleton<ApplicationContainer>.Instance.DataBaseHolder.FileManager.XMLMatchThreeBombsExplosions(Singleton<ApplicationContainer>.Instance.GlobalConst.NAME_XML_MATCH_BOMBS_EXPLOSIONS);
            ConcotinationsOfLists();

        }
        /// <summary>
        /// Reload handler: drops all per-mode progress and recreates the HiddenObject entry as a
        /// fresh LevelProgres.
        /// </summary>
        private void ChangeProgras()
        {
            m_levelProgres.Clear();
            string type = Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.GetStateStringValue(Singleton<ApplicationContainer>.Instance.GlobalConst.PROGRESS_TYPE);

            m_levelProgres.Add(ProgresType.HiddenObject, new LevelProgres(ProgresType.HiddenObject));

        }
        public void SetCurrentChapterNumber(int chapter)
        {
        }

        /// <summary>
        /// Returns every top-level level whose MapHubChapterId equals blockId, with no mode filter,
        /// or an empty list when none match; levels never given an id have "common".
        /// </summary>
        public List<LevelModel> GetLevelMapHub(string blockId)
        {
            return m_levels.FindAll(t => t.MapHubChapterId == blockId);


        }
    }

}
