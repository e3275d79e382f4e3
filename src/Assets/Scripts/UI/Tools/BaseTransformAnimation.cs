using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Assets.Scripts.UI.Tools
{
    /// <summary>
    /// Stateless coroutine helpers; callers must run the returned IEnumerator with StartCoroutine,
    /// nothing starts on its own.
    /// </summary>
    public class BaseTransformAnimation
    {
        #region Constructor

        public BaseTransformAnimation()
        {
        }

        #endregion

        #region Move

        /// <summary>
        /// Перемещение объекта из точки А в точку Б по синусу
        /// </summary>
        /// <param name="objTransform"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="duration"></param>
        /// <param name="onFinish"></param>
        /// <returns></returns>
        public IEnumerator SinusMove(Transform objTransform, Vector3 start, Vector3 end, float duration, Action onFinish = null)
        {
            float movingTime = 0f;

            // The loop uses <= and time grows by frame steps, so the last eased value can be
            // slightly short of 1; the assignment after the loop snaps to the exact end.
            while (movingTime <= duration)
            {
                // Stops silently when the target is destroyed mid-tween; onFinish is then never
                // called.
                if (objTransform == null)
                {
                    yield break;
                }
                // Sinus eases from 0 to 1; at time = duration/2 it gives 0.5, the midpoint.
                objTransform.localPosition = Vector3.Lerp(start, end, Sinus(movingTime, duration));
                movingTime += Time.deltaTime;
                yield return null;
            }

            objTransform.localPosition = end;

            if (onFinish != null)
            {
                onFinish();
            }
        }

        public IEnumerator SinusMoveWorldPosition(Transform objTransform, Vector3 start, Vector3 end, float duration, Action onFinish)
        {
            float movingTime = 0f;

            while (movingTime <= duration)
            {
                // Unlike the local variant there is no destroyed-object check, and duration 0
                // gives NaN from 0/0 on the first frame before the snap to end.
                objTransform.position = Vector3.Lerp(start, end, Sinus(movingTime, duration));
                movingTime += Time.deltaTime;
                yield return null;
            }

            objTransform.position = end;

            if (onFinish != null)
            {
                onFinish();
            }
        }

        /// <summary>
        /// Перемещение объекта из точки А в точку Б через точку П с причленением функции onMiddle
        /// </summary>
        /// <param name="objTransform"></param>
        /// <param name="start"></param>
        /// <param name="p1"></param>
        /// <param name="end"></param>
        /// <param name="duration"></param>
        /// <param name="onFinish"></param>
        /// <param name="onMiddle"></param>
        /// <returns></returns>
        public IEnumerator SinusMove(Transform objTransform, Vector3 start, Vector3 p1, Vector3 end, float duration, Action onFinish, Action onMiddle)
        {
            float movingTime = 0f;

            // Time is advanced before sampling here, but after sampling in the second half, so the
            // first frame never sits exactly on start.
            while (movingTime <= duration / 2)
            {
                movingTime += Time.deltaTime;
                // SinusAsseleration goes from 0 at t=0 to 1 at t=half, slow start and fast arrival
                // at p1.
                objTransform.localPosition = Vector3.Lerp(start, p1, SinusAsseleration(movingTime, duration / 2f));
                yield return null;
            }

            // Called once, after reaching the midpoint and before the second leg begins.
            if (onMiddle != null)
            {
                onMiddle();
            }

            while (movingTime <= duration)
            {
                // Offsets time by half the duration so SinusBraking runs 0..1 over the second leg,
                // fast leaving p1 and slowing into end.
                objTransform.localPosition = Vector3.Lerp(p1, end, SinusBraking(movingTime - duration / 2, duration / 2));
                movingTime += Time.deltaTime;
                yield return null;
            }

            objTransform.localPosition = end;

            if (onFinish != null)
            {
                onFinish();
            }
        }

        #endregion

        #region Scale

        /// <summary>
        /// Масштабирование объекта из точки А в точку Б по синусу
        /// </summary>
        /// <param name="objTransform"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="duration"></param>
        /// <param name="onFinish"></param>
        /// <returns></returns>
        public IEnumerator SinusScale(Transform objTransform, Vector3 start, Vector3 end, float duration, Action onFinish = null)
        {
            float movingTime = 0f;

            while (movingTime <= duration)
            {
                if (objTransform == null)
                {
                    yield break;
                }
                objTransform.localScale = Vector3.Lerp(start, end, Sinus(movingTime, duration));
                movingTime += Time.deltaTime;
                yield return null;
            }

            objTransform.localScale = end;

            if (onFinish != null)
            {
                onFinish();
            }
        }

        #endregion

        #region Bezier

        /// <summary>
        /// Перемещение объекта из точки А в точку Б по кривой Безье
        /// </summary>
        /// <param name="objTransform"></param>
        /// <param name="start"></param>
        /// <param name="p1"></param>
        /// <param name="end"></param>
        /// <param name="duration"></param>
        /// <param name="onFinish"></param>
        /// <returns></returns>
        public IEnumerator BezierMove(Transform objTransform, Vector3 start, Vector3 p1, Vector3 end, float duration, Action onFinish)
        {
            float movingTime = 0f;
            while (movingTime <= duration)
            {
                // Squaring the normalised time makes the curve start slowly and speed up; for
                // example x = 0.5 gives t = 0.25.
                float x = movingTime / duration;
                float position = Mathf.Pow(x, 2.0f);
                objTransform.localPosition = Bezier(start, p1, end, position);
                movingTime += Time.deltaTime;
                yield return null;
            }
            objTransform.localPosition = end;
            if (onFinish != null) onFinish();
        }

        /// <summary>
        /// Перемещение объекта из точки А в точку Б по кривой Безье
        /// </summary>
        /// <param name="objTransform"></param>
        /// <param name="start"></param>
        /// <param name="p1"></param>
        /// <param name="end"></param>
        /// <param name="duration"></param>
        /// <param name="onFinish"></param>
        /// <returns></returns>
        public IEnumerator BezierMove(Transform objTransform, Vector3 start, Vector3 p1, Vector3 p2, Vector3 end, float duration, Action onFinish)
        {
            float movingTime = 0f;
            while (movingTime <= duration)
            {
                float x = movingTime / duration;
                float position = Mathf.Pow(x, 2.0f);
                objTransform.localPosition = Bezier(start, p1, p2, end, position);
                movingTime += Time.deltaTime;
                yield return null;
            }
            objTransform.localPosition = end;
            if (onFinish != null) onFinish();
        }

        #endregion

        #region Fade

        /// <summary>
        /// Растворение объекта, 1 прозрачность 0, 0 полная непрозрачность
        /// </summary>
        /// <param name="image"></param>
        /// <param name="direction"></param>
        /// <param name="duration"></param>
        /// <param name="onFinish"></param>
        /// <returns></returns>
        public IEnumerator Fade(Graphic image, byte direction, float duration = 1f, Action onFinish = null)
        {
            float movingTime = 0f;

            // direction is treated as 0 or 1: 1 fades alpha 0 to 1, 0 fades 1 to 0. The starting
            // alpha overrides the current one.
            Vector4 start = new Vector4(image.color.r, image.color.g, image.color.b, 1 - direction);

            Vector4 destination = new Vector4(image.color.r, image.color.g, image.color.b, direction);

            while (movingTime <= duration)
            {
                image.color = Vector4.Lerp(start, destination, Sinus(movingTime, duration));
                movingTime += Time.deltaTime;
                yield return null;
            }

            image.color = destination;

            if (onFinish != null)
            {
                onFinish();
            }
        }

        /// <summary>
        /// Растворение объекта, 1 прозрачность 0, 0 полная непрозрачность
        /// </summary>
        /// <param name="image"></param>
        /// <param name="direction"></param>
        /// <param name="duration"></param>
        /// <param name="onFinish"></param>
        /// <returns></returns>
        public IEnumerator Fade(SpriteRenderer image, byte direction, float duration, Action onFinish = null)
        {
            float movingTime = 0f;

            Vector4 start = new Vector4(image.color.r, image.color.g, image.color.b, 1 - direction);

            Vector4 destination = new Vector4(image.color.r, image.color.g, image.color.b, direction);

            while (movingTime <= duration)
            {
                image.color = Vector4.Lerp(start, destination, Sinus(movingTime, duration));
                movingTime += Time.deltaTime;
                yield return null;
            }

            image.color = destination;

            if (onFinish != null)
            {
                onFinish();
            }
        }

        #endregion

        #region Color

        /// <summary>
        /// Плавная смена цвета объекта
        /// </summary>
        /// <param name="image"></param>
        /// <param name="start"></param>
        /// <param name="destination"></param>
        /// <param name="duration"></param>
        /// <param name="onFinish"></param>
        /// <returns></returns>
        public IEnumerator ColorInterpolate(Graphic image, Vector4 start, Vector4 destination, float duration, Action onFinish)
        {
            float movingTime = 0f;

            while (movingTime <= duration)
            {
                image.color = Vector4.Lerp(start, destination, Sinus(movingTime, duration));
                movingTime += Time.deltaTime;
                yield return null;
            }

            image.color = destination;

            if (onFinish != null)
            {
                onFinish();
            }
        }

        #endregion

        #region Roate

        /// <summary>
        /// Вращение объекта до указанного положения
        /// </summary>
        /// <param name="objTransform"></param>
        /// <param name="direction"></param>
        /// <param name="speed"></param>
        /// <param name="onFinish"></param>
        /// <returns></returns>
        public IEnumerator Rotate(Transform objTransform, Vector3 direction, float speed, Action onFinish)
        {
            bool isRotate = true;

            // Target is an absolute world rotation from Euler angles, not an offset from the
            // current rotation.
            Quaternion targetRotation = Quaternion.Euler(direction);

            while (isRotate)
            {
                objTransform.rotation = Quaternion.RotateTowards(objTransform.rotation,targetRotation, speed * Time.deltaTime);
                // Ends within 1 degree without snapping, so the final rotation may differ from the
                // target by up to that amount.
                if (Quaternion.Angle(objTransform.rotation, targetRotation) <= 1f)
                {
                    isRotate = false;
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Вращение объекта на угл за duration
        /// </summary>
        /// <param name="objTransform"></param>
        /// <param name="axis"></param>
        /// <param name="angle"></param>
        /// <param name="duration"></param>
        /// <param name="onFinish"></param>
        /// <returns></returns>
        public IEnumerator Rotate(Transform objTransform, Vector3 axis, float angle, float duration, Action onFinish = null)
        {
            float movingTime = 0f;

            while (movingTime <= duration)
            {
                // Constant angular speed angle/duration per second; the total can overshoot a
                // little because the last frame still runs at time equal to or past duration.
                objTransform.Rotate(axis, angle / duration * Time.deltaTime);
                movingTime += Time.deltaTime;
                yield return null;
            }

            if (onFinish != null)
            {
                onFinish();
            }
        }

        public IEnumerator RotateAround(Transform objTransform, Vector3 point, Vector3 axis, float angle, float duration, Action onFinish)
        {
            float movingTime = 0f;
            float appliedAngle = 0f;

            while (movingTime <= duration)
            {
                // Applies only the change of the eased angle since the last frame, so the total
                // turned follows angle times the eased value.
                float currentAngle = angle * Sinus(movingTime, duration);
                objTransform.RotateAround(point, axis, currentAngle - appliedAngle);
                appliedAngle = currentAngle;
                movingTime += Time.deltaTime;
                yield return null;
            }

            objTransform.RotateAround(point, axis, angle - appliedAngle);

            if (onFinish != null)
            {
                onFinish();
            }
        }

        #endregion

        #region Sinus

        /// <summary>
        /// Синус
        /// </summary>
        /// <param name="time"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        public float Sinus(float time, float duration)
        {
            // Cosine ease-in-out mapping time 0..duration to 0..1; for example time 0 gives 0 and
            // time = duration gives 1.
            return (Mathf.Cos(time / duration * Mathf.PI - Mathf.PI) + 1f) / 2f;
        }

        /// <summary>
        /// Асселерация
        /// </summary>
        /// <param name="time"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        private float SinusAsseleration(float time, float duration)
        {
            // Quarter-wave curve: 0 at time 0, 1 at time = duration, steepest at the end.
            return Mathf.Cos(time / duration * Mathf.PI / 2f - Mathf.PI) + 1f;
        }

        /// <summary>
        /// Торможение
        /// </summary>
        /// <param name="time"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        private float SinusBraking(float time, float duration)
        {
            // Quarter-wave curve: 0 at time 0, 1 at time = duration, flat at the end.
            return Mathf.Cos((time / duration * Mathf.PI - Mathf.PI) / 2);
        }

        #endregion

        #region Bezier

        public Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            // Quadratic Bezier; t=0 gives p0, t=1 gives p2, and p1 pulls the curve without being
            // passed through.
            return Mathf.Pow(1f - t, 2f) * p0 + 2f * t * (1f - t) * p1 + Mathf.Pow(t, 2f) * p2;
        }

        public Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            // Cubic Bezier; passes through p0 and p3 only, p1 and p2 shape the path.
            return (Mathf.Pow(1f - t, 3f) * p0) + (3f * t * Mathf.Pow(1f - t, 2f) * p1) + (3f * Mathf.Pow(t, 2f) * (1f - t) * p2) + (Mathf.Pow(t, 3f) * p3);
        }
        #endregion

        #region Wait

        public IEnumerator WaitFor(float seconds, Action onFinish)
        {
            yield return new WaitForSeconds(seconds);

            if (onFinish != null)
            {
                onFinish();
            }
        }

        #endregion
    }
}
