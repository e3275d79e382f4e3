/*
 * Maps string keys to sprites, built from inspector-edited nodes. Initialize copies each node into
 * a dictionary once. Key-based members and GetDictionary read that dictionary and need Initialize
 * first; before it the dictionary is null. The string indexer falls back to a "default" entry,
 * while the integer indexer reads the serialized list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    public class SpriteContainer : MonoBehaviour, IContainer<Sprite>
    {
        #region private

        /// <summary>
        /// Entries edited in the inspector; their order is the order the integer indexer uses.
        /// </summary>
        [SerializeField]
        private List<SpriteNode> m_list;

        /// <summary>
        /// Guards Initialize so the dictionary is built only once.
        /// </summary>
        private bool m_isInitialized = false;

        private Dictionary<string, Sprite> m_container;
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

        public ICollection<Sprite> Values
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

        public Sprite this[string key]
        {
            get
            {
                // An unknown key returns the sprite stored under "default" if there is one. For
                // example, with keys "icon" and "default", this["x"] returns the "default" sprite.
                // Without a "default" entry it throws KeyNotFoundException.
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

        public Sprite this[int index]
        {
            get
            {
                // Reads the list, not the dictionary, so it works before Initialize; an index out
                // of range throws.
                return m_list[index].Value;
            }
        }

        public void Initialize()
        {
            if (!m_isInitialized)
            {
                m_container = new Dictionary<string, Sprite>();

                for (int i = 0; i < m_list.Count; i++)
                {
                    // A duplicate or null key makes Add throw before the flag is set, so a later
                    // call rebuilds from scratch.
                    m_container.Add(m_list[i].Key, m_list[i].Value);
                }

                m_isInitialized = true;
            }
        }

        public bool ContainsKey(string key)
        {
            return m_container.ContainsKey(key);
        }

        public bool ContainsValue(Sprite value)
        {
            return m_container.ContainsValue(value);
        }

        public bool Contains(KeyValuePair<string, Sprite> item)
        {
            return m_container.Contains(item);
        }

        public void CopyTo(KeyValuePair<string, Sprite>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, Sprite>>)m_container).CopyTo(array, arrayIndex);
        }

        #endregion IContainer implementation

        /// <summary>
        /// Returns the internal dictionary itself, not a copy, so edits by a caller change what
        /// every lookup sees. It is null before Initialize.
        /// </summary>
        public Dictionary<string, Sprite> GetDictionary()
        {
            return m_container;
        }
    }
}
