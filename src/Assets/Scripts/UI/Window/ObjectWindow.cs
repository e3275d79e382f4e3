/*
 * Base class for windows. Show and Close report to the event holder's OnChangeStateWindow and then
 * switch the object's active state. The Initialize overloads are empty hooks for subclasses, and
 * IsModal defaults to true. ScaleTo animates local scale in a coroutine, and AddTimer attaches a
 * Timer component.
 */
using System;
using System.Collections;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using UnityEngine;

namespace Assets.Scripts.UI.Window
{
    public class ObjectWindow : MonoBehaviour, IWindow
    {
        public virtual bool IsModal
        {
            get {   return true; }
        }

        public virtual void Close()
        {
            ApplicationContainer.Instance.EventHolder.OnChangeStateWindow(this);
            gameObject.SetActive(false);
        }

        public virtual void Initialize()
        {
           
        }

        public virtual void Initialize(string message, Action onYes, Action onNo)
        {
            
        }

        public virtual void Initialize(string message, Action onOk)
        {
            
        }

        public virtual void Show()
        {
            ApplicationContainer.Instance.EventHolder.OnChangeStateWindow(this);
            gameObject.SetActive(true);
        }

        #region Protected methods

        protected void ScaleTo(Vector2 scale, float time, Action onFinish = null)
        {
            StartCoroutine(Scale(scale, time, onFinish));
        }

        protected void ScaleTo(Transform objectScale, Vector2 scale, float time, Action onFinish = null)
        {
            StartCoroutine(Scale(objectScale, scale, time, onFinish));
        }

        /// <summary>
        /// Each call adds another Timer component to the window's object.
        /// </summary>
        protected Timer AddTimer()
        {
            return gameObject.AddComponent<Timer>();
        }
        #endregion
        #region Private methods

        /// <summary>
        /// Speed is the starting x-y distance divided by time, so the move ends after about that
        /// many seconds. From (1,1) to (0,0) in 0.5 s, the speed is about 2.83 per second.
        /// MoveTowards never overshoots, so the equality test eventually holds, and z is left
        /// unchanged. onFinish runs once, in the frame the target is reached.
        /// </summary>
        private IEnumerator Scale(Vector2 scale, float time, Action onFinish)
        {
            bool isScale = true;
            float distance = Vector2.Distance(transform.localScale, scale);
            float speed = distance / time;

            while (isScale)
            {
                transform.localScale =
                    Vector3.MoveTowards(transform.localScale, 
                        new Vector3(scale.x, scale.y, transform.localScale.z), 
                        speed * Time.deltaTime);

                if (new Vector2(transform.localScale.x, transform.localScale.y) == scale)
                {
                    isScale = false;

                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Same animation applied to a given transform, so a child can be scaled while the window
        /// itself stays unchanged.
        /// </summary>
        private IEnumerator Scale(Transform obj, Vector2 scale, float time, Action onFinish)
        {
            bool isScale = true;
            float distance = Vector2.Distance(obj.localScale, scale);
            float speed = distance / time;

            while (isScale)
            {
                obj.localScale =
                    Vector3.MoveTowards(obj.localScale,
                        new Vector3(scale.x, scale.y, obj.localScale.z),
                        speed * Time.deltaTime);

                if (new Vector2(obj.localScale.x, obj.localScale.y) == scale)
                {
                    isScale = false;

                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }

                yield return null;
            }
        }
        #endregion

        #region IUIElement

        /// <summary>
        /// Explicit implementation of IWindow's transform, returning the component's own transform.
        /// </summary>
        Transform IWindow.transform
        {
            get { return transform; }
        }

       

        #endregion
    }
}
