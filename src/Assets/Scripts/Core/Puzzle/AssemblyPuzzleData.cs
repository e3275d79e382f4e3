/*
 * Holds a puzzle prefab's tiles and its assembled picture for AssemblyPuzzle to read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Puzzle
{
    internal class AssemblyPuzzleData : MonoBehaviour
    {
        [SerializeField]
        private List<AssemblyPuzzleItem> m_tiles;
        [SerializeField]
        private SpriteRenderer m_assembled;

        public List<AssemblyPuzzleItem> Tiles { get { return m_tiles; } }
        public SpriteRenderer Assembled { get { return m_assembled; } }

        /// <summary>
        /// Editor menu command that records each tile's current local position as its true
        /// position.
        /// </summary>
        [ContextMenu("Set True Position For Puzzles")]
        private void SetTruePositionInInspector()
        {
            foreach (AssemblyPuzzleItem item in Tiles)
                item.SetTruePositionInInspector();
        }


    }
}
