/*
 * Drives a dialog portrait that slides in from one side of the screen, fades between gray and
 * white, and scales up while it speaks. Initialize must run first to set the screen scale factor,
 * the base side offset and the normal and highlight scales. SetUpPosition then picks the side and
 * derives the in and out positions from those values. GoIn, GoOut, Highlight and Normalize only
 * start coroutines, which ease position, scale and color along the cosine curve in Calculate.
 * m_isIn and m_isHighlighted record which state was last requested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Storyline
{
    class Speaker : MonoBehaviour, ISpeaker
    {
        [SerializeField] private RectTransform m_rectTransform;
        [SerializeField] private CharacterId m_speakerId;
        [SerializeField] private Image m_selfImage;
        private bool m_initialised;
        /// <summary>
        /// Ratio of the current screen height to the base height; image sizes, scales and the out
        /// shift are all multiplied by it.
        /// </summary>
        private float m_scaleFactor;
        private List<Image> m_childImage;
        private float m_normalScale;
        private float m_highlightScale;
        private bool m_isIn;
        private bool m_isHighlighted;

        [SerializeField] private Vector3 m_outShift = new Vector3(800, 0, 0);
        [SerializeField] private Color m_gray = new Color(0.75f, 0.75f, 0.75f, 1f);

        private Vector3 m_positionNormal = Vector3.zero;
        private Vector3 m_positionIn = Vector3.zero;
        private Vector3 m_positionOut = Vector3.zero;
        
        /// <summary>
        /// Side factor used as the x multiplier for scale and positions. A value of 1 keeps the
        /// negative-x side; -1 mirrors positions to positive x and flips the image horizontally.
        /// </summary>
        private int m_position = 1;

        public string SpeakerID
        {
            get
            {
                return m_speakerId.ToString();
            }
        }
        
        public bool Initialised
        {
            get
            {
                return m_initialised;
            }
        }

        public RectTransform rectTransform 
        {
            get
            {
                return m_rectTransform;
            }
        }

        public Vector3 PositionIn 
        { 
            get
            {
                return m_positionIn;
            }
        }

        public void Initialize()
        {
            m_scaleFactor = Screen.height / ApplicationContainer.Instance.GlobalConst.BASE_SCREEN_HEIGHT;
            m_childImage = new List<Image>();
            
            // Sits 35% of the screen width left of the parent's origin: a width of 1920 gives x =
            // -672.
            m_positionNormal = new Vector3(-Screen.width / 2f * 0.7f, 0, 0);

            m_initialised = true;

            // Aspect ratios below 1.6 use the tablet scale constants; wider screens use the mobile
            // ones.
            if (ApplicationContainer.Instance.AspectRatio < 1.6f)
            {
                m_normalScale = ApplicationContainer.Instance.GlobalConst.SPEAKER_NORMAL_SCALE_TABLET * m_scaleFactor;
                m_highlightScale = ApplicationContainer.Instance.GlobalConst.SPEAKER_HIGHLIGHTNING_SCALE_TABLET * m_scaleFactor; 
            }
            else
            {
                m_normalScale = ApplicationContainer.Instance.GlobalConst.SPEAKER_NORMAL_SCALE_MOBILE * m_scaleFactor;
                m_highlightScale = ApplicationContainer.Instance.GlobalConst.SPEAKER_HIGHLIGHTNING_SCALE_MOBILE * m_scaleFactor;
            }             
        }

        public void GoIn(bool isVisible = false)
        {
            // The first entry snaps to the in position fully transparent. No move is animated
            // here, and the image becomes visible only when Normalize or Highlight fades it in.
            if (m_isIn == false)
            {
                transform.localPosition = m_positionIn;
                m_selfImage.color = new Color(m_gray.r, m_gray.g, m_gray.b, 0f);
                m_isIn = true;
            }

            // A highlighted speaker keeps its larger scale.
            if (m_isHighlighted == false)
            {
                transform.localScale = new Vector3(m_position, 1f, 1f) * m_normalScale;
            }

            if (isVisible)
            {
                Normalize();
            }
        }

        public void GoOut(Action onMiddle = null)
        {
            // The flags are cleared before the tweens start, so a GoIn called right after this
            // snaps in again.
            m_isIn = false;
            m_isHighlighted = false;
            
            Normalize();

            // SPEAKER_ANIMANION_OUT_DELAY is passed as the middle point, which is the elapsed time
            // at which onMiddle fires.
            SinusMoveTo(transform, transform.localPosition, m_positionOut,
                ApplicationContainer.Instance.GlobalConst.SPEAKER_ANIMANION_INOUT_DURATION,
                ApplicationContainer.Instance.GlobalConst.SPEAKER_ANIMANION_OUT_DELAY, onMiddle);
        }

        private void SetUpImage(Image image, Sprite sprite, Color color)
        {
            image.sprite = sprite;
            image.SetNativeSize();
            // SetNativeSize uses the sprite's pixel size, which is then scaled to the screen.
            image.rectTransform.sizeDelta *= m_scaleFactor;
            image.color = color;
        }

        public void SetUpPosition(int position)
        {
            m_position = position;

            // Example: a normal scale of 0.8 with position -1 gives a scale of (-0.8, 0.8, 0.8).
            transform.localScale = Vector3.Scale(Vector3.one * m_normalScale, new Vector3(m_position, 1, 1));
            m_positionIn = Vector3.Scale(m_positionNormal, new Vector3(m_position, 1, 1));
            // With a width of 1920, a scale factor of 1 and the default 800 shift, the in x is
            // -672 and the out x is -1472; for position -1 both flip to 672 and 1472.
            m_positionOut = Vector3.Scale(m_positionNormal - m_outShift * m_scaleFactor, new Vector3(m_position, 1, 1));

            // Alpha 0 hides the image until GoIn, Normalize or Highlight fades it up.
            m_selfImage.color = new Color(m_selfImage.color.r, m_selfImage.color.g, m_selfImage.color.b, 0f);
        }

        public void Normalize(Action onFinish = null)
        {
            // Removes every tracked child image before fading back to gray.
            DropAttributs(0);
            StartCoroutine(ChangeColor(m_selfImage, m_gray, ApplicationContainer.Instance.GlobalConst.SPEAKER_ANIMANION_INOUT_DURATION));

            SinusScaleTo(transform, new Vector3(m_position, 1, 1) * m_normalScale,
                    ApplicationContainer.Instance.GlobalConst.SPEAKER_ANIMANION_INOUT_DURATION, onFinish);

            m_isHighlighted = false;
        }

        public void Highlight()
        {
            if (m_isIn == false)
            {
                GoIn();
            }

            // Tweens already running are not stopped, so an earlier color or scale tween keeps
            // writing the same property until its own duration ends.
            StartCoroutine(ChangeColor(m_selfImage, Color.white, ApplicationContainer.Instance.GlobalConst.SPEAKER_ANIMANION_FADE_DURATION));

            SinusScaleTo(transform, new Vector3(m_position, 1, 1) * m_highlightScale,
                ApplicationContainer.Instance.GlobalConst.SPEAKER_ANIMANION_INOUT_DURATION);

            m_isHighlighted = true;
        }

        private void DropAttributs(int index)
        {
            List<int> indexForDelete = new List<int>();

            // Collects the indices from the given one to the end, then deletes from the highest
            // down so that RemoveAt does not shift indices still to be removed: with three images
            // and index 1, item 2 goes first, then item 1.
            for (; index < m_childImage.Count; index++)
            {
                indexForDelete.Add(index);
            }

            for (int i = indexForDelete.Count - 1; i >= 0; i--)
            {
                Destroy(m_childImage[indexForDelete[i]].gameObject);
                m_childImage.RemoveAt(indexForDelete[i]);
            }
        }

        void OnDestroy()
        {
            // Ends any running tween so that none touches this object after it is destroyed.
            StopAllCoroutines();
        }

        public void SinusMoveTo(Transform transform, Vector3 start, Vector3 destination, float duration = 1f, float middlePoint = .5f, Action onMiddle = null,
            Action onFinish = null)
        {
            StartCoroutine(SinusMove(transform, start, destination, duration, middlePoint, onMiddle, onFinish));
        }

        private IEnumerator ChangeColor(Image image, Color endColor, float duration)
        {
            float fadeTime = 0;

            Color startColor = image.color;
            // Color.Lerp clamps t to 1, and the assignment after the loop sets the exact end color
            // once time has run out.
            while (fadeTime <= duration)
            {
                fadeTime += Time.deltaTime;
                image.color = Color.Lerp(startColor, endColor, fadeTime / duration);

                yield return null;
            }

            image.color = endColor;
        }

        /// <summary>
        /// Uses the same time loop as ChangeColor, applied to a CanvasGroup alpha.
        /// </summary>
        private IEnumerator ChangeFade(CanvasGroup canvasGroup, float endAlpha, float duration)
        {
            float fadeTime = 0;

            float startAlpha = canvasGroup.alpha;
            while (fadeTime <= duration)
            {
                fadeTime += Time.deltaTime;
                canvasGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, fadeTime / duration);

                yield return null;
            }

            canvasGroup.alpha = endAlpha;
        }

        protected IEnumerator SinusMove(Transform objTransform, Vector3 start, Vector3 destination, float duration, float middlePoint, Action onMiddle, Action onFinish)
        {
            float movingTime = 0;
            bool isBeforeMiddlePoint = true;

            while (movingTime <= duration)
            {
                // The check runs before time advances, so onMiddle fires once, on the first frame
                // after middlePoint; if middlePoint is not below duration, it never fires.
                if (isBeforeMiddlePoint && movingTime > middlePoint)
                {
                    isBeforeMiddlePoint = false;
                    onMiddle?.Invoke();
                }

                movingTime += Time.deltaTime;
                objTransform.localPosition = Vector3.Lerp(start, destination, Calculate(movingTime, duration));

                yield return null;
            }

            // Snaps to the exact destination, because the eased value can stop short of it on the
            // last frame.
            objTransform.localPosition = destination;
            onFinish?.Invoke();
        }

        protected void SinusScaleTo(Transform transform, Vector3 scale, float duration = 1f, Action onFinish = null)
        {
            StartCoroutine(SinusScale(transform, transform.localScale, scale, duration, onFinish));
        }

        protected IEnumerator SinusScale(Transform objTransform, Vector3 start, Vector3 destination, float duration,
            Action onFinish)
        {
            float movingTime = 0;

            while (movingTime <= duration)
            {
                movingTime += Time.deltaTime;
                objTransform.localScale = Vector3.Lerp(start, destination, Calculate(movingTime, duration));

                yield return null;
            }

            objTransform.localScale = destination;
            onFinish?.Invoke();
        }

        private float Calculate(float time, float duration)
        {
            // Cosine ease-in-out from 0 to 1: t = 0 gives 0, half the duration gives 0.5 and the
            // full duration gives 1. Past the duration the value falls again (1.05 × duration
            // gives about 0.994), which the final snap in the callers corrects.
            return (Mathf.Cos(time / duration * Mathf.PI - Mathf.PI) + 1) / 2;
        }

        /// <summary>
        /// Explicit ISpeaker member that returns this component's GameObject.
        /// </summary>
        GameObject ISpeaker.gameObject
        {
            get
            {
                return gameObject;
            }
        }
    }
}
