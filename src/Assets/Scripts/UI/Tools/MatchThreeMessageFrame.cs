using System.Collections;
using Assets.Scripts.Core.Level;
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tools
{
    /// <summary>
    /// Анимированная рамка сообщения
    /// </summary>
    public class MatchThreeMessageFrame : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private Image m_avatar;

        [SerializeField]
        private Text m_message;

        private float m_time;

        #endregion

        #region Public methods

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="message"></param>
        /// <param name="onFinish"></param>
        /// <param name="lifeTime"></param>
        public void Initialize(string message, global::System.Action onFinish, float lifeTime)
        {
            m_time = lifeTime;
            m_message.text = message;
            // The coroutine stops if this object is disabled or destroyed before it ends.
            StartCoroutine(ShowMessageFrame(onFinish));
        }
        #endregion

        #region Private methods

        private IEnumerator ShowMessageFrame(global::System.Action onFinish)
        {
            yield return new WaitForSeconds(0.5f);
            ApplicationContainer.Instance.AudioController.PlaySound("m3/level_finish_1");
            // A LevelItem is added each time to reuse its ScaleTo; repeated Initialize calls add
            // more components.
            var tempFrame = gameObject.AddComponent<LevelItem>();
            tempFrame.ScaleTo(new Vector2(0.7f,0.7f), 0.5f, null);
            yield return new WaitForSeconds(m_time);
            tempFrame.ScaleTo(Vector2.zero, 0.5f, null);
            // Waits 0.6 s, slightly longer than the 0.5 s shrink, so the scale finishes before
            // destruction. onFinish is called after the destroy request.
            yield return new WaitForSeconds(0.6f);
            // Destroys the whole GameObject, not only the added component.
            Destroy(tempFrame.gameObject);
            if (onFinish != null)
                onFinish();
        }

        #endregion
    }
}
