/*
 * Window that collects a new profile name. Each text edit strips every non-word character and
 * writes the cleaned text back into the input field; OK is enabled only for non-empty input. OK
 * passes the stored name to the add-profile event, and Cancel closes the window at once but is
 * disabled while no profile names exist. Close runs the optional callback given to Initialize and
 * then destroys the window's GameObject.
 */
namespace Assets.Scripts.UI.Window.CreateProfile
{
    using global::System;
    using global::System.Text.RegularExpressions;

    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;
    using Assets.Scripts.System.Application;

    public class CreateProfile : ObjectWindow
    {
        private string m_text;
        [SerializeField]
        private TMP_InputField m_inputField;
        [SerializeField]
        private Button m_buttonOk;
        [SerializeField]
        private Button m_buttonCancle;
        private Action m_onClose;

        public override void Initialize()
        {
            this.InitObject();
        }

        public void Initialize(Action onClose)
        {
            this.m_onClose = onClose;
            this.InitObject();
        }

        public void OnTextChange(string input)
        {
            // An empty input disables OK and returns early, so m_text keeps whatever value it held
            // before.
            if(input == string.Empty)
            {
                this.m_buttonOk.interactable = false;
                return;
            }

            this.m_buttonOk.interactable = true;
            // \w keeps letters, digits and underscores, so "Ann 1!" becomes "Ann1", and that
            // cleaned text replaces what the user typed.
            this.m_text = Regex.Replace(input, @"[^\w]", string.Empty);
            this.m_inputField.text = this.m_text;
        }

        public void OnButtonOkClick()
        {
            // The window closes only when the add-profile handler returns true, so a rejected name
            // leaves it open for another try.
            if(Singleton<ApplicationContainer>.Instance.EventHolder.OnAddNewProfile(this.m_text))
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
            }
        }

        public void OnButtonCancleClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
        }

        public void Clean()
        {
            this.m_inputField.text = string.Empty;
            this.m_text = null;
        }

        private void InitObject()
        {
            this.m_text = string.Empty;
            this.m_buttonOk.interactable = false;
            // With no saved profile names, Cancel is disabled, so the only way out of this window
            // is OK.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.ProfilesNames.Count == 0)
            {
                this.m_buttonCancle.interactable = false;
                return;
            }

            this.m_buttonCancle.interactable = true;
        }

        public override void Show()
        {
            base.Show();
            this.m_inputField.ActivateInputField();
        }

        public override void Close()
        {
            base.Close();
            if(this.m_onClose != null)
            {
                this.m_onClose();
            }

            Destroy(this.gameObject);
        }
    }
}
