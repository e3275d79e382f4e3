/*
 * Drives one memory card that flips on click and pairs up with another card through the shared
 * event holder. Clicking a face-down card blocks input, rotates it face-up and then broadcasts
 * that it is active. Any other face-up card compares keys: a mismatch flips both back, and a match
 * plays the pair animation on both and reports the pair. The blocker is raised during each
 * animation and lowered in its completion callback. Each card also destroys itself when the
 * destroy-item event is raised.
 */
using Assets.Scripts.System.Application;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Level.Memory
{
    public class MemoryItem : LevelItem
    {
        /// <summary>
        /// Stays -1 until Initialize sets the pair key; two cards match when their keys are equal.
        /// </summary>
        private int m_key = -1;

        public int Key
        {
            get
            {
                return m_key;
            }
        }

        
        /// <summary>
        /// Subscribes the card to events, so calling this twice on one card adds its handlers
        /// twice.
        /// </summary>
        public void Initialize(Sprite sprite, ElementType elementType, int key)
        {
            InitEvent();
            m_spriteRenderer.sprite = sprite;
            m_currentType = elementType;
            m_key = key;
        }

        
        public void UnActive()
        {
            ApplicationContainer.Instance.EventHolder.OnShowHidBlock(true);
            ApplicationContainer.Instance.AudioController.PlaySound("ho/activate_4");
            RotateTo(Vector3.zero, 0.4f, delegate
            {
                m_isActive = false;
                ApplicationContainer.Instance.EventHolder.OnShowHidBlock(false);
            });
        }

        /// <summary>
        /// Moves the card to z -5, grows it by 0.5 on each axis over 0.4 s and then shrinks it to
        /// zero over another 0.4 s. After that it lowers the blocker and destroys the card.
        /// </summary>
        public void MatchItem()
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -5);

            Vector2 size = new Vector2(transform.localScale.x, transform.localScale.y);
            
            ScaleTo(size + new Vector2(0.5f,0.5f), 0.4f, delegate
            {
                ScaleTo(Vector2.zero, 0.4f, delegate
                {
                    ApplicationContainer.Instance.EventHolder.OnShowHidBlock(false);
                    DestroyObg();
                });
            });
        }

        /// <summary>
        /// The blocker is raised before either branch runs, and each branch's animation callback
        /// lowers it. Clicking a card that is already face-up flips it back down.
        /// </summary>
        private void OnMouseDown()
        {
            ApplicationContainer.Instance.EventHolder.OnShowHidBlock(true);
            if (!m_isActive)
            {
                ApplicationContainer.Instance.AudioController.PlaySound("ho/activate_2");
                RotateTo(new Vector3(180,0,0), 0.4f, delegate
                {
                    m_isActive = true;
                    ApplicationContainer.Instance.EventHolder.OnShowHidBlock(false);
                    ApplicationContainer.Instance.EventHolder.OnItemActive(this);
                });
            }
            else
            {
                UnActive();
            }
        }
    
        private void InitEvent()
        {
            ApplicationContainer.Instance.EventHolder.OnItemActiveEvent += OnChavkActiveItem;
            ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent += DestroyObg;
        }

        /// <summary>
        /// Every card receives the broadcast, but only an already face-up card other than the
        /// sender acts on it, so one card handles each newly revealed card. The cast assumes every
        /// active item is a MemoryItem.
        /// </summary>
        private void OnChavkActiveItem(LevelItem item)
        {
            if (item != this && m_isActive)
            {
                if (((MemoryItem)item).Key != m_key)
                {
                    UnActive();
                    ((MemoryItem)item).UnActive();
                }
                else
                {
                    ApplicationContainer.Instance.EventHolder.OnShowHidBlock(true);
                    ApplicationContainer.Instance.AudioController.PlaySound("ho/pair_find_1");
                    MatchItem();
                    ((MemoryItem)item).MatchItem();
                    // This report lets the level remove both cards from its unmatched list and add
                    // score.
                    ApplicationContainer.Instance.EventHolder.OnItemMatch(new List<MemoryItem>() { ((MemoryItem)item), this });
                }
            }
        }

        private void UnInitEvents()
        {
            if(ApplicationContainer.Instance != null)
            {
                ApplicationContainer.Instance.EventHolder.OnItemActiveEvent -= OnChavkActiveItem;
                ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent -= DestroyObg;
            }

        }

        private void DestroyObg()
        {
            UnInitEvents();

            Destroy(gameObject);
        }

        /// <summary>
        /// The guard in UnInitEvents skips unsubscribing when the application container no longer
        /// exists.
        /// </summary>
        private void OnDestroy()
        {
            if (this != null)
            {
                UnInitEvents();
            }
        }
    }
}
