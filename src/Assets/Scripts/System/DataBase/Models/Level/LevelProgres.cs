/*
 * Caches and persists one progress track's chapter, completed-level count, star count, per-level
 * scores and per-chapter mirror fragments in the shared game state, which it reaches through the
 * ApplicationContainer singleton. Each key is the ProgresType name, an underscore and a
 * GlobalConst name, and per-item keys add another underscore and the index. The constructor loads
 * everything once, so the singleton and its game state must be ready before it runs. After that,
 * the setters update the cached field and write the same key back, which keeps the cache and the
 * store in step.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.System.DataBase.Models.Level
{
	public class LevelProgres
	{
		private int m_currentChapter;
		private int m_levelCountComplete;
		private int m_starCount;
		/// <summary>
		/// The list index is the level number; SetScore appends only at the end, so Count follows
		/// m_levelCountComplete.
		/// </summary>
		private List<float> m_levelScore = new List<float>();
		private List<int> m_mirrorFragmentActivate = new List<int>();
		private string m_separator = "_";
		private string m_key = string.Empty;
		private int m_priceMirrorFragment = 6;

		public LevelProgres(ProgresType type)
		{
			m_key = type.ToString();
			m_levelScore = new List<float>();
			m_currentChapter = Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
				.GetStateIntValue(m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.CURRENT_CHAPTER);
			m_levelCountComplete = Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
				.GetStateIntValue(m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.LEVEL_COUNT_COMPLETE);
			m_starCount = Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
				.GetStateIntValue(m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst
				.PLAYER_STARS_COUNT);

			// Reads scores for levels 0 to count-1; for example, a stored completed count of 3
			// loads three score keys ending in _0, _1 and _2.
			for (int i = 0; i < m_levelCountComplete; i++)
			{
				m_levelScore.Add(Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.GetStateFloatValue(
					m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.LEVEL_SCORE + m_separator + i));
			}
			// One fragment entry per chapter below the current one; this list is filled only here.
			for (int i = 0; i < m_currentChapter; i++)
			{
				m_mirrorFragmentActivate.Add(Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
					.GetStateIntValue(m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst
					.CHAPTER_FRAGMENT_ACTIVATE + m_separator + i));
			}
		}

		public int CurrentCgapter
		{
			get { return m_currentChapter; }
		}

		public int PriceFragmentMirror
		{
			get
			{
				// Chapters 0 and 1 cost 6 stars per fragment; chapter 2 and above cost 4.
				if (m_currentChapter < 2)
				{
					return m_priceMirrorFragment;
				}
				return m_priceMirrorFragment - 2;
			}
		}

		public List<float> LevelScores
		{
			get { return m_levelScore; }
		}

		public int StarCount
		{
			get { return m_starCount; }
		}

		public void SetStars(int startcount)
		{
			m_starCount = startcount;
			Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_STARS_COUNT, m_starCount);
		}

		public void SetScore(int level, string chapter, float score)
		{
			// A level at or past the completed count is new, so its score is appended and the
			// count advances by one.
			if (level >= m_levelCountComplete)
			{
				m_levelScore.Add(score);
				m_levelCountComplete++;
				// Looks up the level right after the one just finished, whose index now equals the
				// new count, among the HiddenObject levels. If that level is a bonus level, it is
				// counted as complete and given a 0 score placeholder. For example, with a count
				// of 3, SetScore(3, ...) in front of a bonus level 4 leaves a count of 5 and five
				// scores.
				if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_levelCountComplete, chapter, ProgresType.HiddenObject) != null &&
					Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_levelCountComplete, chapter, ProgresType.HiddenObject).Type == "bonuse")
				{
					m_levelCountComplete++;
					Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
						.SetState(m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.LEVEL_COUNT_COMPLETE, m_levelCountComplete);
					Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
					.SetState(m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.LEVEL_SCORE + m_separator + level, score);
					Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
						.SetState(m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.LEVEL_SCORE + m_separator + (level + 1), 0);
					m_levelScore.Add(0);
				}

				Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst
						.LEVEL_COUNT_COMPLETE, m_levelCountComplete);
				Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.LEVEL_SCORE + m_separator + level, score);
					
			}
			else if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(level, chapter, ProgresType.HiddenObject).Type == "bonuse")
			{
				float newIndex = score - Mathf.FloorToInt(score);
				float storedIndex = m_levelScore[level] - Mathf.FloorToInt(m_levelScore[level]);

				// If the sub-level is the same, or the stored score has no fraction (such as the 0
				// placeholder), only a higher score replaces the stored one.
				if (newIndex == storedIndex || storedIndex == 0)
				{
					if (m_levelScore[level] < score)
					{
						m_levelScore[level] = score;
						Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
							.SetState(m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.LEVEL_SCORE + m_separator + level, score);
					}
				}
				else
				{
					List<LevelModel> lvls = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(level, chapter, ProgresType.HiddenObject)
						.GetSubLevels(Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType);
					// Rounding absorbs float error: 85.2 minus 85 is about 0.2000008, which times
					// 10 rounds to sub-level 2.
					int allStoredScores = lvls.Find(el => el.IndexBonuseLevel == Mathf.RoundToInt(storedIndex * 10)).TotalScore;
					int allNewScore = lvls.Find(el => el.IndexBonuseLevel == Mathf.RoundToInt(newIndex * 10)).TotalScore;
					// Stars come from comparing the score with the sub-level's TotalScore times
					// each GlobalConst factor: above the three-star product gives 3, above the
					// two-star product gives 2, and anything else gives 1.
					int storedStars = allStoredScores * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR < m_levelScore[level] ? 3 :
						allStoredScores * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR < m_levelScore[level] ? 2 : 1;

					int newstars = allNewScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR < score ? 3 :
						allNewScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR < score ? 2 : 1;

					// A different sub-level replaces the stored one only when it earns strictly
					// more stars, even if its raw score is lower.
					if (newstars > storedStars)
					{
						m_levelScore[level] = score;
						Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
					.SetState(m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.LEVEL_SCORE + m_separator + level, score);
					}
				}
			}
			else if (m_levelScore[level] < score)
			{
				m_levelScore[level] = score;
				Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
					.SetState(m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.LEVEL_SCORE + m_separator + level, score);
			}

		}

		/// <summary>
		/// Spends stars on mirror fragments and saves the remainder through SetStars. Until the
		/// tutorial-step key formed from TUTORIAL_STEP_NUMBER and 13 exists, it buys at most one
		/// fragment, and only when there is at least one star. Afterwards it buys as many as fit:
		/// 14 stars in chapter 3 buy 14 / 4 = 3 fragments and leave 2.
		/// </summary>
		public void ByFragment()
		{
			int countFragment = 0;

			if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey
				(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 13))
			{
				countFragment = m_starCount > 0 ? 1 : 0;
			}
			else
			{
				countFragment = m_starCount / PriceFragmentMirror;
			}
			// The cost uses PriceFragmentMirror, which depends on the chapter, as does the count
			// above.
			m_starCount = m_starCount - PriceFragmentMirror * countFragment;
			SetStars(m_starCount);
		}

		/// <summary>
		/// Writes only the game-state key for that chapter, which is the same key GetMirrorFragment
		/// reads.
		/// </summary>
		public void SetChapterFragment(int chapter, int fragments)
		{
			Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst
					 .CHAPTER_FRAGMENT_ACTIVATE + m_separator + chapter, fragments);
		}

		public void SetChapter(int chapter)
		{
			// The chapter only moves forward; a lower or equal chapter is ignored and not written.
			if (m_currentChapter < chapter)
			{
				m_currentChapter = chapter;
				Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
					.SetState(m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst
						.CURRENT_CHAPTER, m_currentChapter);
			}
		}

		public int GetCurrentChapter()
		{
			return m_currentChapter;
		}

		/// <summary>
		/// Returns 0 for the next unplayed level (an index equal to the score count), -1 for any
		/// level further ahead, and the stored score otherwise. A negative level reaches the list
		/// indexer, which throws ArgumentOutOfRangeException.
		/// </summary>
		public float GetScore(int level)
		{
			if (level == m_levelScore.Count)
			{
				return 0;
			}

			if (level > m_levelScore.Count)
			{
				return -1;
			}
			return m_levelScore[level];
		}

		/// <summary>
		/// Reads the store on each call instead of the list loaded in the constructor, so it
		/// reflects SetChapterFragment writes at once.
		/// </summary>
		public int GetMirrorFragment(int chapter)
		{
			return Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
				.GetStateIntValue(m_key + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst
				.CHAPTER_FRAGMENT_ACTIVATE + m_separator + chapter);
		}

		public int GetLevelCountComplite()
		{
			return m_levelCountComplete;
		}
	}
}
