/*
 * Window with two mode panels, one for hidden-object play and one for M3, both hidden when it
 * initializes. OnHOBackClick and OnM3BackClick each show one panel and hide the other.
 * Pointer-enter plays a button sound through the audio controller.
 */
namespace Assets.Scripts.UI.Window.GameModeSelect
{
    using I2.Loc;
    using TMPro;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    using Assets.Scripts.System.Application;
    using Assets.Scripts.System.Tools;

    class GameModeSelect : ObjectWindow
    {
        [SerializeField]
        private Button m_HO_Mode;
        [SerializeField]
        private Button m_M3_Mode;
        private byte m_isGameMode;

        public override void Initialize()
        {
            // Base initialization runs first, then both panels are hidden, so the window opens
            // with neither panel shown.
            base.Initialize();
            this.InitObject();
        }

        public void OnHOBackClick()
        {
            this.m_HO_Mode.gameObject.SetActive(true);
            this.m_M3_Mode.gameObject.SetActive(false);
        }

        public void OnM3BackClick()
        {
            this.m_M3_Mode.gameObject.SetActive(true);
            this.m_HO_Mode.gameObject.SetActive(false);
        }

        private void InitObject()
        {
            this.m_HO_Mode.gameObject.SetActive(false);
            this.m_M3_Mode.gameObject.SetActive(false);
        }

        public void OnMouseButtonEnter()
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("btn_enter_sound");
        }
    }
}
