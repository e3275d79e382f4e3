/*
 * Base tile that carries a layering priority and subscribes its Destroy to the global destroy-item
 * event when initialized. While erase mode is on, it shows or hides the hammer highlight as the
 * pointer crosses it. Subclasses override Destroy, and because the handler is bound to the virtual
 * method, the override is what runs when the event fires.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Core.Level.MatchThree {
    public class MatchThreeTile : MatchThreeElement {
        /// <summary>
        /// Stays -1 until a subclass sets it in Initialize.
        /// </summary>
        private int m_priority = -1;
        public int Priority {
            get { return m_priority; }
            set { m_priority = value; }
        }

        public override void Initialize(Sprite sprite) {
            base.Initialize(sprite);
            InitEvents();
        }

        protected override void InitEvents() {
            base.InitEvents();
            ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent += new Action(Destroy);
        }

        protected override void UnInitEvents() {
            base.UnInitEvents();
            ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent -= new Action(Destroy);
        }

        /// <summary>
        /// Unity calls OnDestroy when the object is destroyed, so the event handler is removed
        /// however the object is destroyed.
        /// </summary>
        protected virtual void OnDestroy() {
            Destroy();
        }

        public virtual void Destroy() {
            UnInitEvents();
            GameObject.DestroyObject(gameObject);
        }

        public override void OnClick() {
            
        }

        public virtual void OnMouseEnter() {
            if (IsReadyForErase && CurrentCell!=null)
            {
                ApplicationContainer.Instance.EventHolder.OnShowHammerHighLight(CurrentCell.transform.localPosition + new Vector3(0f, 0f, -8f), false);
            }
        }

        public virtual void OnMouseExit() {
            if (IsReadyForErase) {
                ApplicationContainer.Instance.EventHolder.OnShowHammerHighLight(Vector3.zero, true);
            }
        }

        /// <summary>
        /// Returns false unless a subclass overrides it.
        /// </summary>
        public virtual bool TileDestroyAction(Sprite tileImage)
        {
            return false;
        }
    }
}
