/*
 * Makes a draggable leaf item that, when released, asks the event holder for a destination and
 * slides there on a sinusoidal path. It listens for the destroy-item event from initialization
 * until it is destroyed.
 */
using Assets.Scripts.System.Application;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Core.Level.HO
{
    public class LeavesHO : LevelItem
    {
        public override void Initialize(Sprite sprite, ElementType elementType, bool isDrugble = false)
        {
            m_isDruggable = isDrugble;
            // The polygon collider is the one that SinusMove turns off and on.
            m_currentCollider = m_spriteRenderer.gameObject.AddComponent<PolygonCollider2D>();
            ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent += Destroy;
        }
        
        public override void OnMouseUp()
        {
            m_isMove = false;
            if (m_dragCorutine != null)
            {
                StopCoroutine(m_dragCorutine);
            }

            // The current local position goes to the event holder, and the Vector2 it returns
            // becomes the destination; z stays unchanged.
            Vector2 result = ApplicationContainer.Instance.EventHolder.OnLeavesEndDrag((Vector2)transform.localPosition);
            ApplicationContainer.Instance.AudioController.PlaySound("ho/leaves_move_" + UnityEngine.Random.Range(1, 2));
            SinusMove(new Vector3(result.x, result.y, transform.localPosition.z), 1f, null);
        }

        public void SinusMove(Vector3 position, float duration, Action onFinish)
        {
            // With the collider off, the leaf cannot be clicked or dragged during the animation;
            // the completion callback turns it back on.
            m_currentCollider.enabled = false;
            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove(transform, transform.localPosition, position, duration, () =>
            {
                m_currentCollider.enabled = true;
                if (onFinish != null)
                    onFinish();
            }));
        }
        
        private void Destroy()
        {
            ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent -= Destroy;
            DestroyObject(gameObject);
        }
        
        private void OnDestroy()
        {
            // Also unsubscribes when the object is destroyed some other way, so the event holder
            // keeps no handler for a destroyed item.
            ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent -= Destroy;
        }
    }
}
