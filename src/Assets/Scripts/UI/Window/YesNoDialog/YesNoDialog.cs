using System;
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.YesNoDialog
{
    /// <summary>
    /// Question dialog: the yes and the no button each run their callback, then ask to be closed.
    /// UIController keeps the one instance and shows it again for the next question.
    /// </summary>
    public class YesNoDialog : ObjectWindow
    {
        [SerializeField]
        private Text m_message;

        private Action m_onYes;
        private Action m_onNo;

        #region Public methods

        public override void Initialize(string message, Action onYes, Action onNo)
        {
            m_onYes = onYes;
            m_onNo = onNo;

            if (m_message != null)
            {
                m_message.text = message;
            }
        }

        public void OnYesButtonClick()
        {
            if (m_onYes != null)
            {
                m_onYes();
            }

            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
        }

        public void OnNoButtonClick()
        {
            if (m_onNo != null)
            {
                m_onNo();
            }

            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
        }
        #endregion
    }
}
