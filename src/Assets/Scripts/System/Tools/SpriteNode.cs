/*
 * Serializable inspector entry pairing a string key with a sprite for SpriteContainer. Entries can
 * be sorted by key, and the key can be changed from code.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    [Serializable]
    internal class SpriteNode : IComparable<SpriteNode>
    {
        [SerializeField]
        private string m_key;

        [SerializeField]
        private Sprite m_value;

        public string Key
        {
            get
            {
                return m_key;
            }
            // Changing the key after the container's Initialize does not reach the dictionary,
            // which kept the old key string.
            set
            {
                m_key = value;
            }
        }

        public Sprite Value
        {
            get
            {
                return m_value;
            }
        }

        public int CompareTo(SpriteNode other)
        {
            // Culture-sensitive string comparison; a null Key on this node throws
            // NullReferenceException.
            return Key.CompareTo(other.Key);
        }
    }
}
