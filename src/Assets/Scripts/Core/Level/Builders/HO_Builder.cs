/*
 * Spawns the pieces of a hidden-object level from a LevelModel: matching sets of HO_Element items,
 * single fake items, crystals, bombs, leaves and, for card levels, Card objects that each group
 * several items. Each public builder stores its sprite callbacks and placement bounds in fields
 * before creating items, and the private helpers read those fields. Items are registered in
 * caller-owned dictionaries keyed by set index, with negative keys or KeyPair -1 for fakes, and
 * most builders also copy the key into the element's KeyPair. Positions come from screen quadrants
 * that change on every draw, and depths step by m_stepZ per set, so the order of calls changes
 * both where and how deep items land.
 */
using Assets.Scripts.Core.Level.HO;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;

using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Assets.Scripts.Core.Level.Builders
{
    public class HO_Builder
    {
        /// <summary>
        /// Sprite source for Build, BuildHeap and BuildBigSmall; the helpers call it once per set
        /// with the arguments they derive, then read list[j] per element in color mode and list[0]
        /// otherwise.
        /// </summary>
        private Func<bool, int, bool, BoxType, List<Sprite>> m_getSprite;
        /// <summary>
        /// Sprite source for BuildHalves; every call has to return at least two sprites, one for
        /// each half.
        /// </summary>
        private Func<List<Sprite>> m_getSpriteHalves;
        /// <summary>
        /// Sprite source for BuildHomonym; list[0] and list[1] become the two elements of one pair.
        /// </summary>
        private Func<List<Sprite>> m_getSpriteHomonym;
        /// <summary>
        /// Returns the crystal sprite and is invoked once for every crystal spawned.
        /// </summary>
        private Func<Sprite> m_getCristal;

        /// <summary>
        /// Depth values already handed out by RandomZ in the current build. BuildHeap, BuildHalves
        /// and BuildHomonym reset it, and RandomZ needs it to be non-null.
        /// </summary>
        private List<float> m_listIndex;

        /// <summary>
        /// Placement area used by RandomAndCheckPos and the black-and-white RandomPos; every public
        /// builder overwrites both corners before it places items.
        /// </summary>
        private Vector2 m_minPoint = Vector2.zero;
        private Vector2 m_maxPoint = Vector2.zero;
        /// <summary>
        /// Depth added per set index; because it is negative, each later set sits at a more
        /// negative z than the set before it. Bomb and leaf depths are also computed in multiples
        /// of it.
        /// </summary>
        private float m_stepZ = -0.4f;
        /// <summary>
        /// When true, the element at index 1 of every set built by BuildItems is initialized with
        /// the flags (false, true) instead of (false, false).
        /// </summary>
        private bool m_isStaying;
        /// <summary>
        /// Bomb sprite stored by Build and passed on to BuildBombs.
        /// </summary>
        private Sprite m_bombs;

        private LevelHOPanel m_panel1;
        private LevelHOPanel m_panel2;
        /// <summary>
        /// Quadrant (0..3) used by the last RandomPos draw. It persists across calls and across
        /// builders, so two consecutive draws never use the same quadrant.
        /// </summary>
        private int m_indexRectangle;

        /// <summary>
        /// Base scale for BuildBigSmall: small elements get 0.7/1.5 ≈ 0.47 and big ones 0.7*1.5 =
        /// 1.05 on x and y.
        /// </summary>
        private Vector3 m_scale = new Vector3(0.7f, 0.7f, 1f);

        /// <summary>
        /// Set by Build from the level. In color mode each element of a set gets its own sprite
        /// from the returned list, and the callback's first argument is forced to false.
        /// </summary>
        private bool m_isColor;
        /// <summary>
        /// True when the level defines boxes; every item then gets a BoxType, and RandomAndCheckPos
        /// tries to keep points away from box positions.
        /// </summary>
        private bool m_hasBoxes;

        /// <summary>
        /// Box definitions as (type, count) pairs taken from the level model; each count is the
        /// number of sets that go to that box.
        /// </summary>
        private List<KeyValuePair<BoxType, int>> m_boxes = new List<KeyValuePair<BoxType, int>>();

        /// <summary>
        /// 1 when the level has no leaves, which drops the lowest row of the leaf grid; 0
        /// otherwise. Only Build sets it, so the other builders use whatever value the last Build
        /// left, which is 0 on a fresh instance.
        /// </summary>
        private int m_leavesShift = 0;
        
        /// <summary>
        /// All state is set by the builder methods; nothing is prepared here.
        /// </summary>
        public HO_Builder()
        {

        }

        /// <summary>
        /// Builds a standard level. With CardSpot &gt; 0 it creates CardSpot-1 pairs and
        /// CardSpot*(ItemsOnCard-2)+2 fakes, then deals them onto CardSpot cards chained so that
        /// neighbouring cards share one pair. Otherwise it creates pairs, or pairs plus triples,
        /// then fakes, bombs and leaves. Keys are added with Dictionary.Add, so pairs and
        /// fakeItemsDictionary must not already hold them. cardObject, cardsList and
        /// cardsController are used only in card mode.
        /// </summary>
        public void Build(LevelModel levelModel, 
                          GameObject itemObject, 
                          Transform parent, 
                          Dictionary<int, List<LevelItem>> pairs, 
                          Dictionary<int, List<LevelItem>> fakeItemsDictionary, 
                          Func<bool, int, bool, BoxType, List<Sprite>> getSprite, 
                          Func<Sprite> getCristal,
                          LeavesHO leaves = null,
                          Sprite bomb = null,
                          int matchItemsCount = 2,
                          List<Vector2> listPos = null,
                          List<LeavesHO> listLeavs = null,
                          List<HO_Element> cristalForTutorial = null,
                          GameObject cardObject = null,
                          List<Card> cardsList = null,
                          CardsController cardsController = null,
                          bool hasAutohintForFalseCard = false
                         )
        {
            // BuildItems, RandomAndCheckPos and BuildBombs read these fields, so they are assigned
            // before any item is created.
            m_getSprite = getSprite;
            m_getCristal = getCristal;
            m_bombs = bomb;
            m_isColor = levelModel.IsColor;
            m_boxes = levelModel.Boxes;
            m_hasBoxes = m_boxes.Count > 0;
            m_leavesShift = levelModel.CountOfLeaves > 0 ? 0 : 1;
            m_isStaying = levelModel.IsStaying;

            // Color levels draw items at 0.7 scale and the others at full size; the value goes to
            // every BuildItems call below.
            var scale = levelModel.IsColor ? new Vector3(0.7f, 0.7f, 1f) : Vector3.one;

            var isSilhouette = levelModel.Siluet > 0;
            var isWord = levelModel.Word > 0;

            m_maxPoint = ApplicationContainer.Instance.ScrenMaxPoint;
            // Silhouette and word levels raise the lower bound of the area by 2 units, so random
            // positions stay above that bottom strip.
            if (isSilhouette || isWord)
            {
                m_minPoint = ApplicationContainer.Instance.ScrenMinPoint + new Vector2(0, 2);
            }
            else
            {
                m_minPoint = ApplicationContainer.Instance.ScrenMinPoint;
            }

            if (levelModel.CardSpot > 0)
            {
                Card card = null;
                List<LevelItem> cardItems = new List<LevelItem>();

                //Первый набор в пачке
                BuildItems(levelModel.CardSpot - 1, 
                           itemObject, 
                           parent, 
                           scale, 
                           pairs, 
                           2, 
                           -1,
                           levelModel.IsBlackWhite || levelModel.Type == "blackwhite", 
                           true);
                // In silhouette mode every pair item is tinted black right after creation, before
                // the fakes exist.
                if (isSilhouette)
                {
                    foreach (var pair in pairs)
                    {
                        for (int i = 0; i < pair.Value.Count; i++)
                        {
                            pair.Value[i].SpriteRenderer.color = Color.black;
                        }
                    }
                }

                // Генерим ложные элементы, чтобы печь видел такие же карточки, как если бы игра шла с ложными элементами:
                // В базе - увеличить count на 1 за каждый набор в пачке и по необходимости количество пар (увеличивать только после последнего набора в пачке)
                if (m_isColor)
                {
                    // Fake count for the chain: card 0 and the last card each need ItemsOnCard-1
                    // fakes and every middle card needs ItemsOnCard-2, which totals
                    // CardSpot*(ItemsOnCard-2)+2. For example, 3 cards of 4 items need 3*2+2 = 8.
                    // The color branch differs only by passing isFakeForColor to the sprite
                    // callback.
                    BuildItems(levelModel.CardSpot * (levelModel.ItemsOnCard - 2) + 2,
                               itemObject,
                               parent,
                               scale,
                               fakeItemsDictionary,
                               1,
                               -1,
                               false,
                               true,
                               0,
                               null,
                               true);
                }
                else
                {
                    BuildItems(levelModel.CardSpot * (levelModel.ItemsOnCard - 2) + 2,
                               itemObject,
                               parent,
                               scale,
                               fakeItemsDictionary,
                               1,
                               -1,
                               false,
                               true);
                }

                // Each fake list holds a single item (matchItemsCount 1). Its KeyPair becomes -1
                // so it matches no pair key, and silhouette levels tint it black as well.
                foreach (var fakePair in fakeItemsDictionary)
                {
                    ((HO_Element)fakePair.Value[0]).KeyPair = -1;
                    if (isSilhouette)
                    {
                        fakePair.Value[0].SpriteRenderer.color = Color.black;
                    }
                }

                // Keys are read back in enumeration order and addressed by index below, so the
                // i-th key is treated as pair i.
                var fakeKeys = fakeItemsDictionary.Keys.ToList();
                var keys = pairs.Keys.ToList();
                // Chain layout: card i holds element 0 of pair i and element 1 of pair i-1, so
                // each pair is split across two neighbouring cards. Fakes fill the remaining slots
                // in order. With 3 cards of 4 items, card 0 gets pair0[0] and fakes 0-2, card 1
                // gets pair1[0], pair0[1] and fakes 3-4, and card 2 gets pair1[1] and fakes 5-7.
                if (levelModel.Type == "pairs")
                {
                    for (int i = 0; i < levelModel.CardSpot; i++)
                    {
                        cardItems = new List<LevelItem>();
                        //Заполняем список первый элемент + фэйки((общее_кол-во_элементов_в_карточке - 1) - 1(тк первый элемент)) или
                        //                               элемент из предыдущего + фэйки(общее_кол-во_элементов_в_карточке - 2)
                        if (i == 0)
                        {
                            cardItems.Add(pairs[keys[0]][0]);
                            for (int j = 0; j < levelModel.ItemsOnCard - 1; j++)
                            {
                                cardItems.Add(fakeItemsDictionary[fakeKeys[j]][0]);
                            }
                        }
                        else if (i == levelModel.CardSpot - 1)
                        {
                            //Последняя карточка оч. простая
                            cardItems.Add(pairs[keys[levelModel.CardSpot - 2]][1]);
                            // Takes the final ItemsOnCard-1 fakes, running from
                            // (CardSpot-1)*(ItemsOnCard-2)+1 to the last index,
                            // CardSpot*(ItemsOnCard-2)+1.
                            for (int j = ((levelModel.CardSpot - 1) * (levelModel.ItemsOnCard - 2)) + 1; j < (levelModel.CardSpot * (levelModel.ItemsOnCard - 2)) + 2; j++)
                            {
                                cardItems.Add(fakeItemsDictionary[fakeKeys[j]][0]);
                            }
                        }
                        else
                        {
                            cardItems.Add(pairs[keys[i]][0]);
                            cardItems.Add(pairs[keys[i - 1]][1]);
                            // Middle card i takes ItemsOnCard-2 fakes, starting right after the
                            // fakes of card i-1 at i*(ItemsOnCard-2)+1.
                            for (int j = (i * (levelModel.ItemsOnCard - 2)) + 1; j < ((i + 1) * (levelModel.ItemsOnCard - 2)) + 1; j++)
                            {
                                cardItems.Add(fakeItemsDictionary[fakeKeys[j]][0]);
                            }
                        }

                        // Each card is a new instance under the controller. The items are
                        // reparented onto it before AssignItems receives them, and the card is
                        // added to the caller's cardsList.
                        card = UnityEngine.Object.Instantiate(cardObject, cardsController.transform).GetComponent<Card>();
                        cardsList.Add(card);

                        for (int j = 0; j < cardItems.Count; j++)
                        {
                            cardItems[j].transform.parent = card.transform;
                        }

                        card.AssignItems(cardItems);
                    }
                }
                else if (levelModel.Type == "blackwhite")
                {
                    // The fakes are split into two halves. The first half stays in color and the
                    // second half gets the black-and-white shader, which gives
                    // CardSpot*(ItemsOnCard/2-1)+1 fakes in each half.
                    List<HO_Element> items = new List<HO_Element>();
                    List<HO_Element> items2 = new List<HO_Element>();
                    // The k of the previous card. The next card shows the other element of the
                    // shared pair, 1 - previousK.
                    int previousK = 0;

                    for (int i = 0; i < fakeKeys.Count / 2; i++)
                    {
                        items.Add((HO_Element)fakeItemsDictionary[fakeKeys[i]][0]);
                    }

                    for (int i = (fakeKeys.Count / 2); i < fakeKeys.Count; i++)
                    {
                        ((HO_Element)fakeItemsDictionary[fakeKeys[i]][0]).SetShader(ApplicationContainer.Instance.GlobalConst.SHADER_BLACK_AND_WHITE);
                        items2.Add((HO_Element)fakeItemsDictionary[fakeKeys[i]][0]);
                    }

                    // Each card ends up with ItemsOnCard/2 colored items and ItemsOnCard/2 shaded
                    // items. For card 0 with 4 items: k 0 gives pair0[0] (colored), 1 colored fake
                    // and 2 shaded fakes, while k 1 gives pair0[1] (shaded), 2 colored fakes and 1
                    // shaded fake.
                    for (int i = 0; i < levelModel.CardSpot; i++)
                    {
                        cardItems = new List<LevelItem>();
                        // k picks which element of pair i goes on this card; it is 0 or 1 because
                        // the int upper bound of Random.Range is exclusive. Element 0 of a pair is
                        // the colored one and element 1 the shaded one, as placed by BuildItems,
                        // so the fake counts shift by k to keep both halves equal.
                        int k = UnityEngine.Random.Range(0, 2);
                        if (i == 0)
                        {
                            cardItems.Add(pairs[keys[0]][k]);
                            for (int j = 0; j < levelModel.ItemsOnCard / 2 - 1 + k; j++)
                            {
                                cardItems.Add(items[j]);
                            }
                            for (int j = 0; j < levelModel.ItemsOnCard / 2 - k; j++)
                            {
                                cardItems.Add(items2[j]);
                            }
                        }
                        else if (i == levelModel.CardSpot - 1)
                        {
                            // Last card: the remaining element of pair CardSpot-2, then fakes from
                            // each half up to index CardSpot*(ItemsOnCard/2-1). previousK moves
                            // one fake from the colored count to the shaded count, so the card
                            // stays balanced.
                            cardItems.Add(pairs[keys[levelModel.CardSpot - 2]][1 - previousK]);
                            for (int j = i * (levelModel.ItemsOnCard / 2 - 1) + previousK; j < ((i + 1) * (levelModel.ItemsOnCard / 2 - 1)) + 1; j++)
                            {
                                cardItems.Add(items[j]);
                            }

                            for (int j = i * (levelModel.ItemsOnCard / 2 - 1) + 1 - previousK; j < ((i + 1) * (levelModel.ItemsOnCard / 2 - 1)) + 1; j++)
                            {
                                cardItems.Add(items2[j]);
                            }
                        }
                        else
                        {
                            cardItems.Add(pairs[keys[i]][k]);
                            cardItems.Add(pairs[keys[i - 1]][1 - previousK]);
                            // Colored fakes number ItemsOnCard/2-1+k-previousK and start where
                            // card i-1's colored fakes stopped, and the shaded fakes make up the
                            // rest. For example, with 4 items, previousK 0 and k 1: pair i[1] and
                            // pair i-1[1] are shaded, so the card gets 2 colored fakes and no
                            // shaded fakes.
                            for (int j = i * (levelModel.ItemsOnCard / 2 - 1) + previousK; j < ((i + 1) * (levelModel.ItemsOnCard / 2 - 1) + k); j++)
                            {
                                cardItems.Add(items[j]);
                            }
                            for (int j = i * (levelModel.ItemsOnCard / 2 - 1) + 1 - previousK; j < ((i + 1) * (levelModel.ItemsOnCard / 2 - 1) + 1 - k); j++)
                            {
                                cardItems.Add(items2[j]);
                            }
                        }

                        card = UnityEngine.Object.Instantiate(cardObject, cardsController.transform).GetComponent<Card>();
                        cardsList.Add(card);

                        for (int j = 0; j < cardItems.Count; j++)
                        {
                            cardItems[j].transform.parent = card.transform;
                        }
                        card.AssignItems(cardItems);
                        // Stored after the card is built, so the next card picks the opposite
                        // element of pair i.
                        previousK = k;
                    }
                }
                // Runs for every card-mode level. For a Type other than pairs or blackwhite no
                // cards are created here, and cardsList is passed as it came in.
                cardsController.Initialize(cardsList, levelModel.FalseCard, hasAutohintForFalseCard, null);
            }
            else
            {
                if (levelModel.Type != "tripplespairs")
                {
                    if (levelModel.Type == "blackwhite")
                    {
                        // Black-and-white levels always pass blackAndWhite true, which alternates
                        // items between the left and right halves of the area and shades the
                        // second element of each pair. The start depth -1 + FakeCount*m_stepZ puts
                        // the first pair one step past the last fake, and the fakes are built
                        // later starting from -1.
                        BuildItems(levelModel.PairCount,
                                itemObject,
                                parent,
                                scale,
                                pairs,
                                matchItemsCount,
                                -1f + levelModel.FakeCount * m_stepZ,
                                true,
                                false,
                                0,
                                null,
                                false,
                                false);
                    }
                    else
                    {
                        // cristalForTutorial collects every crystal spawned beside these pairs.
                        BuildItems(levelModel.PairCount,
                                   itemObject,
                                   parent,
                                   scale,
                                   pairs,
                                   matchItemsCount,
                                   -1f + levelModel.FakeCount * m_stepZ,
                                   levelModel.IsBlackWhite,
                                   false,
                                   0,
                                   cristalForTutorial);
                    }
                }
                else
                {
                    // Triple-pair levels: PairCount/2 sets of two under keys starting at 0, then
                    // PairCount/2 sets of three under keys starting at PairCount/2, with the
                    // triples half a step deeper. For example, PairCount 6 gives keys 0-2 with two
                    // items each and 3-5 with three.
                    BuildItems(levelModel.PairCount / 2,
                               itemObject,
                               parent,
                               scale,
                               pairs,
                               2,
                               -10f + levelModel.FakeCount * m_stepZ,
                               levelModel.IsBlackWhite);
                    BuildItems(levelModel.PairCount / 2,
                               itemObject,
                               parent,
                               scale,
                               pairs,
                               3,
                               -10f + (levelModel.FakeCount + 0.5f) * m_stepZ,
                               levelModel.IsBlackWhite,
                               false,
                               levelModel.PairCount / 2);
                }

                // Fakes go into fakeItemsDictionary as single items under keys -1, -2, ... In box
                // levels each fake gets a BoxType that no level box uses.
                BuildItems(levelModel.FakeCount, itemObject, parent, scale, fakeItemsDictionary, 1, -1, levelModel.IsBlackWhite || levelModel.Type == "blackwhite", false, 0, null, m_isColor, true);

                if (levelModel.CountOfBombs > 0)
                {
                    // With FakeCount 5, PairCount 10 and m_stepZ -0.4, the z passed is -6 + 1.6 =
                    // -4.4, and BuildBombs adds one more step to give -4.8.
                    BuildBombs(m_bombs, 
                               itemObject, 
                               parent, 
                               ElementType.Bomb,
                               levelModel.CountOfBombs,
                               (levelModel.FakeCount + levelModel.PairCount) * m_stepZ - (m_stepZ * 4f),
                               false,
                               new Vector3(0.7f, 0.7f));
                }
                if (levelModel.CountOfLeaves > 0)
                {
                    // Leaves start one step beyond FakeCount + 2*PairCount steps and go one step
                    // further per leaf. For example, 5 fakes and 10 pairs give 25*-0.4 - 0.4 =
                    // -10.4.
                    BuildLeaves(leaves, parent, listPos, levelModel.CountOfLeaves, (levelModel.FakeCount + (levelModel.PairCount * 2)) * m_stepZ + m_stepZ, 
                                new Vector3(0.9f, 0.9f, 1f), listLeavs); 
                }
            }
        }

        /// <summary>
        /// Heap layout: pairs are stacked at fixed points with random unique depths instead of
        /// random positions. Only the sprite, crystal, area and box fields are refreshed here
        /// before BuildHeapItems does the work.
        /// </summary>
        public void BuildHeap(LevelModel levelModel, 
                              GameObject itemObject, 
                              Transform parent, 
                              Dictionary<int, List<LevelItem>> pairs, 
                              Func<bool, int, bool, BoxType, List<Sprite>> getSprite,
                              Func<Sprite> getCristal,
                              bool isDouble = false,
                              bool isBlackWhite = false)
        {
            m_listIndex = new List<float>();
            // The area shrinks to 90% of the screen bounds in x and 60% in y. For example, min
            // (-5, -8) and max (5, 8) become (-4.5, -4.8) and (4.5, 4.8).
            m_minPoint = new Vector2(ApplicationContainer.Instance.ScrenMinPoint.x * 0.9f, ApplicationContainer.Instance.ScrenMinPoint.y * 0.6f);
            m_maxPoint = new Vector2(ApplicationContainer.Instance.ScrenMaxPoint.x * 0.9f, ApplicationContainer.Instance.ScrenMaxPoint.y * 0.6f);
            m_getSprite = getSprite;
            m_getCristal = getCristal;
            m_hasBoxes = levelModel.Boxes.Count > 0;
            m_boxes = levelModel.Boxes;

            BuildHeapItems(levelModel, itemObject, parent, pairs, 0, isDouble, isBlackWhite);
        }

        /// <summary>
        /// Builds count HO_Halves objects, each registered alone under key i, with its two halves
        /// at independent random positions and angles. The second half of every even-indexed object
        /// gets a crystal. Leaves are laid out first at depths past count*4 steps, and bombs come
        /// last.
        /// </summary>
        public void BuildHalves(int count,
                                GameObject itemObject,
                                GameObject bombObject,
                                Transform parent,
                                Dictionary<int, List<LevelItem>> pairs,
                                Func<List<Sprite>> getSprite,
                                Func<Sprite> getCristal,
                                int bombsCount,
                                Sprite textureBomb,
                                int CountOfLeaves,
                                LeavesHO leaves,
                                List<Vector2> listPos,
                                List<LeavesHO> listLeavs)
        {
            if (CountOfLeaves > 0)
            {
                // For count 3 the leaves start at 3*4*-0.4 - 0.4 = -5.2.
                BuildLeaves(leaves, parent, listPos, CountOfLeaves, count * 4 * m_stepZ + m_stepZ, new Vector3(0.9f, 0.9f, 1f), listLeavs);
            }
            m_listIndex = new List<float>();
            m_minPoint = ApplicationContainer.Instance.ScrenMinPoint;
            m_maxPoint = ApplicationContainer.Instance.ScrenMaxPoint;
            m_getSpriteHalves = getSprite;
            m_getCristal = getCristal;

            for (int i = 0; i < count; i++)
            {
                var list = m_getSpriteHalves.Invoke();
                if (pairs != null)
                {
                    pairs.Add(i, new List<LevelItem>());
                }
                var obj = UnityEngine.Object.Instantiate(itemObject, parent).GetComponent<HO_Halves>();
                // Each object is one unit deeper than the one before: object i sits at z = -1 - i.
                obj.transform.localPosition = new Vector3(0, 0, -1 - i);

                // Both draws stay at least 0.5 from the object's own origin and land in different
                // quadrants, because every RandomPos call moves to a new quadrant.
                var pos1 = RandomPos(obj);
                var pos2 = RandomPos(obj);

                // The int overload of Random.Range gives whole-degree angles from 0 to 360.
                float z = UnityEngine.Random.Range(0, 361);
                var rot1 = new Vector3(0, 0, z);
                z = UnityEngine.Random.Range(0, 361);
                var rot2 = new Vector3(0, 0, z);

                obj.Initialize(list[0], list[1], pos1, pos2, rot1, rot2, i);

                if (pairs != null)
                {
                    pairs[i].Add(obj);
                }

                // z now holds the second half's angle, so the crystal matches it. Its depth is the
                // object's z minus m_stepZ, so object 2 at -3 gives -2.6.
                if (i % 2 == 0)
                {
                    var cristal = UnityEngine.Object.Instantiate(bombObject, parent).GetComponent<HO_Element>();
                    cristal.Initialize(m_getCristal.Invoke(), ElementType.Cristal, BoxType.none, false, false);
                    cristal.transform.localPosition = new Vector3(pos2.x, pos2.y, obj.transform.localPosition.z - m_stepZ);
                    cristal.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
                    cristal.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                }
            }

            if (bombsCount > 0)
            {
                // For count 10 the z passed is -4 + 1.6 = -2.4, and BuildBombs adds one step to
                // give -2.8.
                BuildBombs(textureBomb,
                             bombObject,
                             parent,
                             ElementType.Bomb,
                             bombsCount,
                             count * m_stepZ - (m_stepZ * 4f),
                             false,
                             new Vector3(0.7f, 0.7f));
            }
        }

        /// <summary>
        /// Creates sets of one sprite at two sizes. Word levels get PairCount pairs of one small
        /// and one big element, and other levels get PairCount/2 sets of four, alternating small,
        /// big, small, big, under one key. Leaves are placed first, then the area bounds are set,
        /// and bombs come last.
        /// </summary>
        public void BuildBigSmall(LevelModel levelModel,
                                  GameObject itemObject,
                                  Transform parent,
                                  Dictionary<int, List<LevelItem>> pairs,
                                  Func<bool, int, bool, BoxType, List<Sprite>> getSprite,
                                  Func<Sprite> getCristal,
                                  int CountOfLeaves,
                                  Sprite textureBomb,
                                  LeavesHO leaves,
                                  List<Vector2> listPos,
                                  List<LeavesHO> listLeavs)
        {
            if (CountOfLeaves > 0)
            {
                BuildLeaves(leaves, parent, listPos, CountOfLeaves, levelModel.PairCount * 2 * m_stepZ + m_stepZ, new Vector3(0.9f, 0.9f, 1f), listLeavs);
            }

            m_getSprite = getSprite;
            m_getCristal = getCristal;
            m_maxPoint = ApplicationContainer.Instance.ScrenMaxPoint;


            var isSilhouette = levelModel.Siluet > 0;
            var isWord = levelModel.Word > 0;

            if (isSilhouette || isWord)
            {
                m_minPoint = ApplicationContainer.Instance.ScrenMinPoint + new Vector2(0, 2);
            }
            else
            {
                m_minPoint = ApplicationContainer.Instance.ScrenMinPoint;
            }
            if (isWord)
            {
                for (int i = 0; i < levelModel.PairCount; i++)
                {
                    var type = BoxType.none;
                    // Each set takes one sprite, and every element of the set uses list[0].
                    var list = m_getSprite.Invoke(true, 1, false, type);
                    if (pairs != null)
                    {
                        pairs.Add(i, new List<LevelItem>());
                    }
                    HO_Element previous = null;
                    for (int j = 0; j < 2; j++)
                    {
                        var small = UnityEngine.Object.Instantiate(itemObject, parent).GetComponent<HO_Element>();
                        if (j % 2 == 0)
                        {
                            small.Initialize(list[0], ElementType.HoElementSmol, type, false, false);
                            small.transform.localScale = m_scale / 1.5f;
                        }
                        else
                        {
                            small.Initialize(list[0], ElementType.HoElementBig, type, false, false);
                            small.transform.localScale = m_scale * 1.5f;
                        }

                        float z = UnityEngine.Random.Range(0, 361);
                        small.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
                        // Keeps each element at least 0.5 from the element before it in the same
                        // set; the first draw of a set has no such limit.
                        var pos = RandomPos(previous);
                        previous = small;
                        // Depth is -1 (from RandomPos) + m_stepZ*i + m_stepZ + j/10. For i 1 and j
                        // 1 that is -1 - 0.4 - 0.4 + 0.1 = -1.7.
                        var step = m_stepZ + j / 10f;
                        small.transform.localPosition = new Vector3(pos.x, pos.y, pos.z + m_stepZ * i + step);
                        // Word levels add a crystal under the small element of every fourth pair
                        // (i 0, 4, 8, ...), one step less deep than it. For i 4 the element is at
                        // -3.0 and the crystal at -2.6.
                        if (i % 4 == 0 && j == 0)
                        {
                            var cristal = UnityEngine.Object.Instantiate(itemObject, parent).GetComponent<HO_Element>();
                            cristal.Initialize(m_getCristal.Invoke(), ElementType.Cristal, BoxType.none, false, false);
                            cristal.transform.localPosition = new Vector3(pos.x, pos.y, small.transform.localPosition.z - step);
                            cristal.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
                            cristal.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                        }
                        if (pairs != null)
                        {
                            pairs[i].Add(small);
                            small.KeyPair = i;
                        }
                    }
                }
            }
            else
            {
                // Integer division, so an odd PairCount drops one: 5 gives 2 sets of four.
                for (int i = 0; i < levelModel.PairCount / 2; i++)
                {
                    var type = BoxType.none;
                    var list = m_getSprite.Invoke(true, 1, false, type);
                    if (pairs != null)
                    {
                        pairs.Add(i, new List<LevelItem>());
                    }
                    HO_Element previous = null;
                    for (int j = 0; j < 4; j++)
                    {
                        var small = UnityEngine.Object.Instantiate(itemObject, parent).GetComponent<HO_Element>();
                        if (j % 2 == 0)
                        {
                            small.Initialize(list[0], ElementType.HoElementSmol, type, false, false);
                            small.transform.localScale = m_scale / 1.5f;
                        }
                        else
                        {
                            small.Initialize(list[0], ElementType.HoElementBig, type, false, false);
                            small.transform.localScale = m_scale * 1.5f;
                        }

                        float z = UnityEngine.Random.Range(0, 361);
                        small.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
                        var pos = RandomPos(previous);
                        previous = small;
                        var step = m_stepZ + j / 10f;
                        small.transform.localPosition = new Vector3(pos.x, pos.y, pos.z + m_stepZ * i + step);
                        // Here every second set (i 0, 2, ...) gets a crystal.
                        if (i % 2 == 0 && j == 0)
                        {
                            var cristal = UnityEngine.Object.Instantiate(itemObject, parent).GetComponent<HO_Element>();
                            cristal.Initialize(m_getCristal.Invoke(), ElementType.Cristal, BoxType.none, false, false);
                            cristal.transform.localPosition = new Vector3(pos.x, pos.y, small.transform.localPosition.z - step);
                            cristal.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
                            cristal.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                        }
                        if (pairs != null)
                        {
                            pairs[i].Add(small);
                            small.KeyPair = i;
                        }
                    }
                }
            }

            if (levelModel.CountOfBombs > 0)
            {
                BuildBombs(textureBomb,
                            itemObject,
                            parent,
                            ElementType.Bomb,
                            levelModel.CountOfBombs,
                            levelModel.PairCount * m_stepZ - (m_stepZ * 4f),
                            false,
                            new Vector3(0.7f, 0.7f));
            } 
        }

        /// <summary>
        /// Builds levelModel.PairCount pairs for the heap layout. Without isDouble both elements of
        /// a pair sit at local (0, 0) and differ only in depth and angle. With isDouble the first
        /// element goes to the m_minPoint corner and the second to the m_maxPoint corner. Depths
        /// come from RandomZ, so m_listIndex must be set before the call.
        /// </summary>
        private void BuildHeapItems(LevelModel levelModel, 
                                    GameObject itemobject, 
                                    Transform parent, 
                                    Dictionary<int, List<LevelItem>> pairs = null, 
                                    int startKey = 0, 
                                    bool isDouble = false,
                                    bool isBlackWhite = false,
                                    bool isFakeList = false)
        {
            for (int i = 0; i < levelModel.PairCount; i++)
            {
                var type = BoxType.none;
                // Boxes are assigned by cumulative counts: with counts 3 and 2, sets 0-2 get the
                // first box type and sets 3-4 the second.
                if (m_hasBoxes)
                {
                    if (!isFakeList)
                    {
                        if (i < m_boxes[0].Value)
                        {
                            type = m_boxes[0].Key;
                        }
                        else if (i < m_boxes[0].Value + m_boxes[1].Value)
                        {
                            type = m_boxes[1].Key;
                        }
                        else if (i < m_boxes[0].Value + m_boxes[1].Value + m_boxes[2].Value)
                        {
                            type = m_boxes[2].Key;
                        }
                        else if (i < m_boxes[0].Value + m_boxes[1].Value + m_boxes[2].Value + m_boxes[3].Value)
                        {
                            type = m_boxes[3].Key;
                        }
                    }
                    else
                    {
                        // Fake sets draw random BoxType values until one is not used by any level
                        // box. The exclusive int bound of Random.Range leaves the last declared
                        // BoxType out of the draw.
                        bool typeTaken = false;
                        do
                        {
                            typeTaken = false;
                            type = (BoxType)Enum.ToObject(typeof(BoxType), UnityEngine.Random.Range(0, Enum.GetNames(typeof(BoxType)).Length - 1));
                            foreach (var box in m_boxes)
                            {
                                if (box.Key == type)
                                {
                                    typeTaken = true;
                                    break;
                                }
                            }
                        } while (typeTaken);
                    }
                }

                var list = m_getSprite.Invoke(true, 1, false, type);
                if (pairs != null)
                {
                    pairs.Add(startKey + i, new List<LevelItem>());
                }
                for (int j = 0; j < 2; j++)
                {
                    var obj = UnityEngine.Object.Instantiate(itemobject, parent).GetComponent<HO_Element>();
                    obj.Initialize(list[0], ElementType.HoElement, type, true, false);
                    float z = UnityEngine.Random.Range(0, 361);

                    if (isDouble)
                    {
                        if (j == 0)
                        {
                            // RandomZ(1, 300) times m_stepZ gives a depth between -0.4 and -120
                            // from a draw not used before in this build; a draw of 10 gives -4.
                            var randZ = RandomZ(1f, 300f);
                            obj.transform.localPosition = new Vector3(m_minPoint.x, m_minPoint.y, randZ * m_stepZ);
                            // Every even-indexed pair gets a crystal on its first element, one
                            // step less deep than that element.
                            if (i % 2 == 0)
                            {
                                var cristal = UnityEngine.Object.Instantiate(itemobject, parent).GetComponent<HO_Element>();
                                cristal.Initialize(m_getCristal.Invoke(), ElementType.Cristal, BoxType.none, false, false);
                                cristal.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, obj.transform.localPosition.z - m_stepZ);
                                cristal.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
                                cristal.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                            }
                        }
                        else
                        {
                            var randZ = RandomZ(1f, 300f);
                            obj.transform.localPosition = new Vector3(m_maxPoint.x, m_maxPoint.y, randZ * m_stepZ);
                            // In double mode with isBlackWhite, the element in the max corner is
                            // shaded.
                            if (isBlackWhite)
                            {
                                obj.SetShader(ApplicationContainer.Instance.GlobalConst.SHADER_BLACK_AND_WHITE);
                            }
                        }
                    }
                    else
                    {
                        // Without isDouble both elements share local (0, 0), so only depth and
                        // rotation tell them apart; the range here is 1 to 200.
                        var randZ = RandomZ(1f, 200f);
                        obj.transform.localPosition = new Vector3(0, 0, randZ * m_stepZ);
                        if (i % 2 == 0 && j == 0)
                        {
                            var cristal = UnityEngine.Object.Instantiate(itemobject, parent).GetComponent<HO_Element>();
                            cristal.Initialize(m_getCristal.Invoke(), ElementType.Cristal, BoxType.none, false, false);
                            cristal.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, obj.transform.localPosition.z - m_stepZ);
                            cristal.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
                            cristal.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                        }
                    }

                    obj.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));

                    if (pairs != null)
                    {
                        pairs[startKey + i].Add(obj);
                        obj.KeyPair = startKey + i;
                    }
                }
            }
        }

        /// <summary>
        /// Core builder for Build: creates itemCount sets of matchItemsCount elements and registers
        /// set i under startKey + i, or under -1 - i when isFakeList is set. Element j of set i
        /// gets depth prefab z + startZ + m_stepZ*i + m_stepZ + j/10. Positions either spread
        /// across quadrants away from earlier elements of the same set or, with blackAndWhite,
        /// split between the left and right halves of the area.
        /// </summary>
        private void BuildItems(int itemCount, 
                                GameObject itemObject, 
                                Transform parent, 
                                Vector3 scale, 
                                Dictionary<int, List<LevelItem>> pairs = null, 
                                int matchItemsCount = 1, 
                                float startZ = 0f,
                                bool blackAndWhite = false,
                                bool hasCardSpot = false,
                                int startKey = 0,
                                List<HO_Element> cristalForTutorial = null,
                                bool isFakeForColor = false,
                                bool isFakeList = false)
        {
            // Flips after every element and keeps its value across sets, so black-and-white
            // placement alternates left, right, left over the whole call. With two elements per
            // set, element 0 is always left and colored and element 1 always right and shaded.
            bool isNeedSwap = false;
            // Per-call copy of the box counts. Each assignment decrements the chosen box's count,
            // and a box stops being drawn once its count reaches 0.
            List<int> boxCounts = new List<int>();
            if (m_hasBoxes)
            {
                foreach (var box in m_boxes)
                {
                    boxCounts.Add(box.Value);
                }
            }

            for (int i = 0; i < itemCount; i++)
            {
                var type = BoxType.none;
                if (m_hasBoxes)
                {
                    if (!isFakeList)
                    {
                        // Draws a random box index among those with sets left; counts [1, 2] can
                        // yield first, second, second in any order.
                        int random = -1;
                        do
                        {
                            random = UnityEngine.Random.Range(0, boxCounts.Count);
                        } while (boxCounts[random] == 0);
                        type = m_boxes[random].Key;
                        boxCounts[random]--;
                    }
                    else
                    {
                        bool typeTaken = false;
                        do
                        {
                            typeTaken = false;
                            type = (BoxType)Enum.ToObject(typeof(BoxType), UnityEngine.Random.Range(0, Enum.GetNames(typeof(BoxType)).Length - 1));
                            foreach (var box in m_boxes)
                            {
                                if (box.Key == type)
                                {
                                    typeTaken = true;
                                    break;
                                }
                            }
                        } while (typeTaken);
                    }
                }

                // The first argument is false in color or box levels and otherwise says whether
                // the set has more than one element. The second is 3 for triples and 1 otherwise.
                var list = m_getSprite.Invoke(m_isColor || m_hasBoxes ? false : matchItemsCount > 1, matchItemsCount > 2 ? 3 : 1, isFakeForColor, type);
                if (pairs != null)
                {
                    if (!isFakeList)
                    {
                        pairs.Add(startKey + i, new List<LevelItem>());
                    }
                    else
                    {
                        pairs.Add(-1 - i, new List<LevelItem>());
                    }
                }

                // The first and second elements of the current set, reset for each set and used to
                // keep later elements of the set away from them.
                HO_Element prev1 = null;
                HO_Element prev2 = null;

                for (int j = 0; j < matchItemsCount; j++)
                {
                    var obj = UnityEngine.Object.Instantiate(itemObject, parent).GetComponent<HO_Element>();

                    if (j == 1 && m_isStaying) //Кость не перетаскиваемая
                    {
                        // m_isColor gives each element its own sprite from the list, so the list
                        // has to hold matchItemsCount sprites; otherwise every element shares
                        // list[0].
                        obj.Initialize(m_isColor ? list[j] : list[0], ElementType.HoElement, type, false, true);
                    }
                    else if (hasCardSpot)
                    {
                        // Card-spot items use the two-argument Initialize, so no BoxType is
                        // passed.
                        obj.Initialize(m_isColor ? list[j] : list[0], ElementType.HoElement);
                    }
                    else
                    {
                        obj.Initialize(m_isColor ? list[j] : list[0], ElementType.HoElement, type, false, false);
                    }

                    obj.transform.localScale = scale;

                    float z = UnityEngine.Random.Range(0, 361);

                    Vector3 pos = Vector3.zero;
                    if (!blackAndWhite)
                    {
                        // The third element of a triple is redrawn while it is within 3 units of
                        // both earlier elements, at most 100 times.
                        if (j > 1 && prev2 != null)
                        {
                            var lst = new List<LevelItem>();
                            lst.Add(prev1);
                            lst.Add(prev2);
                            pos = RandomPos(lst);
                        }
                        else
                        {
                            // Element 0 is drawn with no limit and element 1 at least 0.5 from
                            // element 0; each is then stored as prev1 or prev2.
                            pos = RandomPos(prev1);
                            if (j == 1)
                            {
                                prev2 = obj;
                            }
                            else
                            {
                                prev1 = obj;
                            }
                        }
                    }
                    else
                    {
                        // Keeps the element's current z and flips the side for the next element.
                        pos = RandomPos(obj, isNeedSwap);
                        if (isNeedSwap)
                        {
                            obj.SetShader(ApplicationContainer.Instance.GlobalConst.SHADER_BLACK_AND_WHITE);
                        }
                        isNeedSwap = !isNeedSwap;
                    }

                    // Worked depth: startZ -3, i 2, j 1 and prefab z 0 give 0 - 3 - 0.8 - 0.4 +
                    // 0.1 = -4.1. SetStartZ receives the same value before the position is
                    // applied.
                    var step = m_stepZ + j / 10f;
                    obj.SetStartZ(obj.transform.localPosition.z + startZ + m_stepZ * i + step);
                    obj.transform.localPosition = new Vector3(pos.x, pos.y, obj.transform.localPosition.z + startZ + m_stepZ * i + step);
                    obj.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));

                    // Crystals go on every element after the first in even-indexed sets, so a pair
                    // gets one crystal and a triple two. Single-item fake sets and card items
                    // never get one. The crystal's depth is the element's depth minus step, so
                    // -4.1 - (-0.3) = -3.8.
                    if (i % 2 == 0 && j > 0 && !hasCardSpot)
                    {
                        var cristal = UnityEngine.Object.Instantiate(itemObject, parent).GetComponent<HO_Element>();
                        cristal.Initialize(m_getCristal.Invoke(), ElementType.Cristal, BoxType.none, false, false);
                        cristal.transform.localPosition = new Vector3(pos.x, pos.y, obj.transform.localPosition.z - step);
                        cristal.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
                        cristal.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                        cristal.name = "Crystal";
                        if (cristalForTutorial != null)
                        {
                            cristalForTutorial.Add(cristal);
                        }
                    }
                    // The key and KeyPair follow the same rule as the dictionary entry created
                    // above: startKey + i, or -1 - i for fake lists.
                    if (pairs != null)
                    {
                        if (!isFakeList)
                        {
                            pairs[startKey + i].Add(obj);
                            obj.KeyPair = startKey + i;
                        }
                        else
                        {
                            pairs[-1 - i].Add(obj);
                            obj.KeyPair = -1 - i;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds count pairs whose two elements show the two different sprites from the callback,
        /// registered under key i with KeyPair i. Every even pair gets a crystal, and bombs follow.
        /// The area floor is raised by 2 units, as in word levels.
        /// </summary>
        public void BuildHomonym(int count,
                                 GameObject itemObject,
                                 Transform parent,
                                 Dictionary<int, List<LevelItem>> pairs,
                                 Func<List<Sprite>> getSprite,
                                 Func<Sprite> getCristal,
                                 int bombsCount,
                                 Sprite textureBomb,
                                 int CountOfLeaves,
                                 LeavesHO leaves,
                                 List<Vector2> listPos,
                                 List<LeavesHO> listLeavs)
        {
            if (CountOfLeaves > 0)
            {
                BuildLeaves(leaves, parent, listPos, CountOfLeaves, count * 4 * m_stepZ + m_stepZ, new Vector3(0.9f, 0.9f, 1f), listLeavs);
            }
            m_listIndex = new List<float>();
            m_minPoint = ApplicationContainer.Instance.ScrenMinPoint + new Vector2(0, 2);
            m_maxPoint = ApplicationContainer.Instance.ScrenMaxPoint;
            m_getSpriteHomonym = getSprite;
            m_getCristal = getCristal;

            for (int i = 0; i < count; i++)
            {
                var list = m_getSpriteHomonym.Invoke();

                if (pairs != null)
                {
                    pairs.Add(i, new List<LevelItem>());
                }

                HO_Element previous = null;
                var first = UnityEngine.Object.Instantiate(itemObject, parent).GetComponent<HO_Element>();
                float z = UnityEngine.Random.Range(0, 361);
                first.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
                // previous is null here, so the first element has no distance limit, and the
                // second is kept at least 0.5 from it. Their depths are -1 + m_stepZ*i plus 0.1
                // and 0.2.
                var pos = RandomPos(previous);
                previous = first;
                first.transform.localPosition = new Vector3(pos.x, pos.y, pos.z + m_stepZ * i + 0.1f);
                first.KeyPair = i;

                first.Initialize(list[0], ElementType.HoElement, BoxType.none, false);

                var second = UnityEngine.Object.Instantiate(itemObject, parent).GetComponent<HO_Element>();
                z = UnityEngine.Random.Range(0, 361);
                second.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
                pos = RandomPos(previous);
                previous = second;
                second.transform.localPosition = new Vector3(pos.x, pos.y, pos.z + m_stepZ * i + 0.2f);
                second.KeyPair = i;

                second.Initialize(list[1], ElementType.HoElement, BoxType.none, false);

                if (pairs != null)
                {
                    pairs[i].Add(first);
                    pairs[i].Add(second);
                }

                // The crystal takes the second element's angle, because z was redrawn for it, and
                // sits one step less deep than the first element.
                if (i % 2 == 0)
                {
                    var obj = UnityEngine.Object.Instantiate(itemObject, parent).GetComponent<HO_Element>();
                    obj.Initialize(m_getCristal.Invoke(), ElementType.Cristal, BoxType.none, false, false);
                    obj.transform.localPosition = new Vector3(first.transform.localPosition.x, second.transform.localPosition.y, first.transform.localPosition.z - m_stepZ);
                    obj.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
                    obj.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                }
            }

            if (bombsCount > 0)
            {
                BuildBombs(textureBomb,
                             itemObject,
                             parent,
                             ElementType.Bomb,
                             bombsCount,
                             count * m_stepZ - (m_stepZ * 4f),
                             false,
                             new Vector3(0.7f, 0.7f));
            }
        }

        /// <summary>
        /// Switches to a quadrant other than the last one used, draws a point there through
        /// RandomAndCheckPos, and redraws in the same quadrant until the point is at least 0.5
        /// units from item in x and y. With item null the first draw is returned. The returned z is
        /// always -1.
        /// </summary>
        private Vector3 RandomPos(LevelItem item)
        {
            int rand = -1;
            do
            {
                rand = UnityEngine.Random.Range(0, 4);
            } while (rand == m_indexRectangle);

            m_indexRectangle = rand;

            var pos = RandomAndCheckPos(m_indexRectangle);
            if (item == null)
            {
                return pos;
            }

            while (Vector2.Distance(new Vector2(item.transform.localPosition.x, item.transform.localPosition.y), new Vector2(pos.x, pos.y)) < 0.5f)
            {
                pos = RandomAndCheckPos(m_indexRectangle);
            }

            return pos;
        }

        /// <summary>
        /// Uses the same quadrant switch, then redraws while the point is within 3 units of both
        /// items[0] and items[1]; a point far from either one is accepted. After 100 redraws the
        /// last point is kept. items must hold at least two elements.
        /// </summary>
        private Vector3 RandomPos(List<LevelItem> items)
        {
            int rand = -1;
            do
            {
                rand = UnityEngine.Random.Range(0, 4);
            } while (rand == m_indexRectangle);

            m_indexRectangle = rand;

            var pos = RandomAndCheckPos(m_indexRectangle);

            if (items == null)
            {
                return pos;
            }

            int count = 0;
            while ((Vector2.Distance(new Vector2(items[0].transform.localPosition.x, items[0].transform.localPosition.y), new Vector2(pos.x, pos.y)) < 3f) &&
                   (Vector2.Distance(new Vector2(items[1].transform.localPosition.x, items[1].transform.localPosition.y), new Vector2(pos.x, pos.y)) < 3f))
            {
                pos = RandomAndCheckPos(m_indexRectangle);
                count++;

                if (count == 100)
                {
                    break;
                }
            }

            return pos;
        }

        /// <summary>
        /// Draws x and y inside the current quadrant (m_indexRectangle), split at half of
        /// m_maxPoint on each axis. With min (-5, -8) and max (5, 8), quadrant 0 spans x -5..2.5
        /// and y -8..4, and quadrant 3 spans x 2.5..5 and y 4..8. In box levels it redraws while
        /// the point is within 2.5 of a box.
        /// </summary>
        private Vector3 RandomAndCheckPos(int index)
        {
            float x = 0;
            float y = 0;
            var isBox = m_hasBoxes;
            int count = 0;
            do
            {
                if (m_indexRectangle == 0)
                {
                    x = UnityEngine.Random.Range(m_minPoint.x, m_maxPoint.x / 2f);
                    y = UnityEngine.Random.Range(m_minPoint.y, m_maxPoint.y / 2f);
                }
                if (m_indexRectangle == 1)
                {
                    x = UnityEngine.Random.Range(m_maxPoint.x / 2f, m_maxPoint.x);
                    y = UnityEngine.Random.Range(m_minPoint.y, m_maxPoint.y / 2f);
                }
                if (m_indexRectangle == 2)
                {
                    x = UnityEngine.Random.Range(m_minPoint.x, m_maxPoint.x / 2f);
                    y = UnityEngine.Random.Range(m_maxPoint.y / 2f, m_maxPoint.y);
                }
                if (m_indexRectangle == 3)
                {
                    x = UnityEngine.Random.Range(m_maxPoint.x / 2f, m_maxPoint.x);
                    y = UnityEngine.Random.Range(m_maxPoint.y / 2f, m_maxPoint.y);
                }

                if (isBox)
                {
                    isBox = CheckDistanceToBoxes(new Vector2(x, y));
                }

                count++;
                // After the eleventh draw the last point is accepted even if it is still near a
                // box.
                if (count > 10)
                {
                    isBox = false;
                }


            } while (isBox);


            // Fixed z of -1. BuildItems and BuildHalves use only x and y, while BuildBigSmall and
            // BuildHomonym add their depth offsets to it.
            return new Vector3(x, y, -1);
        }

        /// <summary>
        /// Asks the event holder for up to four box positions by index and reports whether pos is
        /// within 2.5 units of any of them. A returned (-1, -1, -1) ends the scan early, and only
        /// the x and y of each box position are compared.
        /// </summary>
        private bool CheckDistanceToBoxes(Vector2 pos)
        {
            for (int i = 0; i < 4; i++)
            {
                var box = ApplicationContainer.Instance.EventHolder.OnGetBoxPosition(i);
                if (box == new Vector3(-1, -1, -1))
                {
                    break;
                }

                if (Vector2.Distance(pos, box) < 2.5f)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Black-and-white split: rightHalf false draws x between minPoint.x and 0, and true draws it
        /// between 0 and maxPoint.x. y spans the whole area and the item's current z is kept.
        /// </summary>
        private Vector3 RandomPos(HO_Element item, bool rightHalf)
        {
            float x = 0;
            float y = 0;

            if (!rightHalf)
            {
                x = UnityEngine.Random.Range(m_minPoint.x, 0);
            }
            else
            {
                x = UnityEngine.Random.Range(0, m_maxPoint.x);
            }
            y = UnityEngine.Random.Range(m_minPoint.y, m_maxPoint.y);

            return new Vector3(x, y, item.transform.localPosition.z);
        }

        /// <summary>
        /// Draws from the range until the value is not already in m_listIndex, then records it, so
        /// calls within one build never return the same value twice.
        /// </summary>
        private float RandomZ(float min, float max)
        {
            float z = -1f;
            do
            {
                z = UnityEngine.Random.Range(min, max);
            } while (m_listIndex.Contains(z));
            m_listIndex.Add(z);

            return z;
        }

        /// <summary>
        /// Spawns a crystal for each even i below count, so count 5 gives crystals for 0, 2 and 4.
        /// Each goes to the m_minPoint corner with isDouble, or to local (0, 0) otherwise, with a
        /// depth from RandomZ between -0.1 and -30. It also records i*2 in m_listIndex, so later
        /// RandomZ draws skip that value.
        /// </summary>
        private void BuildCristal(int count, GameObject cristalObj, Transform parent, bool isDouble)
        {
            for (int i = 0; i < count; i++)
            {
                if (i % 2 == 0)
                {
                    var obj = UnityEngine.Object.Instantiate(cristalObj, parent).GetComponent<HO_Element>();
                    obj.Initialize(m_getCristal.Invoke(), ElementType.Cristal, BoxType.none, false, false);

                    m_listIndex.Add(i * 2);
                    float z = UnityEngine.Random.Range(0, 361);
                    if (isDouble)
                    {
                        obj.transform.localPosition = new Vector3(m_minPoint.x, m_minPoint.y, RandomZ(-0.1f, -30f));
                    }
                    else
                    {
                        obj.transform.localPosition = new Vector3(0, 0, RandomZ(-0.1f, -30f));
                    }

                    obj.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
                    obj.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                }
            }
        }

        /// <summary>
        /// Places count bombs at random points inset 1 unit from each screen edge, all at the same
        /// depth z + m_stepZ, with the given scale and drag flag.
        /// </summary>
        private void BuildBombs(Sprite texture, GameObject obj, Transform parent, ElementType type, int count, float z, bool isDrag, Vector3 scale)
        {
            for (int i = 0; i < count; i++)
            {
                var bomb = UnityEngine.Object.Instantiate(obj, parent).GetComponent<HO_Element>();
                bomb.Initialize(texture, type, BoxType.none, isDrag, false);

                var pos = new Vector3(UnityEngine.Random.Range(ApplicationContainer.Instance.ScrenMinPoint.x + 1f, ApplicationContainer.Instance.ScrenMaxPoint.x - 1f),
                                      UnityEngine.Random.Range(ApplicationContainer.Instance.ScrenMinPoint.y + 1f, ApplicationContainer.Instance.ScrenMaxPoint.y - 1f),
                                      z + m_stepZ);
                bomb.transform.localPosition = pos;
                bomb.transform.localScale = scale;
            }
        }

        /// <summary>
        /// Appends the grid cell centers to listPos, then puts leaf i at listPos[i], so any entries
        /// already in the list are used first. Depth grows by one m_stepZ per leaf, and each leaf
        /// is given a random whole-degree angle.
        /// </summary>
        private void BuildLeaves(LeavesHO leavsObj, Transform parent, List<Vector2> listPos, int count, float z, Vector3 scale, List<LeavesHO> listLeavs)
        {
            BuildGridForLeaves(listPos);
            for (int i = 0; i < count; i++)
            {
                var leaf = UnityEngine.Object.Instantiate(leavsObj, parent).GetComponent<LeavesHO>();
                leaf.Initialize(null, ElementType.List, true);
                Vector3 pos = new Vector3(listPos[i].x, listPos[i].y, z + i * m_stepZ);
                leaf.transform.localPosition = pos;
                float angle = UnityEngine.Random.Range(0, 361);
                leaf.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
                leaf.transform.localScale = scale;

                // Every leaf is also added to the caller's listLeavs.
                listLeavs.Add(leaf);
            }
        }

        /// <summary>
        /// Cells are a quarter of the screen width by a third of its height, with 4 centers per row
        /// for 3 - m_leavesShift rows, starting at the lowest y. With shift 0, width 8 and height
        /// 12 from min (-4, -6), the centers are at x -3, -1, 1, 3 and y -4, 0, 4. Shift 1 keeps
        /// only the rows at 0 and 4.
        /// </summary>
        private void BuildGridForLeaves(List<Vector2> listPos)
        {
            float x = ApplicationContainer.Instance.Width / 4f;
            float y = ApplicationContainer.Instance.Height / 3f;
            var firstPos = new Vector2(ApplicationContainer.Instance.ScrenMinPoint.x + x / 2, ApplicationContainer.Instance.ScrenMinPoint.y + y * (m_leavesShift + 0.5f));
            for (int i = 0; i < 3 - m_leavesShift; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    listPos.Add(new Vector2(firstPos.x + x * j, firstPos.y));
                }

                firstPos = new Vector2(firstPos.x, firstPos.y + y);
            }
        }

    }
}
