/*
 * An info plate that slides in and out of view. Each Initialize overload first calls
 * InitialiseMain, which records the current position as the open spot and a point 5 units higher
 * as the closed spot. It then moves the plate to the closed spot and adds a Timer component. Show
 * slides it to the open spot and plays a sound, while Close adds DestroySelf to m_onClose and
 * slides it back up, passing m_onClose as the move's completion callback.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.NewTaskInfoWindow
{
    class NewTaskInfo : InfoWindow
    {
        [SerializeField]
        private Image m_taskImage;
        [SerializeField]
        private TextMeshProUGUI m_taskText;

        [SerializeField]
        SpriteContainer m_container;

        public void InitialiseMain()
        {
            if (m_container != null) m_container.Initialize();

            m_platePositionOpened = gameObject.transform.position;
            m_platePositionClosed = gameObject.transform.position + new Vector3(0, 5);

            gameObject.transform.position = m_platePositionClosed;

            m_timer = AddTimer();
        }

        public void Initialize(string text, Sprite image, float duration)
        {
            InitialiseMain();
            m_taskText.text = text;
            m_taskImage.sprite = image;
            m_showDuration = duration;
        }

        public void Initialize(string text, string imageKey, float duration)
        {
            InitialiseMain();
            m_taskText.text = text;
            // Looks the image up by key in m_container, which InitialiseMain has just initialized.
            m_taskImage.sprite = m_container[imageKey];
            m_showDuration = duration;
        }


        public override void Show()
        {
            base.Show();
            MoveOpen();

            ApplicationContainer.Instance.AudioController.PlaySound("TI_SOUND/Book/Open_Book");
        }

        public override void Close()
        {
            m_onClose += DestroySelf;
            MoveClose();
        }

        protected void MoveOpen()
        {
            SinusMoveTo(gameObject.transform, m_platePositionOpened, 1f);
        }

        protected void MoveClose()
        {
            SinusMoveTo(gameObject.transform, m_platePositionClosed, 1f, m_onClose);
        }
    }
}
