/*
 * Fills a chapter's grid of level buttons from the chapter's level list and drives the chapter
 * tutorial steps 150, 161 and 162. Initialize gives each ChapterElement its level number, display
 * position and star colour pattern, hides unused slots and, when the step 150 key is missing,
 * starts that step. ShowTutorial raises the tutorialIsActive flag that the elements read, and the
 * close button hands off to step 162 once step 161 is done. Closing the window destroys its
 * GameObject.
 */
using System.Collections.Generic;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.UI.Tools;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.UI.Window.ChapterWindow
{
    class ChapterWindow : ObjectWindow
    {
        [SerializeField]
        private List<ChapterElement> m_levelsObj;
        [SerializeField]
        private Button m_closeButton;
        [SerializeField]
        private GameObject m_tutorTextPanel;
        
        [SerializeField]
        private Transform m_tutorBlackPanel;
        
        [SerializeField]
        private Text m_tutorText;

        [SerializeField]
        private GameObject m_tutorialArrowPrefab;
        private string m_blockId;
        
        private TutorialArrow m_tutorialArrowObject;

        /// <summary>
        /// Read by ChapterElement.OnClick to suppress blocked-level tips; this class only ever sets
        /// it to true.
        /// </summary>
        public bool tutorialIsActive = false;

        public string BlockId
        {
            get { return m_blockId; }
            set { m_blockId = value; }
        }

        public void Initialize(string chapterId)
        {
            m_blockId = chapterId;
            
            // Both arrays are passed by reference and shared by every element that receives them.
            // Regular levels get a purple third star, and levels of type "bonuse" get all yellow
            // stars.
            bool[] starColorPurple = new bool[3] { false, false, true };
            bool[] starColorYellow = new bool[3] { true, true, true };
            List<LevelModel> levelList = new List<LevelModel>();
            levelList = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelMapHub(m_blockId);
            
            // Slots beyond the end of the level list are hidden. Display numbers start at 1, so
            // slot 0 shows 1.
            for (int i = 0; i < m_levelsObj.Count; i++)
            {
                if (i < levelList.Count)
                {
                    if (levelList[i].Type == "bonuse")
                    {
                        m_levelsObj[i].Initialize(levelList[i].LevelNumber, i + 1, BlockId, this, starColorYellow);
                    }
                    else
                    {
                        m_levelsObj[i].Initialize(levelList[i].LevelNumber, i + 1, BlockId, this, starColorPurple);
                    }
                }
                else
                {
                    m_levelsObj[i].gameObject.SetActive(false);
                }                
            }

            InitEvents();

            // Closes any running step first, then shows step 150 once; ShowTutorial writes the
            // step's key, so later openings skip it.
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 150))
            {
                ApplicationContainer.Instance.EventHolder.OnCloseStep();
                ShowTutorial(150);
            }
        }

        public void OnClick()
        {
        }

        public void OnCloseButtonClick()
        {
            
            // Step 162 runs only after 161 has been recorded and before 162 has been; the tutorial
            // event is raised before the window closes, and the 162 key is not written here.
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 161) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 162))
            {
                var step = 162;
                Debug.Log("call step " + step);
                var dataText = new List<string>()
                {
                    LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", step))
                };
                
                var tutorialData = new TutorialData()
                {
                    Texts = dataText,
                    NeedOkBtn = false,
                    Step = step,
                    IsHidPanel = true
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
                ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
                return;
            }
            else
            {
                ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
            }
        }

        private void InitEvents()
        {
        }

        private void UnInitEvent()
        {
        }

        /// <summary>
        /// The window is destroyed on close, so each opening needs a new instance and a new call to
        /// Initialize.
        /// </summary>
        public override void Close()
        {
            base.Close();
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            UnInitEvent();
        }

        /// <summary>
        /// Any step other than 150 or 161 only sets tutorialIsActive.
        /// </summary>
        public void ShowTutorial(int step)
        {
            tutorialIsActive = true;
            if (step == 150)
            {
                m_tutorTextPanel.gameObject.SetActive(true);
                m_tutorBlackPanel.gameObject.SetActive(true);

                // The completed-level count also serves as the slot index of the next level: with
                // 2 levels completed, slot 2 is lifted into the black panel and the text shows 3.
                // The count must be below m_levelsObj.Count.
                var currentLevelStep = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete();
                
                m_levelsObj[currentLevelStep].transform.parent = m_tutorBlackPanel.transform;
                m_levelsObj[currentLevelStep].transform.SetAsLastSibling();
                m_tutorText.text = string.Format(LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", step)), currentLevelStep + 1);
                // Both keys 149 and 150 are recorded here, at the moment the step is shown.
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                    ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 149, 1);
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                    ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 150, 1);
            }
            else if (step == 161)
            {
                // Setup for step 161 is deferred through TransformAnimation.WaitFor with 1f, so
                // the key is written inside the callback, not when ShowTutorial returns.
                StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(1f, () =>
                {
                    m_tutorTextPanel.gameObject.SetActive(true);
                    m_tutorText.text = LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", step));
                    // The arrow is parented to the close button, offset 300 units to its left, and
                    // its animator's isPlayRight bool is set.
                    m_tutorialArrowObject = Instantiate(m_tutorialArrowPrefab, m_closeButton.transform).GetComponent<TutorialArrow>();
                    m_tutorialArrowObject.transform.localPosition = new Vector3(-300.0f, 0, 0);
                    m_tutorialArrowObject.TutorialArrowAnimator.SetBool("isPlayRight", true);
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                        ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 161, 1);
                }));
            }
        }
    }
}
