/*
 * Stores a sprite series together with the index of its out-of-line item, so callers can test a
 * chosen sprite against that item or fetch it directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.AssociativeSeries
{
    [Serializable]
    class AssociativeSeriesObjective
    {
        [SerializeField]
        private List<Sprite> m_serie;

        [SerializeField]
        private int m_outOfLine;

        /// <summary>
        /// Keeps the caller's list itself, not a copy; index must fall within the list's range.
        /// </summary>
        public AssociativeSeriesObjective(List<Sprite> serie, int index)
        {
            m_serie = serie;
            m_outOfLine = index;
        }

        public List<Sprite> Serie
        {
            get => m_serie;
        }

        public int OutOfLine
        {
            get => m_outOfLine;
        }

        /// <summary>
        /// True only when the sprite equals the entry at the stored index; an index out of range
        /// makes the list access throw.
        /// </summary>
        public bool IsOutOfLine(Sprite sprite)
        {
            return m_serie[m_outOfLine] == sprite;
        }

        public Sprite GetOutOfLineSprite()
        {
            return m_serie[OutOfLine];
        }
    }
}
