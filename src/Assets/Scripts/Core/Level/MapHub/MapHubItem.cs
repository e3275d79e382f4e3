/*
 * Drives one chapter pin on the map hub, taking its sprite, star counter, hint arrow and hover
 * animation from saved game state and the chapter's level scores. Initialize works out the lock
 * state and one of four base sprite states. OnEnable refreshes the hover animation and star text,
 * and the mouse callbacks switch between a base sprite and the one after it. Clicking an unlocked
 * pin marks it checked and raises the chapter window event with the block id, while a locked pin
 * shows a blocked tip instead.
 */
using System.Collections.Generic;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using I2.Loc;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MapHub
{
    public class MapHubItem: MonoBehaviour 
    {
        [SerializeField] private string m_pinId;
        [SerializeField] private string m_blockId;
        /// <summary>
        /// Indexed by m_chapterState (0, 2, 4 or 6) and by that value plus one on hover, so the
        /// list needs at least eight sprites.
        /// </summary>
        [SerializeField] private List<Sprite> m_buttonsStates;
        [SerializeField] private SpriteRenderer m_spriteRender;
        [SerializeField] private GameObject m_arrow;
        [SerializeField] private Transform m_focusPoint;
        [SerializeField] private Animator m_hoverAnim;
        [SerializeField] private TextMeshPro m_starCounter;
        
        private bool m_hover;
        /// <summary>
        /// Only ever set to an even value, so state plus one is the matching hover sprite.
        /// </summary>
        private int m_chapterState;
        /// <summary>
        /// Set only in Initialize, so OnClick treats the pin as locked until Initialize has run.
        /// </summary>
        private bool m_unlocked;
        
        public string MapPinId => m_pinId;
        public string LevelBlockId => m_blockId;
        /// <summary>
        /// Falls back to the pin's own position when no focus transform is assigned.
        /// </summary>
        public Vector3 FocusPoint
        {
	        get
	        {
		        if (m_focusPoint != null)
		        {
			        return m_focusPoint.position;
		        }
		        else
		        {
			        return transform.position;
		        }
	        }
        }
        public void Initialize ()
        {
            // The pin whose id matches the saved last-visited pin plays its hover animation. Every
            // other pin has its animator reset by Rebind.
            m_hover = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateStringValue(ApplicationContainer.Instance.GlobalConst.LAST_MAP_PIN) == MapPinId;
            if (m_hover)
            {
                m_hoverAnim.SetBool("Play",m_hover);
            }
            else
            {
                m_hoverAnim.Rebind();
            }
            
            // Only a stored value of exactly 1 unlocks the pin. Any other value, including 0,
            // leaves it locked.
            m_unlocked =
	            ApplicationContainer.Instance.DataBaseHolder.GameState
		            .GetStateIntValue(string.Format(ApplicationContainer.Instance.GlobalConst.MAP_PIN_UNLOCKED, MapPinId)) == 1;
            
			if (!m_unlocked)
			{
				m_chapterState = 0;
				m_spriteRender.sprite = m_buttonsStates[m_chapterState];
				m_starCounter.gameObject.SetActive(false);
				m_arrow.SetActive(false);
				return;
			}
			m_starCounter.gameObject.SetActive(true);
			// The arrow stays visible until OnClick sets the checked flag to 1.
			m_arrow.SetActive(ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(string.Format(ApplicationContainer.Instance.GlobalConst.MAP_PIN_CHECKED, m_pinId)) == 0);
			
			List<LevelModel> chapter = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelMapHub(LevelBlockId);
			int earnedStars, totalStars;
			CountStar(chapter, out earnedStars, out totalStars);
			m_starCounter.gameObject.SetActive(true);
			m_starCounter.text = string.Format($"{earnedStars}/{totalStars}");
			// Reads the second-to-last level of the chapter, so the chapter needs at least two
			// levels. The score must be strictly above the three-star fraction of that level's
			// total.
			int maxLevelScore = chapter[chapter.Count - 2].TotalScore;
			float lastScore = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetScore(chapter[chapter.Count - 2].LevelNumber);
			// Above the threshold, the state is 6 when all stars are earned and 4 when some are
			// missing. At or below it, the state is 2.
			if (lastScore > maxLevelScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR)
			{
				if (earnedStars < totalStars)
				{
					m_chapterState = 4;
					m_spriteRender.sprite = m_buttonsStates[m_chapterState];
					return;
				}
				m_chapterState = 6;
				m_spriteRender.sprite = m_buttonsStates[m_chapterState];
				return;
			}
			m_chapterState = 2;
			m_spriteRender.sprite = m_buttonsStates[m_chapterState];
        }

        private void RecalculateStars()
        {
			List<LevelModel> chapter = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelMapHub(LevelBlockId);
			int earnedStars, totalStars;
			CountStar(chapter, out earnedStars, out totalStars);
			m_starCounter.gameObject.SetActive(true);
			m_starCounter.text = $"{earnedStars}/{totalStars}";
        }

		#region STAR
		/// <summary>
		/// Each level adds 3 to the total. A level earns the highest tier its score reaches,
		/// checked from three stars down to one, and a zero score earns nothing.
		/// </summary>
		private void CountStar(List<LevelModel> levels, out int earned, out int total)
		{
			total = levels.Count*3;
			earned = 0;
			foreach (var level in levels)
			{
				float score = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetScore(level.LevelNumber);
				int levelTotalScore;
				if (level.SubLevels.Count == 0 || score <= 0)
				{
					levelTotalScore = level.TotalScore;
				}else
				{
					// For levels with sublevels, the first decimal digit of the score picks the
					// sublevel. For example, a score of 1500.2 gives round(0.2 × 10) − 1 = 1, so
					// SubLevels[1].TotalScore becomes the reference.
					int arrayPart = Mathf.RoundToInt((score - (int)score) * 10f)-1;
					levelTotalScore = level.SubLevels[arrayPart].TotalScore;
				}
				
				if (score == 0)
				{
					continue;
				}
				if (score >= levelTotalScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR)
				{
					earned += 3;
					continue;
				}
				if (score >= levelTotalScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR)
				{
					earned += 2;
					continue;
				}
				if (score >= levelTotalScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_ONE_STAR)
				{
					earned += 1;
				}
			}
		}
		#endregion
		
        #region MONO_METHODS
		/// <summary>
		/// Unity runs this each time the pin goes from inactive to active. It always shows the star
		/// counter, which Initialize hides afterwards for a locked pin.
		/// </summary>
		public void OnEnable()
		{
			m_hover = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateStringValue(ApplicationContainer.Instance.GlobalConst.LAST_MAP_PIN) == MapPinId;
			if (m_hover)
			{
				m_hoverAnim.SetBool("Play",m_hover);
			}
			else
			{
				m_hoverAnim.Rebind();
			}
			RecalculateStars();
		}
		/// <summary>
		/// Setting the checked flag here is what later keeps the arrow hidden and lets
		/// FocusOnNewPin skip this pin.
		/// </summary>
		public void OnClick()
		{
			if (m_unlocked)
			{
				ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format(ApplicationContainer.Instance.GlobalConst.MAP_PIN_CHECKED, m_pinId), 1);
				m_arrow.SetActive(false);
				ApplicationContainer.Instance.EventHolder.OnShowMapHubChapterWindow(m_blockId);
				return;
			}
			ApplicationContainer.Instance.UIController.ShowTips(LocalizationManager.GetTranslation("common/level_blocked_by_chapter"), null);
		}

		/// <summary>
		/// Unity calls these mouse callbacks when the pointer enters or leaves the pin's collider.
		/// While hovered, the pin shows the sprite after its current base state.
		/// </summary>
		public void OnMouseEnter()
		{
            m_spriteRender.sprite = m_buttonsStates[m_chapterState + 1];
		}
		public void OnMouseExit()
		{
            m_spriteRender.sprite = m_buttonsStates[m_chapterState];
		}
        #endregion
    }
}
