/*
 * Lays out an associative-series level under a scene parent. It picks series from a pool that
 * share no sprites, makes two pieces for each sprite of each series, and then scatters crystal,
 * bomb and leaf pieces over them. Build must run first, because it stores the pool, prefab, parent
 * and screen bounds in fields that every placement helper reads. Series pieces and crystals are
 * placed through a 3x3 grid of screen cells. A queue shared by all of them remembers recently used
 * cells, so consecutive pieces land in different cells. Depth grows by a fixed negative step per
 * piece already created, so later pieces sit at more negative z.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.AssociativeSeries;
using Assets.Scripts.Core.Level.Associations;
using Assets.Scripts.Core.Level.HO;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Builders
{
    class AssociativeSeriesBuilder
    {
        /// <summary>
        /// Series chosen by index; Build sets it, and both selection and series layout read it.
        /// </summary>
        private List<AssociativeSeriesObjective> m_seriesPool;
        /// <summary>
        /// Placement rectangle. Build sets it from the screen bounds with the bottom raised by 2
        /// units, so series pieces and crystals stay out of that bottom strip.
        /// </summary>
        private Vector2 m_minPoint = Vector2.zero;
        private Vector2 m_maxPoint = Vector2.zero;
        /// <summary>
        /// Depth added per earlier piece. With -0.4, the fifth series piece (four before it) sits
        /// 1.6 units toward negative z from the prefab's own depth.
        /// </summary>
        private float m_stepZ = -0.4f;
        /// <summary>
        /// Every depth RandomZ has handed out, so crystals do not repeat a z value.
        /// </summary>
        private List<float> m_usedZdepth = new List<float>();
        private List<int> m_usedSeriesIndexes = new List<int>();

        /// <summary>
        /// Supplies the sprite for each crystal and is called once per crystal.
        /// </summary>
        private Func<Sprite> m_getCristal;

        /// <summary>
        /// Same list object that Build returns through its out parameter, so pieces added here
        /// reach the caller.
        /// </summary>
        List<Associations_Element> m_instants;
        Vector3 m_defaultScale = new Vector3(0.7f, 0.7f, 1);

        private GameObject m_itemPrefab;
        private Transform m_itemsParent;

        /// <summary>
        /// Grid cells (0-8) that RandomPos used most recently. It is trimmed so that a new cell
        /// differs from the two chosen before it.
        /// </summary>
        Queue<int> m_rectangleIndexes = new Queue<int>();

        /// <summary>
        /// Hash codes of the first four sprites of every series chosen in the current selection
        /// pass.
        /// </summary>
        List<int> m_usedItems;

        public AssociativeSeriesBuilder()
        {
        }

        /// <summary>
        /// Returns the chosen pool indexes in shuffled order. The crystal count is the sum of the
        /// three pair counts halved with integer division, e.g. 3+2+0 gives 2. Bombs and leaves
        /// also add FakeCount steps to their depth, and leaves add three more steps, so they lie
        /// beyond the series pieces.
        /// </summary>
        internal void Build(LevelModel levelModel, List<AssociativeSeriesObjective> seriesPool, GameObject levelItemObj, Transform parent, out List<Associations_Element> instants, out List<int> objectives, Func<Sprite> getCristalSprite, GameObject commonPrefab, GameObject leavesPrefab, Sprite dinamitSprite, ref List<LeavesHO> leavesList, ref List<Vector2> leavesGrid)
        {
            m_seriesPool = seriesPool;
            m_getCristal = getCristalSprite;
            m_itemPrefab = levelItemObj;
            m_itemsParent = parent;

            instants = new List<Associations_Element>();
            m_instants = instants;
            
            var scale = Vector3.one;

            var isSiluet = levelModel.Siluet > 0;

            m_maxPoint = ApplicationContainer.Instance.ScrenMaxPoint;
            m_minPoint = ApplicationContainer.Instance.ScrenMinPoint + new Vector2(0, 2f);

            // SelectObjectives resets its used-sprite list, so each Build starts fresh. The
            // shuffle sets the order in which series are laid out and reported.
            objectives = SelectObjectives(levelModel.PairCount);
            objectives = ShuffleList(objectives);

            for (var i = 0; i < objectives.Count; i++)
            {
                // The pool's series is copied so that the swap below leaves the pool unchanged.
                var list = new List<Sprite>(m_seriesPool[objectives[i]].Serie);
                var outpSprite = m_seriesPool[objectives[i]].GetOutOfLineSprite();
                // The former last sprite fills the OutOfLine slot, and the out-of-line sprite
                // takes the last slot. With four sprites and OutOfLine 1, [a,b,c,d] becomes
                // [a,d,c,X].
                list[m_seriesPool[objectives[i]].OutOfLine] = list[list.Count - 1];
                list[list.Count - 1] = outpSprite;
                CreateSerie(list, scale);
            }

            BuildCristal((levelModel.PairCount + levelModel.SecondPairCount + levelModel.ThirdPairCount) / 2, commonPrefab, parent, instants.Count * m_stepZ);

            if (levelModel.CountOfBombs > 0)
                BuildBombs(dinamitSprite, commonPrefab, parent, ElementType.Bomb, levelModel.CountOfBombs, (levelModel.FakeCount + m_instants.Count) * m_stepZ, false, new Vector3(0.7f, 0.7f));

            if (levelModel.CountOfLeaves > 0)
                BuildLeaves(leavesPrefab, parent, levelModel.CountOfLeaves, (levelModel.FakeCount + m_instants.Count + 3) * m_stepZ, new Vector3(0.9f, 0.9f, 1), ref leavesList, ref leavesGrid);
        }

        /// <summary>
        /// Draws random pool indexes until it finds one not yet taken whose first four sprites
        /// share no hash code with any series already picked, so no sprite appears in two chosen
        /// series. The pool must hold pairCount such series for the retry loop to finish, and each
        /// series needs at least four sprites.
        /// </summary>
        private List<int> SelectObjectives(int pairCount)
        {
            var resultIndexes = new List<int>();

            m_usedItems = new List<int>();

            for(int i = 0; i < pairCount; i++)
            {
                int next;
                do
                {
                    next = UnityEngine.Random.Range(0, m_seriesPool.Count);
                }
                while (resultIndexes.Contains(next) || !CanUse(m_seriesPool[next]));

                resultIndexes.Add(next);

                m_usedItems.Add(m_seriesPool[next].Serie[0].GetHashCode());
                m_usedItems.Add(m_seriesPool[next].Serie[1].GetHashCode());
                m_usedItems.Add(m_seriesPool[next].Serie[2].GetHashCode());
                m_usedItems.Add(m_seriesPool[next].Serie[3].GetHashCode());
            }

            return resultIndexes;
        }

        /// <summary>
        /// True when none of the first four sprites' hash codes is already in m_usedItems; sprites
        /// after the fourth are not checked.
        /// </summary>
        private bool CanUse(AssociativeSeriesObjective objective)
        {
            return !(m_usedItems.Contains(objective.Serie[0].GetHashCode()) ||
                m_usedItems.Contains(objective.Serie[1].GetHashCode()) ||
                m_usedItems.Contains(objective.Serie[2].GetHashCode()) ||
                m_usedItems.Contains(objective.Serie[3].GetHashCode()));
        }

        /// <summary>
        /// Each sprite yields two pieces with the same pair key, which is the sprite's index in the
        /// list. A four-sprite series therefore gives eight pieces keyed 0,0,1,1,2,2,3,3, and keys
        /// restart at 0 for every series. prev starts as null, so only the first piece of a series
        /// gets a free position, and each later one is kept away from the piece made just before
        /// it.
        /// </summary>
        internal void CreateSerie(List<Sprite> itemSprites, Vector3 scale, bool randomizePosition = true, bool randomizeRotation = true)
        {
            LevelItem prev = null;
            for (int i = 0; i < itemSprites.Count; i++)
            {
                var item = CreateItem(itemSprites[i], scale, prev, i, randomizePosition, randomizeRotation);
                prev = item;
                m_instants.Add(item);

                var item1 = CreateItem(itemSprites[i], scale, prev, i, randomizePosition, randomizeRotation);
                prev = item1;
                m_instants.Add(item1);
            }
        }

        /// <summary>
        /// Depth uses the piece count before this piece is added, so the n-th piece overall gets
        /// step*(n-1) added to the prefab's z. Integer Random.Range excludes its upper bound, so
        /// rotation is a whole degree from 0 to 359. With randomizePosition false the piece stays
        /// at x=0, y=0.
        /// </summary>
        private Associations_Element CreateItem(Sprite itemSprite, Vector3 scale, LevelItem prev, int pairKey, bool randomizePosition, bool randomizeRotation)
        {
            var item = GameObject.Instantiate(m_itemPrefab, m_itemsParent).GetComponent<Associations_Element>();

            item.Initialize(itemSprite, pairKey.ToString());
            item.transform.localScale = scale;

            float rotation = 0;
            if (randomizeRotation)
                rotation = UnityEngine.Random.Range(0, 360);

            float x = 0;
            float y = 0;
            if (randomizePosition)
            {
                if (prev != null)
                {
                    var pos = RandomPos(prev);
                    x = pos.x;
                    y = pos.y;
                }
                else
                {
                    x = UnityEngine.Random.Range(m_minPoint.x, m_maxPoint.x);
                    y = UnityEngine.Random.Range(m_minPoint.y, m_maxPoint.y);
                }
            }

            item.transform.localPosition = new Vector3(x, y, item.transform.localPosition.z + m_stepZ * m_instants.Count);
            item.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, rotation));
            return item;
        }

        /// <summary>
        /// Picks a 3x3 cell that is not in the recent-cell queue and samples a point inside it. It
        /// then resamples in that same cell until the point is at least 2 units from item. Callers
        /// use only the x and y of the result.
        /// </summary>
        private Vector3 RandomPos(LevelItem item)
        {
            int index = -1;
            do
            {
                index = UnityEngine.Random.Range(0, 9);
            }
            while (m_rectangleIndexes.Contains(index));

            var result = RandomAndCheckPos(index);

            m_rectangleIndexes.Enqueue(index);

            // Enqueuing and then trimming at three keeps the last two cells, so a cell can come
            // back after two other picks.
            if (m_rectangleIndexes.Count >= 3)
            {
                m_rectangleIndexes.Dequeue();
            }

            if (item == null)
                return result;

            while (Vector2.Distance(new Vector2(item.transform.localPosition.x, item.transform.localPosition.y), new Vector2(result.x, result.y)) < 2)
            {
                result = RandomAndCheckPos(index);
            }
            return result;
        }
        /// <summary>
        /// Chooses its cell the same way as the single-item overload. Resampling continues only
        /// while the point is within 3 units of both items[0] and items[1], so a non-null list
        /// needs at least two entries.
        /// </summary>
        private Vector3 RandomPos(List<LevelItem> items)
        {
            int index = -1;
            do
            {
                index = UnityEngine.Random.Range(0, 9);
            }
            while (m_rectangleIndexes.Contains(index));

            var result = RandomAndCheckPos(index);

            m_rectangleIndexes.Enqueue(index);

            if (m_rectangleIndexes.Count >= 3)
            {
                m_rectangleIndexes.Dequeue();
            }

            if (items == null)
                return result;

            while (Vector2.Distance(new Vector2(items[0].transform.localPosition.x, items[0].transform.localPosition.y), new Vector2(result.x, result.y)) < 3 && 
                Vector2.Distance(new Vector2(items[1].transform.localPosition.x, items[1].transform.localPosition.y), new Vector2(result.x, result.y)) < 3)
            {
                result = RandomAndCheckPos(index);
            }
            return result;
        }
        /// <summary>
        /// Uniform point over the whole placement rectangle at the given depth.
        /// </summary>
        internal Vector3 GetRandomPosition(float z)
        {
            var x = UnityEngine.Random.Range(m_minPoint.x, m_maxPoint.x);
            var y = UnityEngine.Random.Range(m_minPoint.y, m_maxPoint.y);
            return new Vector3(x, y, z);
        }
        /// <summary>
        /// Cell indexes map row by row: index/3 is the row counted from the bottom and index%3 is
        /// the column from the left. For example, index 5 gives row 1, column 2, which is the right
        /// third of the middle band. z is fixed at -1.
        /// </summary>
        private Vector3 RandomAndCheckPos(int index)
    {
        var y = index / 3;
        var x = index % 3;
        var size = m_maxPoint - m_minPoint;

        var resultX = UnityEngine.Random.Range(m_minPoint.x + (size.x / 3) * x, m_minPoint.x + (size.x / 3) * (x + 1));
        var resultY = UnityEngine.Random.Range(m_minPoint.y + (size.y / 3) * y, m_minPoint.y + (size.y / 3) * (y + 1));

            return new Vector3(resultX, resultY, -1);
        }

    /// <summary>
    /// When rightHalf is false, x is taken from the left half of the screen, up to x=0. Otherwise it
    /// comes from the right half.
    /// </summary>
    private Vector3 RandomPos(HO_Element item, bool rightHalf)
        {
            float x = 0;
            float y = 0;

            
                if (!rightHalf)
                    x = UnityEngine.Random.Range(m_minPoint.x, 0);
                else
                    x = UnityEngine.Random.Range(0, m_maxPoint.x);

                y = UnityEngine.Random.Range(m_minPoint.y, m_maxPoint.y);
            

            return new Vector3(x, y, item.transform.localPosition.z);
        }

        /// <summary>
        /// Draws floats in the range until one is not in m_usedZdepth, then records it. The list
        /// grows with every call.
        /// </summary>
        private float RandomZ(float min, float max)
        {
            float result = -1;
            do
            {
                result = UnityEngine.Random.Range(min, max);
            }
            while (m_usedZdepth.Contains(result));

            m_usedZdepth.Add(result);

            return result;
        }

        /// <summary>
        /// Places count crystals at half scale, not draggable, each at a fresh depth between -0.1
        /// and maxZ. The first goes anywhere in the rectangle. Each later one uses RandomPos, so it
        /// lands in a cell not used by the last two placements and at least 2 units from the
        /// previous crystal.
        /// </summary>
        private void BuildCristal(int count, GameObject prefab, Transform parent, float maxZ)
        {
            LevelItem prev = null;

            for (int i = 0; i < count; i++)
            {
                var cristal = GameObject.Instantiate(prefab, parent).GetComponent<HO_Element>();

                cristal.Initialize(m_getCristal(), ElementType.Cristal, BoxType.none, isDrugble: false);

                // The integer range excludes its upper bound, giving 0 to 360 degrees.
                float rotation = UnityEngine.Random.Range(0, 361);

                float x;
                float y;

                var z = RandomZ(-0.1f, maxZ);
                m_usedZdepth.Add(z);

                if (prev == null)
                {
                    x = UnityEngine.Random.Range(m_minPoint.x, m_maxPoint.x);
                    y = UnityEngine.Random.Range(m_minPoint.y, m_maxPoint.y);
                }
                else
                {
                    var pos = RandomPos(prev);
                    x = pos.x;
                    y = pos.y;
                }

                cristal.transform.localPosition = new Vector3(x, y, z);
                cristal.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, rotation));
                cristal.transform.localScale = new Vector3(0.5f, 0.5f, 1);

                prev = cristal;
            }
        }

        /// <summary>
        /// Bombs use the raw screen bounds inset by 1 unit on each side rather than the raised
        /// placement rectangle, so they can sit in the bottom strip. All bombs share one depth, one
        /// step beyond z, and keep the prefab's rotation.
        /// </summary>
        private void BuildBombs(Sprite texture, GameObject prefab, Transform parent, ElementType type, int count, float z, bool isDrag, Vector3 scale)
        {
            for (int i = 0; i < count; i++)
            {
                var bomb = GameObject.Instantiate(prefab, parent).GetComponent<HO_Element>();

                bomb.Initialize(texture, type, BoxType.none, isDrag);

                Vector3 position = new Vector3(UnityEngine.Random.Range(ApplicationContainer.Instance.ScrenMinPoint.x + 1, ApplicationContainer.Instance.ScrenMaxPoint.x - 1), 
                    UnityEngine.Random.Range(ApplicationContainer.Instance.ScrenMinPoint.y + 1, ApplicationContainer.Instance.ScrenMaxPoint.y - 1), z + m_stepZ);

                bomb.transform.localPosition = position;
                bomb.transform.localScale = scale;
            }
        }

        /// <summary>
        /// Replaces both caller lists. leavesPositions becomes the fixed eight-point grid and leaf
        /// i takes point i, so count must not exceed 8. Each leaf is one step deeper than the one
        /// before; starting at z=-4, leaves sit at -4, -4.4, -4.8.
        /// </summary>
        private void BuildLeaves(GameObject prefab, Transform parent, int count, float z, Vector3 scale, ref List<LeavesHO> leavesList, ref List<Vector2> leavesPositions)
        {
            leavesList = new List<LeavesHO>();

            leavesPositions = BuildGridForLeaves();

            for (int i = 0; i < count; i++)
            {
                var leaf = GameObject.Instantiate(prefab, parent).GetComponent<LeavesHO>();

                leaf.Initialize(null, ElementType.List, true);

                Vector3 position = new Vector3(leavesPositions[i].x, leavesPositions[i].y, z + i * m_stepZ);
                leaf.transform.localPosition = position;

                var rotation = UnityEngine.Random.Range(0, 361);
                leaf.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, rotation));
                
                leaf.transform.localScale = scale;

                leavesList.Add(leaf);
            }
        }

        /// <summary>
        /// Splits the screen width into four columns and the height into three rows, then returns
        /// the centres of the upper two rows, lower row first, left to right. The first point is
        /// half a column in from the left edge and one and a half rows up from the bottom, and the
        /// second row is one row higher.
        /// </summary>
        private List<Vector2> BuildGridForLeaves()
        {
            List<Vector2> points = new List<Vector2>();

            float leafWidth = ApplicationContainer.Instance.Width / 4;
            float leafHeight = ApplicationContainer.Instance.Height / 3;
            Vector2 startPoint = new Vector2(ApplicationContainer.Instance.ScrenMinPoint.x + leafWidth / 2, 
                ApplicationContainer.Instance.ScrenMinPoint.y + 3 * (leafHeight / 2));

            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    points.Add(new Vector2(startPoint.x + leafWidth * j, startPoint.y));
                }

                startPoint = new Vector2(startPoint.x, startPoint.y + leafHeight);
            }

            return points;
        }

        /// <summary>
        /// OrderBy computes one random key per element and sorts by it, giving a random order of
        /// the same elements.
        /// </summary>
        private List<T> ShuffleList<T>(IEnumerable<T> inputList)
        {
            return inputList.OrderBy(x => UnityEngine.Random.Range(0f, 1f)).ToList();
        }
    }
}
