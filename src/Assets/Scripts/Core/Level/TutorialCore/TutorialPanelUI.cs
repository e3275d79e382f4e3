/*
 * Drives the on-screen tutorial text panel: Initialize picks one of three layouts (top, bottom, or
 * a large panel with text and image), fills in the first text and avatar, and turns on only the
 * requested arrows. OnButtonClick steps through the text list and, after the last text, calls the
 * finish callback given to Initialize. In dialog mode the avatar alternates between two sprites
 * from one text to the next. The panel is removed only through ClosePanel.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Level.TutorialCore
{
    public class TutorialPanelUI : MonoBehaviour
    {
        [SerializeField]
        private Image m_avatarTop;
        [SerializeField]
        private Image m_avatarBottom;
        [SerializeField]
        private List<Sprite> m_avatars;
        [SerializeField]
        private GameObject m_panel;
        [SerializeField]
        private GameObject m_topPanel;
        [SerializeField]
        private GameObject m_bottomPanel;
        [SerializeField]
        private GameObject m_bigPanel;
        [SerializeField]
        private Text m_textTop;
        [SerializeField]
        private Text m_textBottom;
        [SerializeField]
        private TextMeshProUGUI m_textBig;
        [SerializeField]
        private Image m_imageBig;
        [SerializeField]
        private List<GameObject> m_arrows;

        [SerializeField]
        private Button m_buttonTop;

        [SerializeField]
        private Button m_buttonBottom;

        [SerializeField]
        private SpriteContainer m_tutorImages;

        /// <summary>
        /// Position in m_texts of the text on screen; starts at 0 and only grows.
        /// </summary>
        private int m_indexText;
        private List<string> m_texts;
        private Action m_onFinish;
        private bool m_isDialog;
        /// <summary>
        /// Remembers which small panel Initialize chose, so OnButtonClick updates the matching text
        /// and avatar; the big layout leaves it false.
        /// </summary>
        private bool m_isTop;

        /// <summary>
        /// texts must hold at least one entry for every layout, since the first text is shown at
        /// once. isHidPanel can only hide the backdrop here; false leaves it as it was.
        /// </summary>
        public void Initialize(
            ShowTutorialWindow type,
            List<string> texts, 
            Action onFinish,
            bool isHidPanel = false,
            int[] arrowIndexes = null,
            bool needOkBtn =false,
            bool isDialog = false,
            int indexAvatar = -1,
            string imageKey = null)
        {
            m_indexText = 0;
            m_texts = texts;
            m_onFinish = onFinish;
            m_isDialog = isDialog;
            if(isHidPanel)
            {
                m_panel.SetActive(false);
            }

            switch (type)
            {
                case ShowTutorialWindow.Top:
                    m_isTop = true;
                    if (m_isDialog)
                    {
                        // Dialog avatars alternate by text index: even indexes, this first one
                        // included, use m_avatars[1] and odd ones use m_avatars[0].
                        m_avatarTop.sprite = m_indexText % 2 == 0 ? m_avatars[1] : m_avatars[0];
                        m_textTop.text = m_texts[m_indexText];
                    }
                    else
                    {
                        // Without an explicit avatar index, the numeric value of the current
                        // progress type picks the avatar, so m_avatars needs an entry for each
                        // value used.
                        int index = indexAvatar < 0 ? (int)ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType : indexAvatar;
                        m_avatarTop.sprite = m_avatars[index];
                        m_textTop.text = m_texts[m_indexText];
                    }
                    m_bottomPanel.SetActive(false);
                    m_topPanel.SetActive(true);
                    m_bigPanel.SetActive(false);
                    // With one text and no OK button requested there is nothing to click through,
                    // so the button is hidden; with two or more texts it stays so the player can
                    // advance.
                    if (texts.Count <= 1 && !needOkBtn)
                    {
                        m_buttonTop.gameObject.SetActive(false);
                    }
                    break;
                case ShowTutorialWindow.Bottom:
                    m_isTop = false;
                    if (m_isDialog)
                    {
                        m_avatarBottom.sprite = m_indexText % 2 == 0 ? m_avatars[1] : m_avatars[0];
                        m_textBottom.text = m_texts[m_indexText];
                    }
                    else
                    {
                        int index = indexAvatar < 0 ? (int)ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType : indexAvatar;
                        m_avatarBottom.sprite = m_avatars[index];
                        m_textBottom.text = m_texts[m_indexText];
                    }
                    m_topPanel.SetActive(false);
                    m_bottomPanel.SetActive(true);
                    m_bigPanel.SetActive(false);
                    if (texts.Count <= 1 && !needOkBtn)
                    {
                        m_buttonBottom.gameObject.SetActive(false);
                    }
                    break;
                case ShowTutorialWindow.Big:
                    m_isTop = false;
                    m_topPanel.SetActive(false);
                    m_bottomPanel.SetActive(false);
                    m_bigPanel.SetActive(true);
                    m_textBig.text = texts[0];
                    // The sprite container is initialized before the key lookup; with no key the
                    // image keeps whatever sprite it already had.
                    m_tutorImages.Initialize();
                    if(imageKey != null)
                    {
                        m_imageBig.sprite = m_tutorImages[imageKey];
                    }
                    break;
                default:
                    break;
            }

            // All arrows are switched off first so only the indexes passed in this call end up
            // visible; each index must be a valid position in m_arrows.
            for (int i = 0; i < m_arrows.Count; i++)
            {
                m_arrows[i].SetActive(false);
            }

            if(arrowIndexes !=null)
            {
                foreach(int index in arrowIndexes)
                {
                    m_arrows[index].SetActive(true);
                }
            }
        }

        public void ClosePanel()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Advances to the next text. With three texts, the first two clicks show texts 1 and 2,
        /// and the third makes the index 3, equal to the count, so onFinish runs instead; each
        /// further click runs it again. The panel itself stays until ClosePanel is called.
        /// </summary>
        public void OnButtonClick()
        {
            m_indexText++;
            if (m_indexText >= m_texts.Count)
            {
                if (m_onFinish != null)
                {
                    m_onFinish();
                }
            }
            else
            {
                if(m_isDialog)
                {
                    if(m_isTop)
                    {
                        m_avatarTop.sprite = m_indexText % 2 == 0 ? m_avatars[1] : m_avatars[0];
                        m_textTop.text = m_texts[m_indexText];
                    }
                    else
                    {
                        m_avatarBottom.sprite = m_indexText % 2 == 0 ? m_avatars[1] : m_avatars[0];
                        m_textBottom.text = m_texts[m_indexText];
                    }
                    
                }
                else
                {
                    if (m_isTop)
                    {
                        m_textTop.text = m_texts[m_indexText];
                    }
                    else
                    {
                        m_textBottom.text = m_texts[m_indexText];
                    }
                }
            }
        }
    }
}
