/*
 * Lets the player pick one of two avatars, showing the chosen button with its pressed sprite and
 * the other with its idle sprite. OK sends the chosen index, sets the application's playing flag
 * and closes the window.
 */
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.GameModeSelect
{
    public class AvatarChoice : ObjectWindow
    {
        [SerializeField]
        private Button m_ok_btn;

        [SerializeField, Header("Male")]
        private Image m_maleButton;
        [SerializeField]
        private Sprite m_idleMale;
        [SerializeField]
        private Sprite m_presedMale;

        [SerializeField, Header("Female")]
        private Image m_femaleButton;
        [SerializeField]
        private Sprite m_idleFemale;
        [SerializeField]
        private Sprite m_presedFemale;

        /// <summary>
        /// Defaults to 0. OnAvatarClick is the only code here that activates the OK button. Indexes
        /// other than 0 and 1 are stored but leave both sprites unchanged.
        /// </summary>
        private int m_avatarIndex;

        public override void Initialize() { base.Initialize(); }

        public void OnAvatarClick(int index)
        {
            m_avatarIndex = index;
            m_ok_btn.gameObject.SetActive(true);
            if (index == 0)
            {
                m_femaleButton.sprite = m_presedFemale;
                m_maleButton.sprite = m_idleMale;
            }
            else if (index == 1)
            {
                m_maleButton.sprite = m_presedMale;
                m_femaleButton.sprite = m_idleFemale;
            }
        }

        public void OnOkButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetAvatarIndex(m_avatarIndex);
            Singleton<ApplicationContainer>.Instance.ApplicationController.IsPlaying = true;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
        }

        public void OnMouseButtonEnter()
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("btn_enter_sound");
        }
    }
}
