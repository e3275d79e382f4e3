/*
 * Inspector-configured map from string keys to prefab GameObjects. Initialize copies each
 * serialized node into a dictionary once. Keys, Values, Count, the string indexer and the Contains
 * methods read that dictionary and need Initialize first; the integer indexer reads the serialized
 * list instead. Unlike the sprite containers, a missing key has no "default" fallback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.System.Tools
{
    /// <summary>
    /// Отвечает за хранение префабов
    /// </summary>
    internal class PrefabContainer : MonoBehaviour, IContainer<GameObject>
    {
        #region private

        /// <summary>
        /// Entries edited in the inspector; their order is the order the integer indexer uses.
        /// </summary>
        [SerializeField]
        private List<PrefabNode> m_list;

        /// <summary>
        /// Guards Initialize so the dictionary is built only once.
        /// </summary>
        private bool m_isInitialized = false;

        private Dictionary<string, GameObject> m_container;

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

        public ICollection<GameObject> Values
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

        public GameObject this[string key]
        {
            get
            {
                // Throws KeyNotFoundException for an unknown key; call ContainsKey first when a
                // key may be absent.
                return m_container[key];
            }
        }

        public GameObject this[int index]
        {
            get
            {
                // Reads the list directly, so it works before Initialize; an index out of range
                // throws ArgumentOutOfRangeException.
                return m_list[index].Value;
            }
        }

        public void Initialize()
        {
            if (!m_isInitialized)
            {
                m_container = new Dictionary<string, GameObject>();

                for (int i = 0; i < m_list.Count; i++)
                {
                    // A duplicate or null key makes Add throw before the flag is set, so a later
                    // call rebuilds the dictionary from scratch.
                    m_container.Add(m_list[i].Key, m_list[i].Value);
                }

                m_isInitialized = true;
            }
        }

        public bool ContainsKey(string key)
        {
            return m_container.ContainsKey(key);
        }

        public bool ContainsValue(GameObject value)
        {
            return m_container.ContainsValue(value);
        }

        public bool Contains(KeyValuePair<string, GameObject> item)
        {
            return m_container.Contains(item);
        }

        public void CopyTo(KeyValuePair<string, GameObject>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, GameObject>>)m_container).CopyTo(array, arrayIndex);
        }

        #endregion IContainer implementation
    }
}
