/*
 * Serializable inspector entry pairing a string key with a GameObject for PrefabContainer. Entries
 * can be sorted by key.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    [Serializable]
    internal class PrefabNode : IComparable<PrefabNode>
    {
        [SerializeField]
        private string m_key;

        [SerializeField]
        private GameObject m_value;

        public string Key
        {
            get
            {
                return m_key;
            }
        }

        public GameObject Value
        {
            get
            {
                return m_value;
            }
        }

        public int CompareTo(PrefabNode other)
        {
            // Uses string.CompareTo, which is culture-sensitive. A null Key on this node throws
            // NullReferenceException.
            return Key.CompareTo(other.Key);
        }
    }
}
