/*
 * Holds the data one puzzle prefab carries: its tiles, the target outline, the manuscript and
 * frame, and the answer letters with their grid cells; the puzzle controller reads it after
 * instantiating.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

namespace Assets.Scripts.Core.Puzzle
{
    class DecryptionPuzzleData : MonoBehaviour
    {
        public List<DecryptionPuzzleItem> Tiles
        {
            get { return m_tiles; }
        }
        /// <summary>
        /// Returns a new array on each call, so callers can offset its points without changing the
        /// stored outline.
        /// </summary>
        public Vector2[] AreaPath 
        {
            get {return m_areaPath.ToArray(); }
        }
        public SpriteRenderer FrameSprite
        {
            get { return m_frameSprite; }
        }
        public Transform ManuscryptTransform
        {
            get { return m_manuscryptTransform; }
        }
        /// <summary>
        /// Joins letters in order; "K", "E", "Y" gives "KEY", which is saved and used in the
        /// decrypted-word translation key.
        /// </summary>
        public string Word
        {
            get
            {
                StringBuilder word = new StringBuilder();
                foreach(var letter in letters)
                {
                    word.Append(letter);
                }
                return word.ToString();
            }
        }

        [SerializeField]
        private List<DecryptionPuzzleItem> m_tiles;
        [SerializeField]
        private List<Vector2> m_areaPath;
        [SerializeField]
        private Transform m_manuscryptTransform;
        [SerializeField]
        private SpriteRenderer m_frameSprite;

        /// <summary>
        /// letters[i] is drawn at grid cell positions[i], so positions needs at least as many
        /// entries as letters.
        /// </summary>
        [SerializeField]
        public List<string> letters;
        [SerializeField]
        public List<Vector2> positions;
    }
}
