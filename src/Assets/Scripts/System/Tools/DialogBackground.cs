/*
 * Scrolls a dialog backdrop horizontally between two limits derived from the screen aspect ratio
 * and keeps the scroll buttons in step with its position. OnEnable computes the limits and button
 * state; OnDisable stops the ambient sound and unsubscribes. ScrollLocation, reached through the
 * shared event holder, picks a target x from a direction index or from an object to bring into
 * view. ScrollMove then slides toward it while m_isMouseOver stays true, and since SetIsMouseOver
 * also sets that flag from outside, clearing it halts the slide midway.
 */
using System;
using System.Collections;
using Assets.Scripts.Core.Storyline;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    internal class DialogBackground : StoryBackgraund
    {
        [SerializeField] private AnimationEventHolder m_animationEventHolder;
        [SerializeField] private AudioClip m_soundClip;
        /// <summary>
        /// Symmetric x limits for the backdrop's local position; every assignment makes
        /// m_leftBorder the negative of m_rightBorder.
        /// </summary>
        private float m_rightBorder;
        private float m_leftBorder;
        private bool m_isMouseOver = false;

        protected override void OnEnable()
        {
            base.OnEnable();

            // Example: aspect ratio 1.5 gives |9.6 − 8.1| = 1.5, so the backdrop may move between
            // -1.5 and 1.5.
            m_rightBorder = Math.Abs(9.6f - 5.4f * ApplicationContainer.Instance.AspectRatio);
            m_leftBorder = 0;
            m_leftBorder -= m_rightBorder;

            // Above an aspect ratio of 1.7 both scroll buttons, -1 and 1, are disabled; otherwise
            // both are enabled.
            if (ApplicationContainer.Instance.AspectRatio > 1.7f)
            {
                ApplicationContainer.Instance.EventHolder.OnSetActivateButton(-1, false);
                ApplicationContainer.Instance.EventHolder.OnSetActivateButton(1, false);
            }
            else
            {
                ApplicationContainer.Instance.EventHolder.OnSetActivateButton(-1, true);
                ApplicationContainer.Instance.EventHolder.OnSetActivateButton(1, true);

                m_rightBorder = Math.Abs(9.6f - 5.4f * ApplicationContainer.Instance.AspectRatio);
                m_leftBorder = 0;
                m_leftBorder -= m_rightBorder;
            }

            if (m_animationEventHolder != null)
            {
                // The sound handler is added on each enable and removed on disable.
                m_animationEventHolder.OnPlaySound -= PlaySoundClip;
                m_animationEventHolder.OnPlaySound += PlaySoundClip;
            }
        }

        private void PlaySoundClip()
        {
            if (m_soundClip != null)
            {
                ApplicationContainer.Instance.AudioController.PlaySound(m_soundClip);
            }
        }

        private void OnDisable()
        {
            StopAmbient();
            UnInitEvent();
            if (m_animationEventHolder != null)
            {
                m_animationEventHolder.OnPlaySound -= PlaySoundClip;
            }
        }


        protected override void InitEvent()
        {
            base.InitEvent();
            ApplicationContainer.Instance.EventHolder.OnScrollLocationOverviewEvent += ScrollLocation;
            ApplicationContainer.Instance.EventHolder.OnSetIsMouseOverEvent += SetIsMouseOver;
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            ApplicationContainer.Instance.EventHolder.OnScrollLocationOverviewEvent -= ScrollLocation;
            ApplicationContainer.Instance.EventHolder.OnSetIsMouseOverEvent -= SetIsMouseOver;
        }


        /// <summary>
        /// The sign of index picks the target: positive goes to m_leftBorder with the right-arrow
        /// cursor, negative to m_rightBorder with the left-arrow cursor, and 0 targets x = 0.
        /// Without OnFinish, both buttons are enabled first. Without endObject, the slide runs only
        /// if m_isMouseOver was already true, because ScrollMove checks it before its first step.
        /// </summary>
        private void ScrollLocation(int index = 0, GameObject endObject = null, Action OnFinish = null)
        {
            if (OnFinish == null)
            {
                ApplicationContainer.Instance.EventHolder.OnSetActivateButton(-1, true);
                ApplicationContainer.Instance.EventHolder.OnSetActivateButton(1, true);
            }

            var newRight = 0f;
            
            if (index > 0)
            {
                ApplicationContainer.Instance.SetRightScrollArrowCursor();
                newRight = m_leftBorder;
            }

            else if (index < 0)
            {
                ApplicationContainer.Instance.SetLeftScrollArrowCursor();
                newRight = m_rightBorder;
            }

            var endPosition = new Vector3(newRight, transform.localPosition.y, transform.localPosition.z);

            if (endObject != null)
            {
                // The target's world x is negated so the backdrop shifts the object toward the
                // centre, then it is snapped to a limit when it passes one.
                var newX = endObject.transform.position.x * -1;
                
                // Example: with limits ±1.5, an object at world x -3 gives newX 3, which is
                // clamped to 1.5.
                if (newX > 0 && newX > m_rightBorder)
                {
                    newX = m_rightBorder;
                }
                else if (newX < 0 && newX < m_leftBorder)
                {
                    newX = m_leftBorder;
                }

                endPosition = new Vector3(newX, transform.localPosition.y, transform.localPosition.z);
                m_isMouseOver = true;
                ApplicationContainer.Instance.EventHolder.OnSetActiveStarBuildingControls(false);
            }

            // On arrival, button 1 is disabled at the left limit and -1 at the right, or button 0
            // otherwise; the position is snapped and the cursor reset. With OnFinish, the flag is
            // cleared and, if the backdrop is still active, the star building controls return
            // before the callback runs.
            StartCoroutine(ScrollMove(endPosition, gameObject, () =>
            {
                float curRight = transform.localPosition.x;

                if (curRight <= m_leftBorder)
                {
                    ApplicationContainer.Instance.EventHolder.OnSetActivateButton(1, false);
                }
                else if (curRight >= m_rightBorder)
                {
                    ApplicationContainer.Instance.EventHolder.OnSetActivateButton(-1, false);
                }
                else
                {
                    ApplicationContainer.Instance.EventHolder.OnSetActivateButton(0, false);
                }

                transform.localPosition = endPosition;

                ApplicationContainer.Instance.SetDefaultCursor();

                if (OnFinish != null)
                {
                    m_isMouseOver = false;
                    if (gameObject.activeSelf)
                    {
                        ApplicationContainer.Instance.EventHolder.OnSetActiveStarBuildingControls(true);
                        OnFinish.Invoke();
                    }
                }
            }));
        }

        /// <summary>
        /// Moves at 7 units per second toward endPos; MoveTowards lands exactly on the target, so
        /// the equality test ends the loop. If the flag is cleared from outside first, onFinish is
        /// never called.
        /// </summary>
        private IEnumerator ScrollMove(Vector3 endPos, GameObject tempGo, Action onFinish)
        {
            while (m_isMouseOver)
            {
                tempGo.transform.localPosition = Vector3.MoveTowards(tempGo.transform.localPosition, endPos,
                    Time.deltaTime * 7f);

                if (tempGo.transform.localPosition == endPos)
                {
                    m_isMouseOver = false;
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }

                yield return null;
            }
        }

        private void SetIsMouseOver(bool active)
        {
            m_isMouseOver = active;
        }
    }
}
