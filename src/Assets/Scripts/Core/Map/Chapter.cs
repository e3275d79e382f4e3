/*
 * Sets up one chapter of the level map: it scales the map for narrow aspect ratios, picks a
 * background by the player's progress type, gives each level element its 1-based number and then
 * decides which single tutorial step, if any, to raise. The tutorial choice reads game state keys
 * formed from a step-number prefix plus the step number, so a step is raised again on each map
 * load until its key exists in the game state.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
namespace Assets.Scripts.Core.Map
{
    public class Chapter : MonoBehaviour
    {
        [SerializeField]
        private List<MapElement> m_levelsObj;

        [SerializeField]
        private SpriteRenderer m_backGraund;

        [SerializeField]
        private bool isTutorial;

        [SerializeField]
        private List<Sprite> m_becgraunds;

        [SerializeField]
        private GameObject m_mainObject;

        public void Initialize(bool isActiveAfterPuzzle = false)
        {
            // Aspect ratios of 1.6 or less get the map content scaled to 70 percent in x and y,
            // with z left at 1.
            if(ApplicationContainer.Instance.AspectRatio <= 1.6f)
            {
                m_mainObject.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
            }
            // Level numbers start at 1 and follow the order of m_levelsObj, so reordering that
            // list renumbers the levels.
            var levelCount = 1;
            // The numeric value of the progress type indexes the backgrounds, so the list needs an
            // entry for each value.
            m_backGraund.sprite = m_becgraunds[(int)ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType];
            foreach (var map in m_levelsObj)
            {
                map.Initialize(levelCount.ToString(), isActiveAfterPuzzle);
                levelCount++;
            }

            InitEvents();
            ShowTutorial();
        }

        public void OnClick()
        {
            Debug.Log("Test");
        }

        private void InitEvents()
        {
        }

        private void UnInitEvent()
        {
        }

        /// <summary>
        /// Tests the steps in a fixed order and raises at most one, the first whose condition
        /// holds. Step 2 points an arrow at the first level; the others carry no objects, so
        /// Tutorial only sets up its panel. Steps 20 and 1 share the condition of exactly two
        /// completed levels, so step 1 is raised only once step 20's key exists.
        /// </summary>
        private void ShowTutorial()
        {
            if(!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 2))
            {
                // Only the first level is highlighted; with IsArrow set and no indexes the
                // controller uses the arrow overload, and Z 200 shifts the level 200 units along
                // -z while shown.
                var obj = new GameObject[] {m_levelsObj[0].gameObject};
                var tutorialData = new TutorialData
                {
                    objects = obj,
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}_{1}", 2, "HO"))},
                    Z = 200,
                    Step = 2,
                    IsArrow = true,
                };

                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete()== 1 && 
                    !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 4))
            {
                // Steps 2 and 4 use translation keys with an HO suffix, such as
                // Tutorial/Tutorial_step_4_HO, while the later steps use keys like
                // Tutorial/Tutorial_step_20 without it.
                var tutorialData = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}_{1}", 4, "HO")) },
                    Z = 9,
                    Step = 4,
                };

                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() == 2 &&
                   !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 20))
            {
                var tutorialData = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 20)) },
                    Z = 9,
                    Step = 20,
                };

                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() == 2 &&
                   !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 1))
            {
                var tutorialData = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 1)) },
                    Z = 9,
                    Step = 1,
                };

                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + "_" + ApplicationContainer.Instance.GlobalConst.HISTORY_END + 0 )&&
                   !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 32))
            {
                // Reached when the game state holds the key made of the current progress type, an
                // underscore, the history-end constant and 0, and step 32 has not yet been
                // recorded.
                var tutorialData = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 32)) },
                    Z = 9,
                    Step = 32,
                };

                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 29))
            {
                // Last branch: step 29 is raised whenever its key is missing and no earlier branch
                // matched, whatever the number of completed levels.
                var tutorialData = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 29)) },
                    Z = 9,
                    Step = 29,
                };

                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
            }


        }
        private void OnDestroy()
        {
            UnInitEvent();
        }

        /// <summary>
        /// Editor context-menu action that asks each level element to reposition its stars.
        /// </summary>
        [ContextMenu("Set Stars Position")]
        private void SetStarsParentPosition()
        {
            foreach(var level in m_levelsObj)
            {
                level.SetStarsParentPosition();
            }
        }

    }
}
