/*
 * Card-stack contract that a Unity component can implement directly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level
{
    public interface ICardController
    {
        /// <summary>
        /// Lowercase to match Component.transform, so a MonoBehaviour already satisfies it.
        /// </summary>
        Transform transform { get; }

        void DestroyAllStacks();
        void InitializeStack(List<Card> cardsList, bool cardsFaceUp, bool stackClosed);
    }
}
