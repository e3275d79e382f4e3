/*
 * Animates cards between stacks, each bound by index to an anchor: stack i is laid out and moved
 * relative to m_stackAnchores[i]. The nested CardStack keeps each stack as a linked list whose
 * first card is the top. The move methods change the lists at once, then start coroutines that
 * fly, flip and settle the card, calling onFinish from an animation callback. DestroyAllStacks
 * stops these coroutines and destroys both stacked cards and cards still falling from DropTop.
 */
using System.Collections.Generic;
using Assets.Scripts.System.Tools;
using UnityEngine;
using System.Collections;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Level
{
    class AdvansedCardController : MonoBehaviour, ICardController
    {
        #region Fields

        [SerializeField]
        private List<Transform> m_stackAnchores;

        private List<CardStack> m_stacks = new List<CardStack>();

        /// <summary>
        /// Cards popped by DropTop whose fall has not ended; they belong to no stack, so
        /// DestroyAllStacks needs this list to reach them.
        /// </summary>
        private List<Card> m_droppingCards = new List<Card>();

        #endregion Fields

        #region Properties

        Transform ICardController.transform => transform;

        #endregion Properties

        #region Public methods

        /// <summary>
        /// The new stack takes the next free index, so stacks must be added in anchor order, with
        /// one anchor per stack.
        /// </summary>
        public void InitializeStack(List<Card> cardsList, bool cardsFaceUp, bool stackClosed)
        {
            int index = m_stacks.Count;
            m_stacks.Add(new CardStack(cardsList, cardsFaceUp, m_stackAnchores[index].transform.localPosition, Singleton<ApplicationContainer>.Instance.GlobalConst.STACK_SHIFT));
            m_stacks[index].RecalculatePositions();
        }

        /// <summary>
        /// Indexes of later stacks drop by one, while anchors keep their indexes.
        /// </summary>
        public void DestroyStack(int index)
        {
            m_stacks[index].Destroy();
            m_stacks.RemoveAt(index);
        }

        public void DestroyAllStacks()
        {
            // Stopping coroutines first keeps pending move and fall callbacks from running on
            // cards destroyed below.
            StopAllCoroutines();

            foreach (var dropping in m_droppingCards)
            {
                Destroy(dropping.gameObject);
            }
            m_droppingCards.Clear();

            foreach (var stack in m_stacks)
            {
                stack.Destroy();
            }

            m_stacks.Clear();
        }

        public void ShiftTopTop(int sourseStack, int destinationStack, global::System.Action onFinish = null)
        {
            var card = m_stacks[sourseStack].PopTop();
            m_stacks[destinationStack].PushTop(card);

            // Uses the new count: with 3 cards after the push, the card sits three shifts
            // from the anchor.
            var endPosition = m_stackAnchores[destinationStack].localPosition + Singleton<ApplicationContainer>.Instance.GlobalConst.STACK_SHIFT * m_stacks[destinationStack].Count * Singleton<ApplicationContainer>.Instance.GlobalConst.CARD_THICKNESS;
            // The curve ends one unit back in z from the slot, and the last 0.6 second move
            // settles the card from there.
            var middlePosition = endPosition + new Vector3(0, 0, -1);
            // The two lifted curve points are placed 4 and 8 below the lower z of the start and
            // the slot, at the x of the source and destination anchors.
            float minZ = Mathf.Min(card.transform.localPosition.z, endPosition.z);

            // The flip runs alongside the move and turns the card the way the destination stack
            // faces.
            StartCoroutine(FlipCard(card.transform, m_stacks[destinationStack].FaceUp, Singleton<ApplicationContainer>.Instance.GlobalConst.CARD_FLIP_DURATION, null));
            StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.BezierMove(
                card.transform,
                card.transform.localPosition,
                new Vector3(m_stackAnchores[sourseStack].localPosition.x, -1, minZ - 4f),
                new Vector3(m_stackAnchores[destinationStack].localPosition.x, -1, minZ - 8f),
                middlePosition,
                Singleton<ApplicationContainer>.Instance.GlobalConst.CARD_SHIFT_DURATION,
                () =>
                {
                    // onFinish runs when the curve ends, before the settling move, so callers see
                    // the card still moving.
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                    StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusMove(
                        card.transform,
                        middlePosition,
                        endPosition,
                        0.6f));
                }));
        }

        public void ShiftTopBottom(int sourseStack, int destinationStack, global::System.Action onFinish = null)
        {
            var card = m_stacks[sourseStack].PopTop();

            m_stacks[destinationStack].PushBottom(card);


            // Count / 2 is integer division: 5 cards give 2 shifts, and so do 4. The point also
            // sits 6.5 left of the anchor.
            var pushPosition = m_stackAnchores[destinationStack].localPosition + new Vector3(-6.5f, 0, 0) + Singleton<ApplicationContainer>.Instance.GlobalConst.STACK_SHIFT * (m_stacks[destinationStack].Count / 2) * Singleton<ApplicationContainer>.Instance.GlobalConst.CARD_THICKNESS;

            StartCoroutine(FlipCard(card.transform, m_stacks[destinationStack].FaceUp, Singleton<ApplicationContainer>.Instance.GlobalConst.CARD_FLIP_DURATION, null));
            StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.BezierMove(
                    card.transform,
                    card.transform.localPosition,
                    m_stackAnchores[sourseStack].localPosition + new Vector3(0, -2, -22),
                    m_stackAnchores[destinationStack].localPosition + new Vector3(-6.5f, -2, -22),
                    pushPosition,
                    Singleton<ApplicationContainer>.Instance.GlobalConst.CARD_SHIFT_DURATION,
                    () => {
                        // Settles the card onto the anchor itself, and onFinish runs right after
                        // this move starts, not when it ends.
                        StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusMove(
                            card.transform,
                            card.transform.localPosition,
                            m_stackAnchores[destinationStack].localPosition,
                            Singleton<ApplicationContainer>.Instance.GlobalConst.CARD_SHIFT_DURATION));
                        if (onFinish != null) 
                        {
                            onFinish();
                        }
                    }));
            // Runs as soon as the animations start. With the new card counted, each older card
            // moves up one slot: a stack that had 2 cards goes from 3 and 2 shifts to 4 and 3, and
            // the new card gets 1.
            m_stacks[destinationStack].RecalculatePositions();
        }

        /// <summary>
        /// The card leaves the stack at once, falls to 5 units below the source anchor and is then
        /// destroyed; m_droppingCards holds it until then.
        /// </summary>
        public void DropTop(int sourseStack)
        {
            var card = m_stacks[sourseStack].PopTop();

            var posFall = m_stackAnchores[sourseStack].localPosition + new Vector3(0, -5f, 0);
            m_droppingCards.Add(card);

            StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusMove(card.transform, card.transform.localPosition, posFall, Singleton<ApplicationContainer>.Instance.GlobalConst.CARD_SHIFT_DURATION, () =>
            {
                m_droppingCards.Remove(card);
                Destroy(card.gameObject);
            }));
        }

        /// <summary>
        /// Top is the first card in CardStack's list and Bottom the last.
        /// </summary>
        public Card GetTop(int stackIndex)
        {
            return m_stacks[stackIndex].Top;
        }

        public Card GetBottom(int stackIndex)
        {
            return m_stacks[stackIndex].Bottom;
        }

        public int GetCount(int stackIndex)
        {
            return m_stacks[stackIndex].Count;
        }

        public List<Card> GetCardList(int stackIndex)
        {
            return m_stacks[stackIndex].ToList();
        }

        #endregion Public methods

        /// <summary>
        /// Two-phase flip: scales x toward 0 over the first half of duration, turns the card face
        /// up or down, then runs the rest of duration.
        /// </summary>
        private IEnumerator FlipCard(Transform objTransform, bool faceUp, float duration, global::System.Action onFinish)
        {
            float movingTime = 0f;
            var scaleNormal = Vector3.one;
            var scaleMiddle = new Vector3(0, 1, 1);
            {
                Vector3 newForward;
                if (faceUp)
                {
                    newForward = Singleton<ApplicationContainer>.Instance.GlobalConst.FACE_UP;
                }
                else
                {
                    newForward = Singleton<ApplicationContainer>.Instance.GlobalConst.FACE_DOWN;
                }

                // movingTime is shared by both loops, so the second runs only the remaining half:
                // with duration 0.4 the first loop stops once it passes 0.2 and the second once it
                // passes 0.4.
                while (movingTime <= duration / 2)
                {
                    movingTime += Time.deltaTime;
                    objTransform.localScale = Vector3.Lerp(scaleNormal, scaleMiddle, Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.Sinus(movingTime, duration / 2));
                    yield return null;
                }

                // Facing comes from GlobalConst, not from CardStack's own FACE_UP and FACE_DOWN.
                objTransform.forward = newForward;
            }

            while (movingTime <= duration)
            {
                movingTime += Time.deltaTime;
                // Uses the same Sinus(movingTime, duration / 2) call as the first half, with
                // movingTime now past that half.
                objTransform.localScale = Vector3.Lerp(scaleNormal, scaleMiddle, Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.Sinus(movingTime, duration / 2));
                yield return null;
            }

            if (onFinish != null)
            {
                onFinish();
            }
        }
        
        /// <summary>
        /// One stack's cards, top first, with the stack's facing, anchor position and per-card
        /// shift.
        /// </summary>
        private class CardStack
        {
            #region Fields

            private DoublyLinkedList<Card> m_cardsList;
            private bool m_cardsFaceUp;
            private bool m_stackClosed;
            private Vector3 m_stackPosition;

            private Vector3 m_stackShift;
            private readonly Vector3 FACE_UP = Vector3.forward;
            private readonly Vector3 FACE_DOWN = Vector3.back;

            #endregion Fields

            #region Ctors
            /// <summary>
            /// Cards are added in list order through the same Add that PushBottom uses, so the
            /// first card in cardsList becomes Top.
            /// </summary>
            public CardStack(List<Card> cardsList, bool cardsFaceUp, Vector3 stackPosition, Vector3 stackShift)
            {
                m_cardsFaceUp = cardsFaceUp;
                m_stackPosition = stackPosition;
                m_stackShift = stackShift;

                m_cardsList = new DoublyLinkedList<Card>();
                foreach (var card in cardsList)
                {
                    m_cardsList.Add(card);
                }
            }
            #endregion Ctors

            #region Properties
            public Card Top => m_cardsList.First;
            public Card Bottom => m_cardsList.Last;
            public int Count => m_cardsList.Count;
            public bool FaceUp => m_cardsFaceUp;
            public bool StackClosed => m_stackClosed;
            #endregion Properties

            #region Public methods
            public void PushTop(Card item)
            {
                m_cardsList.AddFirst(item);
            }

            public void PushBottom(Card item)
            {
                m_cardsList.Add(item);
            }

            public Card PopTop()
            {
                var buf = m_cardsList.First;
                m_cardsList.Remove(buf);
                return buf;
            }

            public Card PopBottom()
            {
                var buf = m_cardsList.Last;
                m_cardsList.Remove(buf);
                return buf;
            }

            public List<Card> ToList()
            {
                return m_cardsList.ToList();
            }

            /// <summary>
            /// Destroys every card's object, bottom first; the linked list itself is left as is,
            /// and both callers drop the stack afterwards.
            /// </summary>
            public void Destroy()
            {
                var cards = m_cardsList.ToList();
                for (int i = cards.Count - 1; i >= 0; i--)
                {
                    UnityEngine.Object.Destroy(cards[i].gameObject);
                    cards.Remove(cards[i]);
                }
            }

            /// <summary>
            /// Snaps every card to its slot and facing: the card at index i gets Count - i shifts,
            /// so with 3 cards the top gets 3, the next 2 and the bottom 1. ShiftTopTop's end point
            /// matches the top slot.
            /// </summary>
            public void RecalculatePositions()
            {
                int i = 0;
                foreach (var card in m_cardsList)
                {
                    if (m_cardsFaceUp)
                    {
                        card.transform.forward = FACE_UP;
                    }
                    else
                    {
                        card.transform.forward = FACE_DOWN;
                    }
                    card.transform.localPosition = m_stackPosition + m_stackShift * (m_cardsList.Count - i) * Singleton<ApplicationContainer>.Instance.GlobalConst.CARD_THICKNESS;
                    i++;
                }
            }
            #endregion Public methods
        }
    }
}
