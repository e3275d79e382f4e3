/*
 * Arranges a card's LevelItem objects. AssignItems keeps the given list, shuffles it in place and
 * can turn each item by a random multiple of 90 degrees. It then lays the items out in fixed
 * patterns scaled by how many there are. The two SetCardAvailable methods set per-item flags for
 * the player and the bot, and they need AssignItems to have run first so the list exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level
{
    public class Card : MonoBehaviour
    {
        private List<LevelItem> m_cardItems;

        public List<LevelItem> CardItems => m_cardItems;

        public void AssignItems(List<LevelItem> cardItems, bool rotate = true)
        {
            // The same list object is kept and then shuffled, so the caller's list order changes
            // too.
            m_cardItems = cardItems;

            //перемещение карт в карте на случайное место
            int random = 0;
            LevelItem temp = null;

            for (int i = 0; i < cardItems.Count; i++)
            {
                // Each position swaps with a random index anywhere in the list.
                random = Random.Range(0, cardItems.Count);
                temp = cardItems[i];
                cardItems[i] = cardItems[random];
                cardItems[random] = temp;
            }

            for (int i = 0; i < cardItems.Count; i++)
            {

                // выстраивание карт в карточке
                if (rotate)
                {
                    // создание проходов для опрелеления препятствия (стенки наверх, вниз, вправо, влево)
                    float rot = 90 * Random.Range(0, 4);
                    cardItems[i].transform.rotation = Quaternion.Euler(new Vector3(0, 0, rot));
                }

                // This is the longest sprite side in pixels. Dividing a target size by it gives
                // items the same on-screen size, so 300 / 150 px gives scale 2.
                float scale = Mathf.Max(cardItems[i].SpriteRenderer.sprite.rect.width, cardItems[i].SpriteRenderer.sprite.rect.height);
                // Each later item gets a z 0.02 more negative. Counts other than 1, 2, 3, 6 and 8
                // match no layout and keep their position and scale.
                if (cardItems.Count == 1)
                {
                    cardItems[i].transform.localPosition = new Vector3(0, 0, -0.02f * (i + 1));
                    cardItems[i].transform.localScale = Vector3.one * 300 / scale;
                }

                if (cardItems.Count == 2)
                {
                    // Two items stack vertically at y = 1.5 and -1.5.
                    cardItems[i].transform.localPosition = new Vector3(0, (0.5f - (i % 2)) * 3, -0.02f * (i + 1));
                    cardItems[i].transform.localScale = Vector3.one * 300 / scale; 
                }


                if (cardItems.Count == 3)
                {
                    cardItems[i].transform.localPosition = new Vector3(0, (i - 1) * 2.8f, -0.02f * (i + 1));
                    cardItems[i].transform.localScale = Vector3.one * 260 / scale;
                }

                if (cardItems.Count == 6)
                {
                    // This gives two columns at x = ±1.4 and three rows at y = 2.8, 0 and -2.8, so
                    // i = 3 lands at (-1.4, 2.8).
                    cardItems[i].transform.localPosition = new Vector3((0.5f - (i % 2)) * 2.8f, (1 - (i % 3)) * 2.8f,
                        -0.02f * (i + 1));
                    cardItems[i].transform.localScale = Vector3.one * 260 / scale;
                }

                if (cardItems.Count == 8)
                {
                    // Adding i / 4 flips the column for the second half. Items fill two columns at
                    // x = ±1.25 across rows y = 3.3, 1.1, -1.1 and -3.3, so item 0 is at (1.25,
                    // 3.3) and item 4 at (-1.25, 3.3).
                    cardItems[i].transform.localPosition = new Vector3((0.5f - ((i + i / 4) % 2)) * 2.5f,
                        (1.5f - (i % 4)) * 2.2f, -0.02f * (i + 1));
                    cardItems[i].transform.localScale = Vector3.one * 210 / scale;
                }
            }
        }


        public void SetCardAvailableForPlayer(bool isAvailableForPlayer)
        {

            foreach (var item in m_cardItems)
            {
                item.IsAvailableForPlayer=isAvailableForPlayer;
            }
        
        }

        public void SetCardAvailableForBot(bool isAvailableForBot)
        {
            foreach (var item in m_cardItems)
            {
                item.IsAvailableForBot = isAvailableForBot;
            }
        }
    }
}
