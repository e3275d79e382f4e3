/*
 * Map icon for a bonus level: Initialize chooses its sprite from a type string and records the
 * parent level and index, OnClick raises the bonus level load event with those values, and MoveTo
 * slides the icon in local space with a per-frame speed multiplier. Only one move runs at a time.
 */
using System.Collections;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Map
{
    public class BonuseMapElement : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer m_spriteItem;

        [SerializeField]
        private Sprite m_spriteHo;
        [SerializeField]
        private Sprite m_spritePeiplain;
        [SerializeField]
        private Sprite m_spriteMemory;
        [SerializeField]
        private Sprite m_spriteMatchThree;

        private Coroutine m_curenCorutine;
        /// <summary>
        /// Both stay -1 until Initialize runs, so a click before that sends -1 values.
        /// </summary>
        private int m_parentLevel = -1;
        private int m_index = -1;

        public void Initialize(string type, int parentLevel, int index)
        {
            // Type strings other than the four listed fall back to the same sprite as pairs.
            switch (type)
            {
                case "pairs":
                    m_spriteItem.sprite = m_spriteHo;
                    break;
                case "matchthree":
                    m_spriteItem.sprite = m_spriteMatchThree;
                    break;
                case "pepline":
                    m_spriteItem.sprite = m_spritePeiplain;
                    break;
                case "memory":
                    m_spriteItem.sprite = m_spriteMemory;
                    break;
                default:
                    m_spriteItem.sprite = m_spriteHo;
                    break;

            }
            m_index = index;
            m_parentLevel = parentLevel;
        }

        public void OnClick()
        {
            ApplicationContainer.Instance.EventHolder.OnBonuselevelLoad(m_parentLevel, string.Empty, m_index);
        }

        /// <summary>
        /// Stops any move still running before starting a new one, so the icon heads only to the
        /// newest endPos and the interrupted move's onFinish is not called.
        /// </summary>
        public void MoveTo(Vector3 endPos, global::System.Action onFinish = null, float moveSped = 2f, float force = 1f)
        {
            if (m_curenCorutine != null)
            {
                StopCoroutine(m_curenCorutine);
            }
            m_curenCorutine = StartCoroutine(Move(endPos, onFinish, moveSped, force));
        }

        private IEnumerator Move(Vector3 endPos, global::System.Action onFinish, float moveSped, float force)
        {
            var move = true;
            while (move)
            {
                // The speed is multiplied by force every frame before stepping: with moveSped 2
                // and force 1.5 the frames use 3, 4.5 and 6.75 units per second, force 1 keeps the
                // speed constant, and force below 1 lowers it each frame.
                moveSped *= force;
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, endPos, Time.deltaTime * moveSped);
                // MoveTowards does not overshoot, so the exact equality check is met on the
                // arrival frame; onFinish runs once and the loop ends after that frame's yield.
                if (transform.localPosition == endPos)
                {
                    move = false;
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }
                yield return null;
            }
        }
    }
}
