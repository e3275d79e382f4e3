/*
 * A message window with an optional header and one confirm button. Initialize stores the callback
 * and fills whichever text fields are assigned. OnButtonClick runs the callback and asks the event
 * holder to close the window, and Close hides it through the base class and then destroys it.
 */
using System;
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.MessageWindow
{
    public class MessageWindow : ObjectWindow
    {
        [SerializeField]
        private Text m_header;
        [SerializeField]
        private Text m_message;

        private Action m_onOk;
        #region Mono methods

        #endregion

        #region Public methods

        public void Initialize(string header, string message, Action onOk)
        {
            m_onOk = onOk;
            base.Initialize(header, onOk);
            if (m_header != null)
            {
                m_header.text = header;
            }
            if (m_message != null)
            {
                m_message.text = message;
            }
        }

        /// <summary>
        /// Sets only the message; the header text stays whatever the prefab holds.
        /// </summary>
        public void Initialize(string message, Action onOk)
        {
            m_onOk = onOk;
            
            if (m_message != null)
            {
                m_message.text = message;
            }
        }

        public void OnButtonClick()
        {
            if (m_onOk != null)
            {
                m_onOk();
            }

            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
        }

        public override void Close()
        {
            base.Close();
            UnityEngine.Object.Destroy(gameObject);
        }
        #endregion

        #region Private methods

        #endregion
    }
}
