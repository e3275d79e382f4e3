/*
 * Serializable inspector entry pairing a string key with a list of GameObjects, which
 * PrefabListContainer loads into its dictionary. Code can read both values but not change them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    [Serializable]
    internal class PrefabListNode
    {
        [SerializeField]
        private string m_key;

        [SerializeField]
        private List<GameObject> m_value;

        public string Key
        {
            get
            {
                return m_key;
            }
        }

        public List<GameObject> Value
        {
            get
            {
                return m_value;
            }
        }
    }
}
