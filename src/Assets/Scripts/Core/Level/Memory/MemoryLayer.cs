/*
 * Holds one layer of memory cards set up in the scene. Initialize assigns sprites and pair keys to
 * its cards at random positions and adds every initialized card to the list the level passed in.
 * Each pair gets one sprite from the level's picker and a key equal to the pair's number within
 * the layer. ActiveLayer enables or disables the cards' colliders so that only the top layer takes
 * clicks.
 */
using Assets.Scripts.System.Application;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Level.Memory
{
    public class MemoryLayer : MonoBehaviour
    {
        [SerializeField]
        private List<MemoryItem> m_items;
        private Func<Sprite> m_getSprite;
        private List<int> m_usedIndexItem = new List<int>();
        
        public List<MemoryItem> Items
        {
            get
            {
                return m_items;
            }
        }

        public void Initialize(Func<Sprite> getSprite, List<MemoryItem> items)
        {
            m_getSprite = getSprite;
            InitEvent();
            SetSprite(items);
        }

        /// <summary>
        /// Called by the level when this layer has been cleared. It destroys the whole layer
        /// object.
        /// </summary>
        public void OnDestroy()
        {
            UnInitEvent();
            Destroy(gameObject);
        }

        /// <summary>
        /// For each of the Count/2 pairs, it takes one sprite and places it on two random unused
        /// cards with key i. With an odd card count, the last card stays uninitialized. Keys
        /// restart at 0 in every layer.
        /// </summary>
        void SetSprite(List<MemoryItem> items)
        {
            for (int i = 0; i < (m_items.Count/2); i++)
            {
                Sprite sprite = m_getSprite.Invoke();
                for (int j = 0; j < 2; j++)
                {
                    int index = GetIndex();
                    m_items[index].Initialize(sprite, ElementType.MemoryItem, i);
                    items.Add(m_items[index]);
                }
            }
        }

        /// <summary>
        /// Retries random indices until it finds one not yet used, so each card is picked once. The
        /// used list is never cleared, so a layer can be filled only once.
        /// </summary>
        private int GetIndex()
        {
            int index = -1;
            if (m_items.Count > 0)
            {
                do
                {
                    index = UnityEngine.Random.Range(0, m_items.Count);
                } while (m_usedIndexItem.Contains(index));
                m_usedIndexItem.Add(index);
            }
            return index;
        }

        private void InitEvent()
        {
        }

        private void UnInitEvent()
        {
        }

        /// <summary>
        /// Switching the BoxCollider controls whether the cards receive OnMouseDown clicks.
        /// </summary>
        public void ActiveLayer(bool active)
        {
            foreach (MemoryItem it in m_items)
            {
                it.GetComponent<BoxCollider>().enabled = active;
            }
        }
    }
}
