/*
 * Inspector-configured map from string keys to groups of prefabs, each group being a list of
 * GameObjects. Initialize copies each node into a dictionary once. Key-based members read that
 * dictionary and need Initialize first, while the integer indexer reads the serialized list. The
 * lists are stored by reference, not copied.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.System.Tools
{
    /// <summary>
    /// Отвечает за хранение префабов
    /// </summary>
    internal class PrefabListContainer : MonoBehaviour, IContainer<List<GameObject>>
    {
        #region private

        /// <summary>
        /// Entries edited in the inspector; their order is the order the integer indexer uses.
        /// </summary>
        [SerializeField]
        private List<PrefabListNode> m_list;

        /// <summary>
        /// Guards Initialize so the dictionary is built only once.
        /// </summary>
        private bool m_isInitialized = false;

        private Dictionary<string, List<GameObject>> m_container;

        #endregion private

        #region IContainer implementation

        public bool IsInitialized
        {
            get
            {
                return m_isInitialized;
            }
        }

        public ICollection<string> Keys
        {
            get
            {
                return m_container.Keys;
            }
        }

        public ICollection<List<GameObject>> Values
        {
            get
            {
                return m_container.Values;
            }
        }

        public int Count
        {
            get
            {
                return m_container.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        public List<GameObject> this[string key]
        {
            get
            {
                // Returns the same List instance the node holds, so a caller that adds or removes
                // items changes the stored group. An unknown key throws KeyNotFoundException.
                return m_container[key];
            }
        }

        public List<GameObject> this[int index]
        {
            get
            {
                // Works before Initialize because it reads the serialized list; an index out of
                // range throws.
                return m_list[index].Value;
            }
        }

        public void Initialize()
        {
            if (!m_isInitialized)
            {
                m_container = new Dictionary<string, List<GameObject>>();

                for (int i = 0; i < m_list.Count; i++)
                {
                    // Add throws on a duplicate or null key, and the flag then stays false.
                    m_container.Add(m_list[i].Key, m_list[i].Value);
                }

                m_isInitialized = true;
            }
        }

        public bool ContainsKey(string key)
        {
            return m_container.ContainsKey(key);
        }

        public bool ContainsValue(List<GameObject> value)
        {
            return m_container.ContainsValue(value);
        }

        public bool Contains(KeyValuePair<string, List<GameObject>> item)
        {
            return m_container.Contains(item);
        }

        public void CopyTo(KeyValuePair<string, List<GameObject>>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, List<GameObject>>>)m_container).CopyTo(array, arrayIndex);
        }

        #endregion IContainer implementation
    }
}
