/*
 * Moves a panel's local position from a start point toward an end point at a fixed speed each
 * frame. On arrival it snaps the panel back to the start and begins again, so after Initialize the
 * panel scrolls in an endless loop.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Core.Level.HO
{
    public class LevelHOPanel : MonoBehaviour
    {
        private Vector3 m_startPos = Vector3.zero;
        private Vector3 m_endPos = Vector3.zero;
        private float m_speed;
        private Coroutine m_coroutineMove;

        public void Initialize(Vector3 startPos, Vector3 endPos, float speed)
        {
            m_startPos = startPos;
            m_endPos = endPos;
            m_speed = speed;
            MoveTo(m_endPos, m_speed);
        }

        private void MoveTo(Vector3 endPos, float moveSped = 2f, float force = 1f)
        {
            m_coroutineMove = StartCoroutine(Move(endPos, moveSped, force));
        }

        private IEnumerator Move(Vector3 endPos, float moveSped, float force)
        {
            bool move = true;
            while (move)
            {
                moveSped *= force;
                // MoveTowards works in 2D, so each step is capped at speed times frame time and
                // never overshoots endPos.
                transform.localPosition = Vector2.MoveTowards(transform.localPosition, endPos, Time.deltaTime * moveSped);
                if (transform.localPosition == endPos)
                {
                    move = false;
                    StopCoroutine(m_coroutineMove);
                    transform.localPosition = m_startPos;
                    MoveTo(m_endPos, m_speed);
                }
                yield return null;
            }
        }
    }
}
