using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level
{
    // SKELETON: to be written (issue 5).
    public class CardsController : MonoBehaviour
    {
        public bool IsFalseCard { get; private set; }

        public void Initialize(List<Card> playerCards, int falseCardCount, bool autohintForFalseCard, List<Card> botCards = null, Card centralCard = null)
        {
        }

        public void UnInitEvents()
        {
        }

        public void DestroyMagicAnimation()
        {
        }

        public void ShiftFirstCard()
        {
        }

        public void ShiftFirstCardBot()
        {
        }
    }
}
