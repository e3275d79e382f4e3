/*
 * Abstract base for non-modal info windows that adds coroutine animations. Show reports the state
 * change to EventHolder and activates the GameObject without calling the base Show. SinusMoveTo,
 * SinusScaleTo and Fade each start a coroutine on this component. Each coroutine eases position,
 * local scale or image color from the current value to a target over a duration along the cosine
 * curve in Calculate, then sets the target exactly and calls an optional callback.
 */
namespace Assets.Scripts.UI.Window
{
    using global::System;
    using global::System.Collections;

    using UnityEngine;
    using UnityEngine.UI;

    using Assets.Scripts.System.Tools;
    using Assets.Scripts.System.Application;

    public abstract class InfoWindow : ObjectWindow
    {
        protected Timer m_timer;
        protected float m_showDuration;

        protected Vector3 m_platePositionOpened;
        protected Vector3 m_platePositionClosed;
        protected Action m_onClose;

        protected InfoWindow() { }

        public override bool IsModal
        {
            get
            {
                return false;
            }
        }

        public override void Show()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeStateWindow(this);
            this.gameObject.SetActive(true);
        }

        protected void SinusMoveTo(Transform transform, Vector3 destination, float duration = 1, Action onFinish = null)
        {
            // The start position is read at call time, and the coroutine runs on this component,
            // so Unity stops it if this window's GameObject is deactivated or destroyed.
            this.StartCoroutine(this.SinusMove(transform, transform.position, destination, duration, onFinish));
        }

        protected IEnumerator SinusMove(Transform objTransform, Vector3 start, Vector3 destination, float duration, Action onFinish)
        {
            float movingTime = 0;
            // Elapsed time is added before sampling, so the last sample can use a time past
            // duration; the assignment after the loop sets the exact destination.
            while (movingTime <= duration)
            {
                movingTime += Time.deltaTime;
                objTransform.position = Vector3.Lerp(start, destination, this.Calculate(movingTime, duration));
                yield return null;
            }

            objTransform.position = destination;

            if (onFinish != null)
            {
                onFinish();
            }
        }

        protected void SinusScaleTo(Transform transform, Vector3 scale, float duration = 1, Action onFinish = null)
        {
            this.StartCoroutine(this.SinusScale(transform, transform.localScale, scale, duration, onFinish));
        }

        protected IEnumerator SinusScale(Transform objTransform, Vector3 start, Vector3 destination, float duration, Action onFinish)
        {
            float movingTime = 0;
            while (movingTime <= duration)
            {
                movingTime += Time.deltaTime;
                objTransform.localScale = Vector3.Lerp(start, destination, this.Calculate(movingTime, duration));
                yield return null;
            }

            objTransform.localScale = destination;

            if (onFinish != null)
            {
                onFinish();
            }
        }

        protected void Fade(Image image, Color color, float duration = 1, Action onFinish = null)
        {
            this.StartCoroutine(this.SinusFade(image, image.color, color, duration, onFinish));
        }

        protected IEnumerator SinusFade(Image image, Color start, Color destination, float duration, Action onFinish)
        {
            float movingTime = 0;
            while (movingTime <= duration)
            {
                movingTime += Time.deltaTime;
                // Color converts to Vector4 for the lerp and back on assignment, so alpha eases
                // along with the RGB channels.
                image.color = Vector4.Lerp(start, destination, this.Calculate(movingTime, duration));
                yield return null;
            }

            image.color = destination;

            if (onFinish != null)
            {
                onFinish();
            }
        }

        private float Calculate(float time, float duration)
        {
            // Eases from 0 to 1, starting and ending slowly. At t/d = 0 the result is (cos(-π) +
            // 1) / 2 = 0; at 0.5 it is (cos(-π/2) + 1) / 2 = 0.5; at 1 it is (cos 0 + 1) / 2 = 1.
            return (Mathf.Cos(time / duration * Mathf.PI - Mathf.PI) + 1) / 2;
        }

        public void OnCloseButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
        }

        protected void DestroySelf()
        {
            Destroy(this.gameObject);
        }
    }
}
