/*
 * Holds references to the parts of one star-building list item: icon, progress bar and its image,
 * star button and its text, task text, an end-position object and a list of progress-bar overlays.
 * Each is exposed through a read-write property, and the component has no logic of its own.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.BuyWindow
{
    public class StarBuildingItem : MonoBehaviour
    {
        [SerializeField]
        private Image m_itemIcon;
        [SerializeField]
        private GameObject m_itemProgressBar;
        [SerializeField]
        private Image m_progressBarImage;
        [SerializeField]
        private Button m_itemStarButton;
        [SerializeField]
        private Text m_textStarButton;
        [SerializeField]
        private Text m_itemTaskText;
        [SerializeField]
        private GameObject m_starEndPos;
        /// <summary>
        /// Overlay objects for the progress bar, filled in the inspector.
        /// </summary>
        [SerializeField]
        private List<GameObject> m_progressBarOver;

        /// <summary>
        /// The setters let other code swap any reference assigned in the inspector at runtime;
        /// nothing here checks the new value.
        /// </summary>
        public Image ItemIcon
        {
            get
            {
                return m_itemIcon;
            }

            set
            {
                m_itemIcon = value;
            }
        }

        public GameObject ItemProgressBar
        {
            get
            {
                return m_itemProgressBar;
            }

            set
            {
                m_itemProgressBar = value;
            }
        }

        public Image ProgressBarImage
        {
            get
            {
                return m_progressBarImage;
            }

            set
            {
                m_progressBarImage = value;
            }
        }

        public Button ItemStarButton
        {
            get
            {
                return m_itemStarButton;
            }
            set
            {
                m_itemStarButton = value;
            }
        }

        public Text TextStarButton
        {
            get
            {
                return m_textStarButton;
            }
            set
            {
                m_textStarButton = value;
            }
        }

        public Text ItemTaskText
        {
            get
            {
                return m_itemTaskText;
            }

            set
            {
                m_itemTaskText = value;
            }
        }

        /// <summary>
        /// The getter hands out the component's own list, so callers that add or remove entries
        /// change it directly; the setter replaces the whole list.
        /// </summary>
        public List<GameObject> ProgressBarOver
        {
            get
            {
                return m_progressBarOver;
            }
            set
            {
                m_progressBarOver = value;
            }
        }

        public GameObject StarEndPos
        {
            get
            {
                return m_starEndPos;
            }

            set
            {
                m_starEndPos = value;
            }
        }
    }
}
