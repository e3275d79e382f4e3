/*
 * Flies an image and two particle transforms along a quadratic Bezier curve from a start point to
 * an end point while scaling all three. Either Initialize overload places the object, derives the
 * curve's middle control point and starts the MoveTo coroutine. When the flight ends the image is
 * hidden and the middle callback runs. After a further delay the finish callback runs and the
 * object destroys itself, so each instance flies once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.BuyWindow
{
    public class StarFlyController : MonoBehaviour
    {
        [SerializeField]
        private Image m_image;
        [SerializeField]
        private Transform m_particle1;
        [SerializeField]
        private Transform m_particle2;

        [SerializeField]
        private float m_flyTime = 1f;

        [SerializeField]
        private float m_waitForDestroy = 0.5f;

        [SerializeField]
        private float m_startScale = 1;

        [SerializeField]
        private float m_endScale = 1;

        [SerializeField]
        private Vector3 m_middlePositionShift = Vector3.zero;

        /// <summary>
        /// True from the start of MoveTo until just before the finish callback runs.
        /// </summary>
        private bool m_isMoving;

        public bool IsMoving
        {
            get
            {
                return m_isMoving;
            }
        }

        public void Initialize(Sprite sprite, Vector3 startPosition, Vector3 endPosition, global::System.Action onFlyFinish, global::System.Action onFlyMiddle = null)
        {
            if (sprite != null)
            {
                m_image.sprite = sprite;
            }

            // This overload turns the serialized scale factors into uniform scale vectors; the
            // other overload takes explicit vectors.
            Vector3 startScale = Vector3.one * m_startScale;
            Vector3 endScale = Vector3.one * m_endScale;

            transform.position = startPosition;
            // The control point is the midpoint plus m_middlePositionShift: start (0,0,0), end
            // (4,0,0) and shift (0,2,0) give (2,2,0), and the curve passes (2,1,0) halfway.
            Vector3 middlePosition = (startPosition + endPosition) / 2 + m_middlePositionShift;
            transform.localScale = startScale;
            m_particle1.localScale = startScale;
            m_particle2.localScale = startScale;
            StartCoroutine(MoveTo(startPosition, middlePosition, endPosition, startScale, endScale, onFlyFinish, onFlyMiddle));
        }

        public void Initialize(Sprite sprite, Vector3 startPosition, Vector3 endPosition, Vector3 startScale, Vector3 endScale, global::System.Action onFlyFinish, global::System.Action onFlyMiddle = null)
        {
            if (sprite != null)
            {
                m_image.sprite = sprite;
            }


            transform.position = startPosition;
            Vector3 middlePosition = (startPosition + endPosition) / 2 + m_middlePositionShift;
            transform.localScale = startScale;
            m_particle1.localScale = startScale;
            m_particle2.localScale = startScale;
            StartCoroutine(MoveTo(startPosition, middlePosition, endPosition, startScale, endScale, onFlyFinish, onFlyMiddle));
        }

        private IEnumerator MoveTo(Vector3 startPosition, Vector3 middlePosition, Vector3 endPosition, Vector3 startScale, Vector3 endScale, global::System.Action onFlyFinish, global::System.Action onFlyMiddle)
        {
            m_isMoving = true;
            float startTime = Time.time;
            // With m_flyTime at 0 the loop never runs, so there is no division by zero and the
            // object snaps straight to the end.
            while (Time.time < startTime + m_flyTime)
            {
                yield return null;
                // The yield comes first, so the last pass can see relatedTime at or above 1. Lerp
                // clamps it, leaving the scales exactly at endScale, and the position is set
                // exactly after the loop.
                float relatedTime = (Time.time - startTime) / m_flyTime;
                transform.position = (1f - relatedTime) * (1f - relatedTime) * startPosition + 2f * relatedTime * (1f - relatedTime) * middlePosition + relatedTime * relatedTime * endPosition;
                transform.localScale = Vector3.Lerp(startScale, endScale, relatedTime);
                m_particle1.localScale = Vector3.Lerp(startScale, endScale, relatedTime);
                m_particle2.localScale = Vector3.Lerp(startScale, endScale, relatedTime);
            }
            transform.position = endPosition;

            m_image.enabled = false;

            onFlyMiddle?.Invoke();

            yield return new WaitForSeconds(m_waitForDestroy);

            m_isMoving = false;
            onFlyFinish?.Invoke();
            Destroy(gameObject);
        }
    }
}
