/*
 * A mode button on the level preview. LevelPreviewWindow.SetData fills its help text, sublevel
 * index, target text field and owning window, and a click pushes those into the window.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.LevelPreviewWindow
{
    public class LevelPreviewMode : MonoBehaviour
    {

        private int m_bonuselevelNumber;
        private string m_levelModeHelp = string.Empty;
        private Text m_helpTextObject;
        private LevelPreviewWindow levelPreviewWindow;

        public int BonuseLevelNumber
        {
            get
            {
                return m_bonuselevelNumber;
            }

            set
            {
                m_bonuselevelNumber = value;
            }
        }

        public string LevelModeHelp
        {
            get
            {
                return m_levelModeHelp;
            }

            set
            {
                m_levelModeHelp = value;
            }
        }

        public Text HelpTextObject
        {
            get
            {
                return m_helpTextObject;
            }

            set
            {
                m_helpTextObject = value;
            }
        }

        public LevelPreviewWindow LevelPreviewWindow
        {
            get
            {
                return levelPreviewWindow;
            }

            set
            {
                levelPreviewWindow = value;
            }
        }

        /// <summary>
        /// All four properties must be set first. Copies the help into the shared text field and
        /// records this button's sublevel index as the window's choice. It then reveals the OK
        /// button, which the bonus layout keeps hidden until a mode is picked.
        /// </summary>
        public void ModeButtonClick()
        {
            HelpTextObject.text = m_levelModeHelp;
            LevelPreviewWindow.BonuseLevelNumber = m_bonuselevelNumber;
            LevelPreviewWindow.OkButton.gameObject.SetActive(true);
        }
    }
}
