/*
 * Shows one row of a level-complete rating: avatar, name, score, place and an optional crown that
 * fades in. Initialize fills the row, SetPlace can renumber it later, and SetCrown either hides
 * the crown or picks its sprite and starts the fade coroutine. The coroutine's handle is kept so
 * OnDestroy can stop it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.LevelComplete
{
    public class PlayerInRating : MonoBehaviour
    {
        [SerializeField]
        private Image m_avatar;
        [SerializeField]
        private Image m_crowm;
        [SerializeField]
        private Text m_name;
        [SerializeField]
        private Text m_score;
        [SerializeField]
        private Text m_place;
        [SerializeField]
        private List<Sprite> m_crowmsTexture;
        [SerializeField]
        private GameObject m_content;
        /// <summary>
        /// Backing values for the texts, so Score can be read back without parsing m_score.
        /// </summary>
        private int m_scoreCount;
        private int m_placeCount;

        private Coroutine m_fadeCoroutine;
        public int Score
        {
            get { return m_scoreCount; }
        }

        /// <summary>
        /// isActive toggles only m_content, so a row hidden here still holds the data just written.
        /// </summary>
        public void Initialize(Sprite avatar, string name, int score, int place, bool isActive)
        {
            m_avatar.sprite = avatar;
            m_name.text = name;

            m_scoreCount = score;
            m_score.text = m_scoreCount.ToString();

            m_placeCount = place;
            m_place.text = m_placeCount.ToString();

            m_content.SetActive(isActive);
        }

        public void Initialize(bool isActive)
        {
            m_content.SetActive(isActive);
        }

        /// <summary>
        /// A negative index hides the crown; any other value indexes m_crowmsTexture, so it must be
        /// below that list's count.
        /// </summary>
        public void SetCrown(int index)
        {
            if (index < 0)
            {
                m_crowm.gameObject.SetActive(false);
            }
            else
            {
                m_crowm.sprite = m_crowmsTexture[index];
                m_crowm.gameObject.SetActive(true);
                m_fadeCoroutine = StartCoroutine(ShowFromFade(1));
            }
        }

        public void SetPlace(int place)
        {
            m_placeCount = place;
            m_place.text = m_placeCount.ToString();
        }

        /// <summary>
        /// Alpha rises linearly with elapsed time: with fadeTime 1, a frame 0.25 s in gets alpha
        /// 0.25.
        /// </summary>
        private IEnumerator ShowFromFade(float fadeTime)

        {
            float startTime = Time.time;
            while (Time.time < startTime + fadeTime)
            {
                m_crowm.color = new Color(1.0f, 1.0f, 1.0f, Mathf.Lerp(0f, 1.0f, (Time.time - startTime) / fadeTime));
                yield return null;
            }
            // The loop exits before the ratio reaches 1, so this sets full opacity; it also resets
            // the tint to white.
            m_crowm.color = Color.white;
        }

        private void OnDestroy()
        {
            if (m_fadeCoroutine != null)
            {
                // Останавливаем корутину принудительно
                StopCoroutine(m_fadeCoroutine);
                m_fadeCoroutine = null;
            }
        }
    }
}
