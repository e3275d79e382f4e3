/*
 * Builds a card-matching layout from a table of symbol-number strings, where each string is one
 * card layout. It picks as many distinct random sprites as there are layouts, and the symbol
 * numbers index into that set. It then creates a top row of cards, a bottom row and one central
 * card, each from a different layout. Every item placed on a card is also filed in a shared
 * dictionary under its symbol number, so items showing the same symbol on different cards are
 * grouped together. BuildCardSpotBot runs these steps in order and hands the three card groups to
 * the cards controller.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.HO;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Builders
{
    public class CardSpotBotBuilder
    {
        /// <summary>
        /// Sprites picked for this level, one per layout row; symbol numbers from the layouts index
        /// into it.
        /// </summary>
        private List<Sprite> m_spritesPoolList;

        private List<int> m_usedSpriteIndexes;
        /// <summary>
        /// Layout rows already given to a card. All GenerateCardNumbers calls of one build share
        /// it, so no two cards repeat a layout.
        /// </summary>
        private List<int> m_usedCardIndexes;

        public CardSpotBotBuilder()
        {

        }

        /// <summary>
        /// ItemsOnCard chooses the layout table, and only the values 6 and 8 select one. The sprite
        /// pool must hold at least as many sprites as the table has rows, and symbol numbers must
        /// stay within that row count. 2*CardSpot+1 must not exceed the row count, or the retry
        /// loops below cannot finish.
        /// </summary>
        public void BuildCardSpotBot(LevelModel levelModel, 
            Dictionary<int, List<LevelItem>> itemsDictionary, 
            CardsController cardsController, 
            ref List<Card> cardsList, 
            ref List<Card> cardsListBot, 
            ref List<Card> centralCard,
            GameObject cardObject,
            GameObject itemObject, 
            List<Sprite> spritesPoolList)
        {
            List<List<int>> cardsElementsDataList = null;

            if (levelModel.ItemsOnCard == 6)
            {
                cardsElementsDataList = GenerateCardElements(Singleton<ApplicationContainer>.Instance.GlobalConst.SIX_ITEMS_CARDS);
            }

            if (levelModel.ItemsOnCard == 8)
            {
                cardsElementsDataList = GenerateCardElements(Singleton<ApplicationContainer>.Instance.GlobalConst.EIGHT_ITEMS_CARDS);
            }

            int cardItemIndex = 0;

            m_usedSpriteIndexes = new List<int>();
            m_usedCardIndexes = new List<int>();
            m_spritesPoolList = new List<Sprite>();

            // Draws distinct random sprites, one per layout row, so each symbol number maps to its
            // own sprite.
            for (int i = 0; i < cardsElementsDataList.Count; i++)
            {
                do
                {
                    cardItemIndex = UnityEngine.Random.Range(0, spritesPoolList.Count);
                }
                while (m_usedSpriteIndexes.Contains(cardItemIndex));

                m_usedSpriteIndexes.Add(cardItemIndex);
                m_spritesPoolList.Add(spritesPoolList[cardItemIndex]);
            }

            // The three groups draw from one used-index list, so the top, bottom and central cards
            // all get different layouts.
            var cardsListIndexes = GenerateCardNumbers(levelModel.CardSpot);
            var cardsListBotIndexes = GenerateCardNumbers(levelModel.CardSpot);

            var centralCardIndex = GenerateCardNumbers(1);

            cardsList = GenerateCards(levelModel, itemsDictionary, cardsListIndexes, cardsElementsDataList, cardsController, cardObject, itemObject);
            cardsListBot = GenerateCards(levelModel, itemsDictionary, cardsListBotIndexes, cardsElementsDataList, cardsController, cardObject, itemObject);
            centralCard = GenerateCards(levelModel, itemsDictionary, centralCardIndex, cardsElementsDataList, cardsController, cardObject, itemObject);

            cardsController.Initialize(cardsList, 0, false, cardsListBot, centralCard[0]);
        }

        /// <summary>
        /// Splits each row on single spaces and makes each number zero-based, so "1 5 9" becomes
        /// [0, 4, 8]. A token that does not parse, such as the empty one left by a double space,
        /// gives 0 and so becomes -1.
        /// </summary>
        private List<List<int>> GenerateCardElements(List<string> stringList)
        {
            char separator = ' ';
            string[] splittedString = null;
            int intValue = 0;
            List<List<int>> intCardsList = new List<List<int>>();

            for (int i = 0; i < stringList.Count; i++)
            {
                List<int> intLine = new List<int>();
                splittedString = stringList[i].Split(separator);

                for (int j = 0; j < splittedString.Length; j++)
                {
                    int.TryParse(splittedString[j], out intValue);
                    intLine.Add(intValue - 1);
                }

                intCardsList.Add(intLine);
            }

            return intCardsList;
        }

        /// <summary>
        /// Returns cardsNumber distinct random layout indexes below the picked-sprite count,
        /// skipping any used earlier in this build.
        /// </summary>
        private List<int> GenerateCardNumbers(int cardsNumber)
        {
            int cardIndex = 0;
            List<int> CardsIndexesList = new List<int>();

            for (int i = 0; i < cardsNumber; i++)
            {
                do
                {
                    cardIndex = UnityEngine.Random.Range(0, m_spritesPoolList.Count);
                }
                while (m_usedCardIndexes.Contains(cardIndex));

                m_usedCardIndexes.Add(cardIndex);
                CardsIndexesList.Add(cardIndex);
            }

            return CardsIndexesList;
        }

        /// <summary>
        /// Creates one card per layout index under the controller and one item per symbol under the
        /// card, with the symbol's sprite and the symbol as KeyPair. Items on silhouette levels are
        /// tinted black. Each item is appended to its symbol's list in the dictionary, which is
        /// created on first use, so entries collect across all three calls.
        /// </summary>
        private List<Card> GenerateCards(
            LevelModel levelModel,
            Dictionary<int, List<LevelItem>> itemsDictionary,
            List<int> cardsIndexes,
            List<List<int>> cardElementsData,
            CardsController cardsController,
            GameObject cardObject,
            GameObject itemObject)
        {
            List<Card> cardsList = new List<Card>();
            List<LevelItem> levelItemsList = null;
            Card card = null;

            for (int i = 0; i < cardsIndexes.Count; i++)
            {
                levelItemsList = new List<LevelItem>();
                card = UnityEngine.Object.Instantiate(cardObject, cardsController.transform).GetComponent<Card>();

                for (int j = 0; j < cardElementsData[cardsIndexes[i]].Count; j++)
                {
                    var item = GameObject.Instantiate(itemObject, card.transform).GetComponent<HO_Element>();
                    item.Initialize(m_spritesPoolList[cardElementsData[cardsIndexes[i]][j]], ElementType.HoElement);
                    item.KeyPair = cardElementsData[cardsIndexes[i]][j];

                    if (levelModel.Siluet > 0)
                        item.SpriteRenderer.color = UnityEngine.Color.black;

                    levelItemsList.Add(item);

                    if (!itemsDictionary.ContainsKey(cardElementsData[cardsIndexes[i]][j]))
                    {
                        itemsDictionary.Add(cardElementsData[cardsIndexes[i]][j], new List<LevelItem>());
                    }

                    itemsDictionary[cardElementsData[cardsIndexes[i]][j]].Add(item);
                }

                cardsList.Add(card);

                card.AssignItems(levelItemsList, true);
            }

            return cardsList;
        }
    }
}
