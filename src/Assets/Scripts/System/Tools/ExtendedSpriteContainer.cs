/*
 * Maps string keys to a sprite paired with a 2D position, built from a list of nodes edited in the
 * Unity inspector. Initialize copies each node into a dictionary once. Every key-based member
 * reads that dictionary, so Keys, Values, Count, the string indexer and the Contains methods need
 * Initialize first; before it the dictionary is null. The integer indexer reads the serialized
 * list directly and works without Initialize.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    public class ExtendedSpriteContainer : MonoBehaviour, IContainer<KeyValuePair<Sprite, Vector2>>
    {
        #region private

        /// <summary>
        /// Set only at the end of a successful Initialize, so later calls don't rebuild the
        /// dictionary.
        /// </summary>
        private bool m_IsInitialized;

        /// <summary>
        /// Source entries edited in the inspector; their order is the order the integer indexer
        /// uses.
        /// </summary>
        [SerializeField]
        private List<ExtendedSpriteNode> m_list;

        private Dictionary<string, KeyValuePair<Sprite, Vector2>> m_container;

        #endregion private

        #region IContainer implementation

        public bool IsInitialized
        {
            get
            {
                return m_IsInitialized;
            }
        }

        public ICollection<string> Keys
        {
            get
            {
                return m_container.Keys;
            }
        }

        public ICollection<KeyValuePair<Sprite, Vector2>> Values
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

        public KeyValuePair<Sprite, Vector2> this[string key]
        {
            get
            {
                // A missing key falls back to the entry stored under "default", and lookup throws
                // only when neither exists. For example, with keys "a" and "default", this["b"]
                // returns the "default" pair.
                if (m_container.ContainsKey(key))
                {
                    return m_container[key];
                }
                else if (m_container.ContainsKey("default"))
                {
                    return m_container["default"];
                }

                throw new KeyNotFoundException();
            }
        }
        public KeyValuePair<Sprite, Vector2> this[int index]
        {
            get
            {
                // Builds the pair from the list entry rather than the dictionary, so it does not
                // depend on Initialize; an index outside the list throws
                // ArgumentOutOfRangeException.
                return new KeyValuePair<Sprite, Vector2>(m_list[index].Sprite, m_list[index].Position);
            }
        }

        public void Initialize()
        {
            if (!m_IsInitialized)
            {
                m_container = new Dictionary<string, KeyValuePair<Sprite, Vector2>>();

                for (int i = 0; i < m_list.Count; i++)
                {
                    // Add throws on a duplicate or null key, which leaves the loop before the flag
                    // is set; a later call then starts over with a new dictionary.
                    m_container.Add(m_list[i].Key, new KeyValuePair<Sprite, Vector2>(m_list[i].Sprite, m_list[i].Position));
                }

                m_IsInitialized = true;
            }
        }

        public bool ContainsKey(string key)
        {
            return m_container.ContainsKey(key);
        }

        public bool ContainsValue(KeyValuePair<Sprite, Vector2> value)
        {
            return m_container.ContainsValue(value);
        }

        public bool Contains(KeyValuePair<string, KeyValuePair<Sprite, Vector2>> item)
        {
            return m_container.Contains(item);
        }

        public void CopyTo(KeyValuePair<string, KeyValuePair<Sprite, Vector2>>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, KeyValuePair<Sprite, Vector2>>>)m_container).CopyTo(array, arrayIndex);
        }

        #endregion IContainer implementation
    }
}
