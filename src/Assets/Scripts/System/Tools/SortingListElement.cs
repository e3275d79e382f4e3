using Assets.Scripts.System.Application;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    /// <summary>
    /// Класс, представляющий из себя один из элементов Scriptable Object'а спрайтов в
    ///меню сортировщика
    /// </summary>
    [Serializable]
    internal class SortingListElement
    {
        /// <summary>
        /// One box type together with its sprites for the sorter menu. These are public fields,
        /// filled in the inspector.
        /// </summary>
        [SerializeField]
        public BoxType Type;

        [SerializeField]
        public List<Sprite> Sprites;
    }
}
