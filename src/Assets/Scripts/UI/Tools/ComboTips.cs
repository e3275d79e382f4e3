/*
 * Displays a tip message: Initialize writes the given string straight into the serialized Text
 * label, replacing any earlier text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tools
{
    public class ComboTips : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private Text m_textValue;
        
        #endregion

        #region Public methods

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="message"></param>
        public void Initialize(string message)
        {
            m_textValue.text = message;
        }

        #endregion
    }
}
