/*
 * Serializable inspector entry holding a string key, a sprite and a position that
 * ExtendedSpriteContainer turns into one dictionary entry. The position starts at the origin, and
 * code can read all three values but not change them.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    [Serializable]
    public class ExtendedSpriteNode
    {
        [SerializeField]
        private string m_key;

        [SerializeField]
        private Sprite m_sprite;

        [SerializeField]
        private Vector2 m_position = Vector2.zero;

        public string Key
        {
            get
            {
                return m_key;
            }
        }

        public Sprite Sprite
        {
            get
            {
                return m_sprite;
            }
        }

        public Vector2 Position
        {
            get
            {
                return m_position;
            }
        }
    }
}
