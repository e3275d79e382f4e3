/*
 * UI event handlers that play named sounds through the application-wide audio controller. The
 * hover handlers that take a control return silently on null. They forward to the plain hover
 * handler only for a toggle that is off or a button that is interactable. The other handlers each
 * play one fixed clip. Every method is public and takes at most one UI argument, which fits
 * handlers assigned to Button or Toggle events in the inspector.
 */
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.System.Tools
{
    public class SoundPatterns : MonoBehaviour
    {
        /// <summary>
        /// Воспроизводит звук при наведении игрока на тогл (если тот выключен)
        /// </summary>
        /// <param name="toggle"></param>
        public void OnButtonMouseEnter(Toggle toggle)
        {
            if (toggle == null)
                return;
            // Only an unchecked toggle plays the hover sound; hovering over one that is already on
            // stays silent.
            if (!toggle.isOn)
                OnButtonMouseEnter();
        }

        /// <summary>
        /// Воспроизводит звук при наведении игрока на кнопку (если та активна)
        /// </summary>
        /// <param name="btn"></param>
        public void OnButtonMouseEnter(Button btn)
        {
            if (btn == null)
                return;
            // A disabled button gives no hover sound.
            if (btn.interactable)
                OnButtonMouseEnter();
        }

        /// <summary>
        /// Воспроизводит звук при наведении игрока на кнопку
        /// </summary>
        public void OnButtonMouseEnter()
        {
            // Each string in this class is passed unchanged to PlaySound as the name of the sound
            // to play.
            ApplicationContainer.Instance.AudioController.PlaySound("btn_enter_sound");
        }

        /// <summary>
        /// Воспроизводит звук при нажатии на кнопку
        /// </summary>
        public void OnButtonMouseClick()
        {
            ApplicationContainer.Instance.AudioController.PlaySound("btn_click_sound");
        }

        /// <summary>
        /// Воспроизводит звук при нажатии на кнопку-"птичку"
        /// </summary>
        public void PlayBtnCheck()
        {
            ApplicationContainer.Instance.AudioController.PlaySound("btn_check");
        }

        public void PlayMenuButtonClick()
        {
            ApplicationContainer.Instance.AudioController.PlaySound("main_manu_click");
        }

        public void PlayExitToMenuClick()
        {
            ApplicationContainer.Instance.AudioController.PlaySound("exit_to_menu_click");
        }

        public void PlayCheckBoxClick()
        {
            ApplicationContainer.Instance.AudioController.PlaySound("check_box_click");
        }

        public void PlayOpenNote()
        {
            ApplicationContainer.Instance.AudioController.PlaySound("open_note");
        }

        public void PlayIngameMenuPress()
        {
            ApplicationContainer.Instance.AudioController.PlaySound("ingame_manu_press");
        }

        public void PlayMirrorBuy()
        {
            ApplicationContainer.Instance.AudioController.PlaySound("mirror/Mirror Buy");
        }

        public void PlayStarOver(Button btn)
        {
            if (btn == null)
                return;

            // Follows the same interactable check as the button hover handler but plays a
            // different clip.
            if (btn.interactable)
            {
                ApplicationContainer.Instance.AudioController.PlaySound("starbuild/star_point");
            }
        }

        public void PlayStarClick()
        {
            ApplicationContainer.Instance.AudioController.PlaySound("starbuild/star_click");
        }

        public void PlayStarBuyButtonOver()
        {
            ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Book/Open_Book");
        }
    }
}
