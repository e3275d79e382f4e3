/*
 * Drives an on-screen pointer that plays a level on its own. It pulls the current item list from a
 * supplied delegate, waits, glides the pointer to each target in turn and raises a bot-click event
 * for it. Control cycles through AnalyzeItems, the Move coroutine, OnMoveFinish and BotClick.
 * BotClick either moves to the next index or calls AnalyzeItems, which refetches the list and
 * starts again from index 0. Wait, stop and player-click events all cancel the running move
 * through the single m_move handle.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level
{
    public class BotController : MonoBehaviour
    {
        [SerializeField]
        private Transform m_botPointer;
        /// <summary>
        /// Invoked again on every pass, so each pass works on the level's current items rather than
        /// a stored copy.
        /// </summary>
        private Func<List<LevelItem>> m_getElement;
        private List<LevelItem> m_hoElements = new List<LevelItem>();
        /// <summary>
        /// Index into m_hoElements, or into the first entry's sprite transforms on "halves" levels,
        /// of the next target.
        /// </summary>
        private int m_index;
        private float m_moveSpeed = 10f;
        private float m_waitTime = 1f;
        /// <summary>
        /// Initialize attaches OnMoveFinish here; if only RestartBot has run, the delegate is null
        /// and Move's arrival does nothing.
        /// </summary>
        private Action m_OnMoveFinishEvent;
        /// <summary>
        /// Kept so that waiting, stopping or a player click can cancel the move in progress.
        /// </summary>
        private Coroutine m_move;
        private float m_clickDelay = 0.5f;
        private LevelModel m_levelModel;
        private bool m_isActive = false;
        public void Initialize(Func<List<LevelItem>> getElement, 
            float botSpeed, 
            float botWaitTime, 
            LevelModel levelModel)
        {
            // RestartBot starts the first pass before the event subscriptions below exist.
            RestartBot(getElement, botSpeed, botWaitTime,levelModel);

            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActiveEvent += OnPlayerClick;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStopEvent += OnBotStop;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotWaitEvent += OnBotWait;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotResumeEvent += OnBotResume;
            m_OnMoveFinishEvent += OnMoveFinish;
        }

        private void AnalyzeItems()
        {
            // The index resets before the fetch, so every pass starts at the first target, even
            // when the fetch returns nothing.
            m_index = 0;
            var rows = m_getElement.Invoke();
            // On a null or empty list the bot idles and m_hoElements keeps the previous list until
            // a resume, player click or restart.
            if (rows == null || rows.Count == 0)
                return;
            m_hoElements = rows;
            MoveToCurrentTarget();
            if(m_levelModel.CardSpot == 0)
            {
                foreach (var row in m_hoElements)
                {
                    row.IsTargetedByBot = true;
                }
            }
        }

        public void RestartBot(Func<List<LevelItem>> getElement,
            float botSpeed,
            float botWaitTime,
            LevelModel levelModel)
        {
            m_botPointer.gameObject.SetActive(true);
            m_isActive = true;
            // A z of 100 matches the z Move gives every end position, so the pointer only travels
            // in x and y.
            m_botPointer.position = new Vector3(0, 0, 100);
            m_getElement = getElement;
            m_moveSpeed = botSpeed;
            m_waitTime = botWaitTime;
            m_levelModel = levelModel;
            AnalyzeItems();
        }
        private void OnBotResume()
        {
            // Resuming does not continue from the paused index; it refetches and starts a new
            // pass.
            AnalyzeItems();
        }
        private void OnBotWait()
        {
            // Pausing only cancels the move, leaving m_isActive and the pointer's visibility
            // unchanged.
            if(m_move != null)
            {
                StopCoroutine(m_move);
                m_move = null;
            }
        }
        private void OnBotStop()
        {
            m_isActive = false;
            m_botPointer.gameObject.SetActive(false);
            if (m_move != null)
            {
                StopCoroutine(m_move);
                m_move = null;
            }
        }
        private void OnPlayerClick(LevelItem item)
        {
            // This applies only when CardSpot is 0. If the player activates an item from the
            // current list that the bot has not clicked, the bot abandons its move and refetches.
            if(m_levelModel.CardSpot == 0)
            {
                foreach (var row in m_hoElements)
                {
                    if (row == item && !row.IsActiveByBot)
                    {
                        if (m_move != null)
                            StopCoroutine(m_move);
                        AnalyzeItems();
                        break;
                    }
                }
            }
        }
        private void MoveToCurrentTarget()
        {
            if (m_isActive)
            {
                m_move = StartCoroutine(Move());
            }
        }
        private void OnMoveFinish()
        {
            BotClick();
        }
        private void BotClick()
        {
            // When CardSpot is 0, one arrival flags every item as activated by the bot; otherwise
            // only the current item gets the card flag.
            if (m_levelModel.CardSpot == 0)
            {
                foreach(var item in m_hoElements)
                {
                    item.IsActiveByBot = true;
                }
            }
            else
            {
                m_hoElements[m_index].IsActiveByBotCard = true;
            }
            // On "halves" levels the targets are the sprite transforms of the first entry, and the
            // event gets a position. For example, with 2 transforms the bot clicks index 0, then
            // 1, then refetches when the index reaches 2.
            if (m_levelModel.Type == "halves")
            {
                Singleton<ApplicationContainer>.Instance.EventHolder
                    .OnBotClickHalves((m_hoElements[0] as Level.HO.HO_Halves).spriteTransforms[m_index].position);
                m_index++;
                if (m_index >= (m_hoElements[0] as Level.HO.HO_Halves).spriteTransforms.Count)
                {
                    AnalyzeItems();
                    return;
                }
                else
                {
                    MoveToCurrentTarget();
                }
            }
            else
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnBotClick(m_hoElements[m_index] as LevelItem);
                m_index++;
                if (m_index >= m_hoElements.Count)
                {
                    AnalyzeItems();
                }
                else
                {
                    MoveToCurrentTarget();
                }
            }
        }
        private IEnumerator Move()
        {
            // Targets are read after this wait, so they reflect any changes made during it.
            yield return new WaitForSeconds(m_waitTime);
            Vector3 itemPosition;
            Vector3 endPosition;
            if (m_levelModel.Type == "halves")
            {
                itemPosition = (m_hoElements[0] as Level.HO.HO_Halves).spriteTransforms[m_index].position;
                endPosition = new Vector3(itemPosition.x, itemPosition.y, 100);
            }
            else
            {
                itemPosition = m_hoElements[m_index].transform.position;
                endPosition = new Vector3(itemPosition.x, itemPosition.y, 100);
            }
            var move = true;
            while (move)
            {
                // MoveTowards moves at most deltaTime × speed per frame and lands exactly on the
                // target, so the equality check ends the loop. At speed 10 and 60 fps that is
                // about 0.17 units per frame.
                m_botPointer.position = Vector3.MoveTowards(m_botPointer.position, endPosition, Time.deltaTime * m_moveSpeed);
                if (m_botPointer.position == endPosition)
                {
                    move = false;
                    // The finish handler can start the next Move and store it in m_move before
                    // this coroutine's last frame.
                    yield return new WaitForSeconds(m_clickDelay);
                    m_OnMoveFinishEvent?.Invoke();
                }
                yield return null;
            }
        }
        private void OnDestroy()
        {
            // These four subscriptions go to the shared event holder, so they are removed here, or
            // the holder would still call this destroyed component.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActiveEvent -= OnPlayerClick;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStopEvent -= OnBotStop;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotWaitEvent -= OnBotWait;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotResumeEvent -= OnBotResume;
        }
    }
}
