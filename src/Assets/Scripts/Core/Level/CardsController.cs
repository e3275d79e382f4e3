using Assets.Scripts.System.Application;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level
{
    /// <summary>
    /// Card mode of the hidden-object level: a found pair lays the finder's top card on the central
    /// card, and the stack that runs out first wins (the player's) or loses (the bot's) the level.
    /// </summary>
    public class CardsController : MonoBehaviour
    {
        [SerializeField]
        private Transform m_playerStackAnchor;

        [SerializeField]
        private Transform m_botStackAnchor;

        [SerializeField]
        private Transform m_centralStackAnchor;

        [SerializeField]
        private GameObject m_magicAnimationObject;

        // In every list the last card is the top one.
        private List<Card> m_playerCards = new List<Card>();
        private List<Card> m_botCards = new List<Card>();
        private List<Card> m_centralCards = new List<Card>();

        private List<GameObject> m_magicAnimations = new List<GameObject>();

        private bool m_hasBot;
        private int m_falseCardCount;
        private int m_falseCardIndex;
        private bool m_autohintForFalseCard;
        private bool m_isCardMoving;

        public bool IsFalseCard { get; private set; }

        /// <summary>
        /// Stacks the cards, all closed. HO_Builder builds the player's cards as a chain in which
        /// neighbours share one pair, and the last built card is dealt first, so the pair on show is
        /// always the largest key (the one LevelHO.OnHint points at). The central card of a bot duel
        /// waits on top of the player's stack and is dealt the same way.
        /// </summary>
        public void Initialize(List<Card> playerCards, int falseCardCount, bool autohintForFalseCard, List<Card> botCards = null, Card centralCard = null)
        {
            m_playerCards = new List<Card>(playerCards);
            m_botCards = botCards != null ? new List<Card>(botCards) : new List<Card>();
            m_centralCards.Clear();
            m_hasBot = botCards != null;

            if (centralCard != null)
            {
                m_playerCards.Add(centralCard);
            }

            m_falseCardCount = falseCardCount;
            m_autohintForFalseCard = autohintForFalseCard;
            IsFalseCard = false;
            m_isCardMoving = false;

            BlockAllCards();
            PlaceStack(m_playerCards, m_playerStackAnchor);
            PlaceStack(m_botCards, m_botStackAnchor);

            ApplicationContainer.Instance.EventHolder.OnChangeCardMovingEvent += ChangeCardMoving;
            ApplicationContainer.Instance.EventHolder.ShowMagicForCardEvent += ShowMagicForCard;
            ApplicationContainer.Instance.EventHolder.BlockAllCardsEvent += BlockAllCards;
            ApplicationContainer.Instance.EventHolder.OnSkipCardButtonClickEvent += SkipCard;
        }

        /// <summary>
        /// Moves and magic still running belong to the cards being rebuilt, so they are stopped too.
        /// </summary>
        public void UnInitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnChangeCardMovingEvent -= ChangeCardMoving;
            ApplicationContainer.Instance.EventHolder.ShowMagicForCardEvent -= ShowMagicForCard;
            ApplicationContainer.Instance.EventHolder.BlockAllCardsEvent -= BlockAllCards;
            ApplicationContainer.Instance.EventHolder.OnSkipCardButtonClickEvent -= SkipCard;
            StopAllCoroutines();
            DestroyMagicAnimation();
        }

        public void DestroyMagicAnimation()
        {
            foreach (GameObject magic in m_magicAnimations)
            {
                Destroy(magic);
            }
            m_magicAnimations.Clear();
        }

        /// <summary>
        /// Level without a bot: the first card goes to the centre, and the first pair is open.
        /// </summary>
        public void ShiftFirstCard()
        {
            ShiftToCentral(m_playerCards, () =>
            {
                OpenCards();
                ApplicationContainer.Instance.EventHolder.OnShowAutoHint();
            });
        }

        /// <summary>
        /// Bot duel: the central card goes to the centre, and the bot, idle since it started, is
        /// woken up.
        /// </summary>
        public void ShiftFirstCardBot()
        {
            ShiftToCentral(m_playerCards, () =>
            {
                OpenCards();
                ApplicationContainer.Instance.EventHolder.OnBotResume();
                ApplicationContainer.Instance.EventHolder.OnShowAutoHint();
            });
        }

        /// <summary>
        /// Raised when a matched item has reached its partner. The winner's top card is laid on the
        /// central pile; isTargetPlayerPortrait tells whose it is (always the player without a bot).
        /// </summary>
        private void ShowMagicForCard(Vector3 position, bool isTargetCounter, bool isTargetPlayerPortrait)
        {
            List<Card> stack = isTargetPlayerPortrait ? m_playerCards : m_botCards;
            int pairsLeft = stack.Count - 1;
            Vector3 target = isTargetCounter ? ApplicationContainer.Instance.UIController.MatchCounterPosition :
                (isTargetPlayerPortrait ? ApplicationContainer.Instance.UIController.PlayerPortraitPosition : ApplicationContainer.Instance.UIController.BotPortraitPosition);

            ShowMagic(position, target, () =>
            {
                if (isTargetCounter)
                {
                    ApplicationContainer.Instance.EventHolder.OnChangePairInIngamePanel(pairsLeft);
                }
            });

            ShiftToCentral(stack, () =>
            {
                if (stack.Count == 0)
                {
                    if (isTargetPlayerPortrait)
                    {
                        ApplicationContainer.Instance.EventHolder.OnCardLevelComplete();
                    }
                    else
                    {
                        ApplicationContainer.Instance.EventHolder.OnCardLevelLose();
                    }
                }
                else if (m_hasBot)
                {
                    OpenCards();
                    ApplicationContainer.Instance.EventHolder.OnBotResume();
                }
                else
                {
                    ShowTopCard();
                }
            });
        }

        /// <summary>
        /// May put a false card on top: one from deeper in the stack, which shares no item with the
        /// central card. The chance gives every later reveal with a card left beneath an equal share
        /// of the false cards still due, so all of them are shown when the stack allows it.
        /// </summary>
        private void ShowTopCard()
        {
            if (m_falseCardCount > 0 && m_playerCards.Count > 1 && UnityEngine.Random.Range(0, m_playerCards.Count - 1) < m_falseCardCount)
            {
                m_falseCardCount--;
                m_falseCardIndex = UnityEngine.Random.Range(0, m_playerCards.Count - 1);
                Card falseCard = m_playerCards[m_falseCardIndex];
                m_playerCards.RemoveAt(m_falseCardIndex);
                m_playerCards.Add(falseCard);
                IsFalseCard = true;
                m_isCardMoving = true;
                LayoutStack(m_playerCards, m_playerStackAnchor, OpenCards);
            }
            else
            {
                OpenCards();
            }
        }

        /// <summary>
        /// The skip button sends a false card back to its place; on a true card it does nothing.
        /// </summary>
        private void SkipCard()
        {
            if (IsFalseCard && !m_isCardMoving)
            {
                IsFalseCard = false;
                BlockAllCards();
                Card falseCard = m_playerCards[m_playerCards.Count - 1];
                m_playerCards.RemoveAt(m_playerCards.Count - 1);
                m_playerCards.Insert(m_falseCardIndex, falseCard);
                m_isCardMoving = true;
                LayoutStack(m_playerCards, m_playerStackAnchor, OpenCards);
            }
        }

        /// <summary>
        /// The central card is open to both sides, each top card only to its owner.
        /// </summary>
        private void OpenCards()
        {
            m_isCardMoving = false;
            m_centralCards[m_centralCards.Count - 1].SetCardAvailableForPlayer(true);
            m_centralCards[m_centralCards.Count - 1].SetCardAvailableForBot(true);
            m_playerCards[m_playerCards.Count - 1].SetCardAvailableForPlayer(true);
            if (m_hasBot)
            {
                m_botCards[m_botCards.Count - 1].SetCardAvailableForBot(true);
            }

            if (IsFalseCard && m_autohintForFalseCard)
            {
                m_autohintForFalseCard = false;
                ApplicationContainer.Instance.EventHolder.OnShowAutoHintForFalseCard();
            }
        }

        /// <summary>
        /// Raised with true when a matched item starts to fly; no card takes a tap until the next
        /// card is open.
        /// </summary>
        private void ChangeCardMoving(bool isMoving)
        {
            m_isCardMoving = isMoving;
            if (isMoving)
            {
                BlockAllCards();
            }
        }

        private void BlockAllCards()
        {
            foreach (List<Card> cards in new List<List<Card>> { m_playerCards, m_botCards, m_centralCards })
            {
                foreach (Card card in cards)
                {
                    card.SetCardAvailableForPlayer(false);
                    card.SetCardAvailableForBot(false);
                }
            }
        }

        private void ShiftToCentral(List<Card> stack, Action onFinish)
        {
            m_isCardMoving = true;
            Card card = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            m_centralCards.Add(card);
            MoveCard(card, StackPosition(m_centralStackAnchor, m_centralCards.Count - 1), onFinish);
        }

        /// <summary>
        /// The magic flies from the matched pair to the counter or a portrait, as in LevelOutsider.
        /// </summary>
        private void ShowMagic(Vector3 position, Vector3 target, Action onFinish)
        {
            GameObject magic = Instantiate(m_magicAnimationObject, transform);
            magic.transform.position = position;
            m_magicAnimations.Add(magic);

            Vector3 start = magic.transform.localPosition;
            Vector3 end = transform.InverseTransformPoint(target);
            end = new Vector3(end.x, end.y, start.z);

            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.BezierMove(
                magic.transform,
                start,
                new Vector3(start.x, end.y, start.z),
                end,
                ApplicationContainer.Instance.GlobalConst.CARD_SHIFT_DURATION,
                () =>
                {
                    m_magicAnimations.Remove(magic);
                    Destroy(magic);
                    onFinish();
                }));
        }

        /// <summary>
        /// Each card lies one thickness nearer the camera than the card below it, as in the outsider
        /// stacks.
        /// </summary>
        private Vector3 StackPosition(Transform anchor, int index)
        {
            return anchor.localPosition + ApplicationContainer.Instance.GlobalConst.STACK_SHIFT * (index + 1) * ApplicationContainer.Instance.GlobalConst.CARD_THICKNESS;
        }

        private void PlaceStack(List<Card> cards, Transform anchor)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                cards[i].transform.localPosition = StackPosition(anchor, i);
            }
        }

        private void LayoutStack(List<Card> cards, Transform anchor, Action onFinish)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                MoveCard(cards[i], StackPosition(anchor, i), i == cards.Count - 1 ? onFinish : null);
            }
        }

        private void MoveCard(Card card, Vector3 position, Action onFinish)
        {
            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove(card.transform, card.transform.localPosition, position, ApplicationContainer.Instance.GlobalConst.CARD_SHIFT_DURATION, onFinish));
        }

        private void OnDestroy()
        {
            UnInitEvents();
        }
    }
}
