/*
 * Builds one puzzle round. Build picks random sprites and colours and lays out pool pieces from a
 * fixed table of (sprite index, colour index) pairs. It then fills CardSpot cards from objective
 * tables, keeping for each card only an objective that exactly one pool piece shares neither a
 * sprite nor a colour with. FindAnsvers and HaveUnickProperties do this matching on index pairs
 * alone, before any object is created. Build stores the selected sprites, selected colours and
 * card pieces in fields, so ReplaceAvatar must be called after Build. ReplaceAvatar swaps one
 * sprite and one colour for unused ones and updates the matching card pieces.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Outsider
{
    class Outsider_Builder
    {
        /// <summary>
        /// Every sprite passed to Build; ReplaceAvatar draws its replacement sprites from this
        /// list.
        /// </summary>
        List<Sprite> m_sprites;
        /// <summary>
        /// The first poolsize sprites of a shuffle of m_sprites. An x value in the pool and
        /// objective tables is an index into this list, and ReplaceAvatar rewrites its entries in
        /// place.
        /// </summary>
        List<Sprite> m_selectedSprites;
        /// <summary>
        /// colorCount colours picked from COLORS. A y value in the pool and objective tables is an
        /// index into this list.
        /// </summary>
        List<Color32> m_selectedColors;

        /// <summary>
        /// The same list object that Build hands back through its outsiderItems parameter.
        /// </summary>
        List<Outsider_Element> m_outsiderItems;
        /// <summary>
        /// Every piece placed on any card during Build; ReplaceAvatar changes their sprites and
        /// colours.
        /// </summary>
        List<LevelItem> m_objectiveItems;

        /// <summary>
        /// The six colours that can be picked. ReplaceAvatar's colour loop ends only while at least
        /// one of them is outside m_selectedColors.
        /// </summary>
        readonly Color32[] COLORS = new Color32[] {
            new Color32 (236, 0,   28,  255),
            new Color32 (0,   74,  236, 255),
            new Color32 (0,   236, 236, 255),
            new Color32 (0,   236, 22,  255),
            new Color32 (236, 222, 0,   255),
            new Color32 (178, 0,   236, 255)
        };

        /// <summary>
        /// Pool layouts as (sprite index, colour index) pairs, read for the first poolsize pool
        /// slots. The easy layout needs at least three sprites and three colours selected; the
        /// normal layout needs five of each. In both, every piece has its own sprite and its own
        /// colour.
        /// </summary>
        readonly Vector2Int[] EASY_POOL = new Vector2Int[]
        {
            new Vector2Int(0, 0),
            new Vector2Int(1, 1),
            new Vector2Int(2, 2)
        };

        readonly Vector2Int[] NORMAL_POOL = new Vector2Int[]
        {
            new Vector2Int(0, 0),
            new Vector2Int(1, 1),
            new Vector2Int(2, 2),
            new Vector2Int(3, 3),
            new Vector2Int(4, 4)
        };

        /// <summary>
        /// Nine pieces, each with its own sprite index. Colour indices 0 to 3 are each used by two
        /// pieces and index 4 by one, so this layout needs nine sprites and five colours selected.
        /// </summary>
        readonly Vector2Int[] HARD_POOL = new Vector2Int[]
        {
            new Vector2Int(0, 0),
            new Vector2Int(1, 0),
            new Vector2Int(2, 1),
            new Vector2Int(3, 1),
            new Vector2Int(4, 2),
            new Vector2Int(5, 2),
            new Vector2Int(6, 3),
            new Vector2Int(7, 3),
            new Vector2Int(8, 4),
        };

        /// <summary>
        /// Single-piece easy cards. Against EASY_POOL, card (0,1) rules out (0,0) by sprite and
        /// (1,1) by colour, which leaves (2,2) as its one answer.
        /// </summary>
        readonly Vector2Int[][] EASY_OBJECTIVES = new Vector2Int[][]
        {
            new Vector2Int[] { new Vector2Int(0, 1) },
            new Vector2Int[] { new Vector2Int(1, 0) },
            new Vector2Int[] { new Vector2Int(0, 2) },
            new Vector2Int[] { new Vector2Int(2, 0) },
            new Vector2Int[] { new Vector2Int(1, 2) },
            new Vector2Int[] { new Vector2Int(2, 1) },
        };

        #region ANSWERS

        /// <summary>
        /// Sixty two-piece cards for the normal pool. For example, {(0,1),(2,3)} rules out pool
        /// pieces 0 and 2 by sprite and 1 and 3 by colour, so (4,4) is the answer.
        /// </summary>
        readonly Vector2Int[][] NORMAL_OBJECTIVES = new Vector2Int[][] {
            new Vector2Int[] { new Vector2Int(0, 1), new Vector2Int(2, 3) },
            new Vector2Int[] { new Vector2Int(0, 1), new Vector2Int(3, 2) },
            new Vector2Int[] { new Vector2Int(0, 1), new Vector2Int(4, 2) },
            new Vector2Int[] { new Vector2Int(0, 2), new Vector2Int(1, 3) },
            new Vector2Int[] { new Vector2Int(0, 2), new Vector2Int(3, 1) },
            new Vector2Int[] { new Vector2Int(0, 2), new Vector2Int(4, 1) },
            new Vector2Int[] { new Vector2Int(0, 3), new Vector2Int(1, 2) },
            new Vector2Int[] { new Vector2Int(0, 3), new Vector2Int(2, 1) },
            new Vector2Int[] { new Vector2Int(0, 3), new Vector2Int(4, 1) },
            new Vector2Int[] { new Vector2Int(0, 4), new Vector2Int(1, 2) },
            new Vector2Int[] { new Vector2Int(0, 4), new Vector2Int(2, 1) },
            new Vector2Int[] { new Vector2Int(0, 4), new Vector2Int(3, 1) },
            new Vector2Int[] { new Vector2Int(1, 0), new Vector2Int(2, 3) },
            new Vector2Int[] { new Vector2Int(1, 0), new Vector2Int(3, 2) },
            new Vector2Int[] { new Vector2Int(1, 0), new Vector2Int(4, 2) },
            new Vector2Int[] { new Vector2Int(1, 2), new Vector2Int(0, 3) },
            new Vector2Int[] { new Vector2Int(1, 2), new Vector2Int(3, 0) },
            new Vector2Int[] { new Vector2Int(1, 2), new Vector2Int(4, 0) },
            new Vector2Int[] { new Vector2Int(1, 3), new Vector2Int(0, 2) },
            new Vector2Int[] { new Vector2Int(1, 3), new Vector2Int(2, 0) },
            new Vector2Int[] { new Vector2Int(1, 3), new Vector2Int(4, 0) },
            new Vector2Int[] { new Vector2Int(1, 4), new Vector2Int(0, 2) },
            new Vector2Int[] { new Vector2Int(1, 4), new Vector2Int(2, 0) },
            new Vector2Int[] { new Vector2Int(1, 4), new Vector2Int(3, 0) },
            new Vector2Int[] { new Vector2Int(2, 0), new Vector2Int(1, 3) },
            new Vector2Int[] { new Vector2Int(2, 0), new Vector2Int(3, 1) },
            new Vector2Int[] { new Vector2Int(2, 0), new Vector2Int(4, 1) },
            new Vector2Int[] { new Vector2Int(2, 1), new Vector2Int(0, 3) },
            new Vector2Int[] { new Vector2Int(2, 1), new Vector2Int(3, 0) },
            new Vector2Int[] { new Vector2Int(2, 1), new Vector2Int(4, 0) },
            new Vector2Int[] { new Vector2Int(2, 3), new Vector2Int(0, 1) },
            new Vector2Int[] { new Vector2Int(2, 3), new Vector2Int(1, 0) },
            new Vector2Int[] { new Vector2Int(2, 3), new Vector2Int(4, 0) },
            new Vector2Int[] { new Vector2Int(2, 4), new Vector2Int(0, 1) },
            new Vector2Int[] { new Vector2Int(2, 4), new Vector2Int(1, 0) },
            new Vector2Int[] { new Vector2Int(2, 4), new Vector2Int(3, 0) },
            new Vector2Int[] { new Vector2Int(3, 0), new Vector2Int(1, 2) },
            new Vector2Int[] { new Vector2Int(3, 0), new Vector2Int(2, 1) },
            new Vector2Int[] { new Vector2Int(3, 0), new Vector2Int(4, 1) },
            new Vector2Int[] { new Vector2Int(3, 1), new Vector2Int(0, 2) },
            new Vector2Int[] { new Vector2Int(3, 1), new Vector2Int(2, 0) },
            new Vector2Int[] { new Vector2Int(3, 1), new Vector2Int(4, 0) },
            new Vector2Int[] { new Vector2Int(3, 2), new Vector2Int(0, 1) },
            new Vector2Int[] { new Vector2Int(3, 2), new Vector2Int(1, 0) },
            new Vector2Int[] { new Vector2Int(3, 2), new Vector2Int(4, 0) },
            new Vector2Int[] { new Vector2Int(3, 4), new Vector2Int(0, 1) },
            new Vector2Int[] { new Vector2Int(3, 4), new Vector2Int(1, 0) },
            new Vector2Int[] { new Vector2Int(3, 4), new Vector2Int(2, 0) },
            new Vector2Int[] { new Vector2Int(4, 0), new Vector2Int(1, 2) },
            new Vector2Int[] { new Vector2Int(4, 0), new Vector2Int(2, 1) },
            new Vector2Int[] { new Vector2Int(4, 0), new Vector2Int(3, 1) },
            new Vector2Int[] { new Vector2Int(4, 1), new Vector2Int(0, 2) },
            new Vector2Int[] { new Vector2Int(4, 1), new Vector2Int(2, 0) },
            new Vector2Int[] { new Vector2Int(4, 1), new Vector2Int(3, 0) },
            new Vector2Int[] { new Vector2Int(4, 2), new Vector2Int(0, 1) },
            new Vector2Int[] { new Vector2Int(4, 2), new Vector2Int(1, 0) },
            new Vector2Int[] { new Vector2Int(4, 2), new Vector2Int(3, 0) },
            new Vector2Int[] { new Vector2Int(4, 3), new Vector2Int(0, 1) },
            new Vector2Int[] { new Vector2Int(4, 3), new Vector2Int(1, 0) },
            new Vector2Int[] { new Vector2Int(4, 3), new Vector2Int(2, 0) },
        };

        /// <summary>
        /// Forty-four three-piece cards for HARD_POOL. For example, {(0,1),(6,4),(1,2)} rules out
        /// sprites 0, 1 and 6 and colours 1, 2 and 4, which leaves only (7,3).
        /// </summary>
        readonly Vector2Int[][] HARD_OBJECTIVES = new Vector2Int[][] {
            new Vector2Int[] { new Vector2Int(0, 1), new Vector2Int(6, 4), new Vector2Int(1, 2) },
            new Vector2Int[] { new Vector2Int(0, 2), new Vector2Int(2, 3), new Vector2Int(3, 0) },
            new Vector2Int[] { new Vector2Int(0, 2), new Vector2Int(8, 3), new Vector2Int(5, 1) },
            new Vector2Int[] { new Vector2Int(0, 3), new Vector2Int(5, 1), new Vector2Int(1, 2) },
            new Vector2Int[] { new Vector2Int(0, 4), new Vector2Int(5, 1), new Vector2Int(1, 3) },
            new Vector2Int[] { new Vector2Int(1, 1), new Vector2Int(5, 3), new Vector2Int(8, 0) },
            new Vector2Int[] { new Vector2Int(1, 2), new Vector2Int(0, 4), new Vector2Int(2, 3) },
            new Vector2Int[] { new Vector2Int(1, 3), new Vector2Int(4, 0), new Vector2Int(5, 1) },
            new Vector2Int[] { new Vector2Int(1, 4), new Vector2Int(2, 2), new Vector2Int(0, 3) },
            new Vector2Int[] { new Vector2Int(2, 0), new Vector2Int(4, 3), new Vector2Int(5, 1) },
            new Vector2Int[] { new Vector2Int(2, 2), new Vector2Int(0, 3), new Vector2Int(3, 0) },
            new Vector2Int[] { new Vector2Int(2, 2), new Vector2Int(7, 0), new Vector2Int(6, 1) },
            new Vector2Int[] { new Vector2Int(2, 3), new Vector2Int(3, 2), new Vector2Int(0, 4) },
            new Vector2Int[] { new Vector2Int(2, 4), new Vector2Int(0, 2), new Vector2Int(1, 3) },
            new Vector2Int[] { new Vector2Int(3, 0), new Vector2Int(2, 4), new Vector2Int(4, 3) },
            new Vector2Int[] { new Vector2Int(3, 0), new Vector2Int(8, 3), new Vector2Int(0, 2) },
            new Vector2Int[] { new Vector2Int(3, 2), new Vector2Int(6, 0), new Vector2Int(2, 3) },
            new Vector2Int[] { new Vector2Int(3, 3), new Vector2Int(2, 0), new Vector2Int(0, 2) },
            new Vector2Int[] { new Vector2Int(3, 3), new Vector2Int(8, 1), new Vector2Int(0, 2) },
            new Vector2Int[] { new Vector2Int(4, 0), new Vector2Int(2, 3), new Vector2Int(5, 1) },
            new Vector2Int[] { new Vector2Int(4, 0), new Vector2Int(8, 1), new Vector2Int(0, 3) },
            new Vector2Int[] { new Vector2Int(4, 1), new Vector2Int(5, 3), new Vector2Int(0, 4) },
            new Vector2Int[] { new Vector2Int(4, 3), new Vector2Int(0, 4), new Vector2Int(1, 1) },
            new Vector2Int[] { new Vector2Int(4, 3), new Vector2Int(7, 0), new Vector2Int(5, 1) },
            new Vector2Int[] { new Vector2Int(5, 0), new Vector2Int(0, 1), new Vector2Int(4, 3) },
            new Vector2Int[] { new Vector2Int(5, 0), new Vector2Int(6, 4), new Vector2Int(4, 1) },
            new Vector2Int[] { new Vector2Int(5, 1), new Vector2Int(4, 0), new Vector2Int(0, 3) },
            new Vector2Int[] { new Vector2Int(5, 3), new Vector2Int(4, 4), new Vector2Int(0, 1) },
            new Vector2Int[] { new Vector2Int(5, 4), new Vector2Int(4, 3), new Vector2Int(0, 1) },
            new Vector2Int[] { new Vector2Int(6, 1), new Vector2Int(1, 3), new Vector2Int(0, 2) },
            new Vector2Int[] { new Vector2Int(6, 1), new Vector2Int(8, 0), new Vector2Int(4, 3) },
            new Vector2Int[] { new Vector2Int(6, 2), new Vector2Int(5, 0), new Vector2Int(7, 1) },
            new Vector2Int[] { new Vector2Int(6, 4), new Vector2Int(3, 0), new Vector2Int(2, 2) },
            new Vector2Int[] { new Vector2Int(7, 0), new Vector2Int(4, 4), new Vector2Int(5, 1) },
            new Vector2Int[] { new Vector2Int(7, 1), new Vector2Int(0, 2), new Vector2Int(8, 0) },
            new Vector2Int[] { new Vector2Int(7, 1), new Vector2Int(6, 4), new Vector2Int(0, 2) },
            new Vector2Int[] { new Vector2Int(7, 2), new Vector2Int(3, 0), new Vector2Int(6, 1) },
            new Vector2Int[] { new Vector2Int(7, 4), new Vector2Int(0, 1), new Vector2Int(1, 2) },
            new Vector2Int[] { new Vector2Int(8, 0), new Vector2Int(2, 2), new Vector2Int(0, 3) },
            new Vector2Int[] { new Vector2Int(8, 1), new Vector2Int(0, 3), new Vector2Int(5, 0) },
            new Vector2Int[] { new Vector2Int(8, 1), new Vector2Int(5, 0), new Vector2Int(0, 3) },
            new Vector2Int[] { new Vector2Int(8, 2), new Vector2Int(3, 3), new Vector2Int(5, 0) },
            new Vector2Int[] { new Vector2Int(8, 3), new Vector2Int(3, 0), new Vector2Int(0, 2) },
            new Vector2Int[] { new Vector2Int(8, 3), new Vector2Int(7, 0), new Vector2Int(2, 2) },
        };

        #endregion ANSWERS



        public Outsider_Builder() { }


        /// <summary>
        /// Creates the pool pieces under itemsParents and CardSpot new cards under cardsController.
        /// itemsParents needs at least poolsize entries. The caller's outsiderItems variable ends
        /// up pointing at a new list.
        /// </summary>
        public void Build(LevelModel levelModel, List<Transform> itemsParents, List<Sprite> sprites, GameObject itemPrefab, ref List<Outsider_Element> outsiderItems, 
            GameObject cardPrefab, ICardController cardsController)
        {
            m_sprites = sprites;

            int poolsize, oncardCount, colorCount;
            Vector2Int[] pool;
            Vector2Int[][] objectives;

            // Any Type other than outsiderHard or outsiderEasy falls through to the normal
            // settings.
            if (levelModel.Type == "outsiderHard")
            {
                poolsize = ApplicationContainer.Instance.GlobalConst.HARD_POOLSIZE;
                oncardCount = ApplicationContainer.Instance.GlobalConst.HARD_ONCARD_COUNT;
                colorCount = ApplicationContainer.Instance.GlobalConst.HARD_COLOR_COUNT;

                pool = HARD_POOL;
                objectives = HARD_OBJECTIVES;
            }

            else if (levelModel.Type == "outsiderEasy")
            {
                poolsize = ApplicationContainer.Instance.GlobalConst.EASY_POOLSIZE;
                oncardCount = ApplicationContainer.Instance.GlobalConst.EASY_ONCARD_COUNT;
                colorCount = ApplicationContainer.Instance.GlobalConst.EASY_COLOR_COUNT;

                pool = EASY_POOL;

                // Each easy objective is added three times, giving 18 indices. usedObjectives
                // blocks indices, not contents, so one easy card layout can appear on up to three
                // cards.
                List<Vector2Int[]> doubledObjectives = new List<Vector2Int[]>();
                doubledObjectives.AddRange(EASY_OBJECTIVES);
                doubledObjectives.AddRange(EASY_OBJECTIVES);
                doubledObjectives.AddRange(EASY_OBJECTIVES);

                objectives = doubledObjectives.ToArray();
            }

            else
            {
                poolsize = ApplicationContainer.Instance.GlobalConst.NORMAL_POOLSIZE;
                oncardCount = ApplicationContainer.Instance.GlobalConst.NORMAL_ONCARD_COUNT;
                colorCount = ApplicationContainer.Instance.GlobalConst.NORMAL_COLOR_COUNT;

                pool = NORMAL_POOL;
                objectives = NORMAL_OBJECTIVES;
            }

            // The table indices stay fixed while the actual sprites and colours change each round.
            // poolsize and colorCount must cover the largest x and y of the chosen pool (3 and 3
            // easy, 5 and 5 normal, 9 and 5 hard), or the list indexing below throws.
            m_selectedSprites = SelectRandom(m_sprites, poolsize);
            m_selectedColors = SelectRandom(COLORS, colorCount);

            Card card = null;
            List<Card> generatedCards = new List<Card>();

            // Pieces added to outsiderItems are also seen through m_outsiderItems, because both
            // refer to this one list.
            outsiderItems = new List<Outsider_Element>();
            m_objectiveItems = new List<LevelItem>();
            m_outsiderItems = outsiderItems;

            #region create items

            // Each parent is activated before a piece is placed under it. Pool pieces are scaled
            // to 0.6, raised by 0.1 and clickable; card pieces are full size and not clickable.
            for (int i = 0; i < poolsize; i++)
            {
                itemsParents[i].gameObject.SetActive(true);
                outsiderItems.Add(BuildItem(itemPrefab, itemsParents[i], new Vector3(0, 0.1f, -0.1f), Vector3.one * 0.6f, m_selectedSprites[pool[i].x], m_selectedColors[pool[i].y], true));
            }

            #endregion


            // randomOffset carries the last tried index from card to card. prevAnsver starts at
            // (0,0), so the first card avoids having pool piece (0,0) as its answer whenever
            // another unused objective allows it.
            int randomOffset = 0;
            List<int> usedObjectives = new List<int>();
            Vector2Int prevAnsver = Vector2Int.zero;
            bool checkFlag = false;
            for (int i = 0; i < levelModel.CardSpot; i++)
            {
                int objectiveIndex;
                List<Vector2Int> ansvers;
                // Worked out once per card, before any index is tried. It is true when some unused
                // objective has a single answer other than prevAnsver, and that single answer must
                // be found by FindAnsvers twice for each objective checked.
                bool canAvoidRepeat = Enumerable.Range(0, objectives.Length).Any(k => !usedObjectives.Contains(k)
                    && FindAnsvers(pool, new List<Vector2Int>(objectives[k])).Count == 1
                    && FindAnsvers(pool, new List<Vector2Int>(objectives[k]))[0] != prevAnsver);

                do
                {
                    // Stepping 10 to 29 places from the last index moves the pick away from the
                    // previous card; the loop has no cap on attempts, so it only ends if an unused
                    // objective with exactly one answer remains.
                    objectiveIndex = (randomOffset + UnityEngine.Random.Range(10, 30)) % objectives.Length;
                    ansvers = FindAnsvers(pool, new List<Vector2Int>(objectives[objectiveIndex]));
                    // The next step starts from this index even if it is rejected. For example,
                    // with 60 normal objectives, an offset of 55 plus a step of 12 gives index 7.
                    randomOffset = objectiveIndex;

                    // A card is kept only if its objective is unused, exactly one pool piece
                    // shares neither shape nor colour with it, and that piece differs from the
                    // previous card's answer unless no unused objective allows that.
                    checkFlag = !usedObjectives.Contains(objectiveIndex) && ansvers.Count == 1 && (ansvers[0] != prevAnsver || !canAvoidRepeat);
                }
                while (!checkFlag);

                // Set only for accepted cards, so the next card is compared against this card's
                // answer.
                prevAnsver = ansvers[0];
                usedObjectives.Add(objectiveIndex);

                #region create cards

                // Cards are created under the controller's transform before being handed to a
                // stack.
                card = GameObject.Instantiate(cardPrefab, cardsController.transform).GetComponent<Card>();
                generatedCards.Add(card);

                List<LevelItem> cardElements = new List<LevelItem>();

                // oncardCount must not exceed the length of an objective entry (1 easy, 2 normal,
                // 3 hard), because piece j takes its sprite and colour from entry j.
                for (int j = 0; j < oncardCount; j++)
                {
                    Outsider_Element position = BuildItem(itemPrefab, card.transform, new Vector3(0f, 0f, -0.1f), Vector3.one, m_selectedSprites[objectives[objectiveIndex][j].x], m_selectedColors[objectives[objectiveIndex][j].y], false);
                    cardElements.Add(position);
                }

                card.AssignItems(cardElements, false);

                // Kept across all cards so ReplaceAvatar can find every card piece later.
                m_objectiveItems.AddRange(cardElements);

                #endregion
            }

            // Earlier stacks are removed first. All generated cards then go into one stack, and an
            // empty list starts a second; the two calls differ only in their second argument.
            cardsController.DestroyAllStacks();
            cardsController.InitializeStack(generatedCards, false, false);
            cardsController.InitializeStack(new List<Card>(), true, false);
        }


        /// <summary>
        /// Instantiates the prefab under parent and initializes it, then sets position and scale
        /// relative to that parent.
        /// </summary>
        Outsider_Element BuildItem(GameObject itemPrefab, Transform parent, Vector3 localPosition, Vector3 localScale, Sprite sprite, Color32 color, bool interactable)
        {
            Outsider_Element item = GameObject.Instantiate(itemPrefab, parent).GetComponent<Outsider_Element>();
            item.Initialize(sprite, color, interactable);
            item.gameObject.transform.localPosition = localPosition;
            item.gameObject.transform.localScale = localScale;
            return item;
        }


        /// <summary>
        /// itemOrigin's current sprite must be in m_selectedSprites and its colour in
        /// m_selectedColors, because IndexOf returns -1 otherwise and the list indexer throws. The
        /// sprite loop ends only if m_sprites holds a sprite not yet selected.
        /// </summary>
        public void ReplaceAvatar(LevelItem itemOrigin)
        {
            Sprite newSprite;
            do
            {
                newSprite = m_sprites[UnityEngine.Random.Range(0, m_sprites.Count)];
            }
            while (m_selectedSprites.Contains(newSprite));

            // Replacing the entry at the same position keeps every table index that pointed at the
            // old sprite pointing at the new one.
            m_selectedSprites[m_selectedSprites.IndexOf(itemOrigin.SpriteRenderer.sprite)] = newSprite;

            Color newColor;
            do
            {
                newColor = COLORS[UnityEngine.Random.Range(0, COLORS.Length)];
            }
            while (m_selectedColors.Contains(newColor));

            // The old colour's slot gets the new colour, so y indices keep referring to the same
            // slot.
            m_selectedColors[m_selectedColors.IndexOf(itemOrigin.SpriteRenderer.color)] = newColor;

            // itemOrigin still has its old sprite and colour here, and the matches compare against
            // them, which is why itemOrigin is updated last. This loop changes only card pieces.
            foreach (var item in m_objectiveItems)
            {
                if (item.SpriteRenderer.sprite == itemOrigin.SpriteRenderer.sprite)
                {
                    item.SpriteRenderer.sprite = newSprite;
                }
                if (item.SpriteRenderer.color == itemOrigin.SpriteRenderer.color)
                {
                    item.SpriteRenderer.color = newColor;
                }
            }

            itemOrigin.SpriteRenderer.sprite = newSprite;
            itemOrigin.SpriteRenderer.color = newColor;
        }


        /// <summary>
        /// Returns count items in random order; if count is larger than the input, every item is
        /// returned, shuffled.
        /// </summary>
        List<T> SelectRandom<T>(IEnumerable<T> list, int count)
        {
            List<T> shuffled = ShuffleList(list);
            return shuffled.Take(count).ToList();
        }


        /// <summary>
        /// Orders the items by a random float drawn for each one.
        /// </summary>
        List<T> ShuffleList<T>(IEnumerable<T> inputList)
        {
            return inputList.OrderBy(x => UnityEngine.Random.Range(0f, 1f)).ToList();
        }


        /// <summary>
        /// Returns, in pool order, the pool entries that HaveUnickProperties accepts. Build keeps a
        /// card only when exactly one entry comes back.
        /// </summary>
        private List<Vector2Int> FindAnsvers(Vector2Int[] ansveres, List<Vector2Int> objective)
        {
            List<Vector2Int> result = new List<Vector2Int>();

            for (int i = 0; i < ansveres.Length; i++)
            {
                if (HaveUnickProperties(ansveres[i], objective))
                {
                    result.Add(ansveres[i]);
                }
            }

            return result;
        }


        /// <summary>
        /// True when no objective entry uses the piece's sprite index and none uses its colour
        /// index. For example, against {(0,1),(2,3)}, piece (4,4) passes, while (2,2) fails on
        /// sprite index 2.
        /// </summary>
        private bool HaveUnickProperties(Vector2Int ansver, List<Vector2Int> objective)
        {
            List<Vector2Int> check = objective.FindAll((item) => item.x == ansver.x);
            bool spritesCheck = check.Count == 0;

            check = objective.FindAll((item) => item.y == ansver.y);
            bool colorsCheck = check.Count == 0;


            return spritesCheck && colorsCheck;
        }
    }
}
