/*
 * Lays out an associations level. It picks objective items by generation from a model list and
 * instantiates the base components they are made from. It then scatters unrelated filler items and
 * adds crystals, bombs and leaves. Build must run first, because it sets the prefab, parent,
 * screen bounds and crystal delegate that every helper reads. m_usedItemKeys is shared by
 * objective and filler selection so no key is placed twice. m_rectangleIndexes spreads consecutive
 * chained placements across a 3×3 grid of the play area, and each created item's z steps by
 * m_stepZ.
 */
using Assets.Scripts.Core.Level.Associations;
using Assets.Scripts.Core.Level.HO;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase;
using Assets.Scripts.System.DataBase.Models.Level;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Builders
{
    public class AssociationsBuilder
    {
        /// <summary>
        /// Build assigns this list. Objective selection filters it by generation, and
        /// SelectComponents looks components up in it by key.
        /// </summary>
        private List<AssociationsElementModel> m_modelList;
        private Vector2 m_minPoint = Vector2.zero;
        private Vector2 m_maxPoint = Vector2.zero;
        private Func<Sprite> m_getCristal;
        /// <summary>
        /// Item n gets n × -0.4 added to its z; for example, the tenth element (n = 9) gets -3.6.
        /// </summary>
        private float m_stepZ = -0.4f;
        /// <summary>
        /// This is the same list object as Build's instants output, so fillers and objective
        /// components reach the caller; crystals, bombs and leaves are not added.
        /// </summary>
        private List<Associations_Element> m_instants;
        /// <summary>
        /// RandomZ redraws until it gets a value not already in this list.
        /// </summary>
        private List<float> m_usedZdepth = new List<float>();
        /// <summary>
        /// Holds every key placed or reserved by objectives, their components and fillers.
        /// </summary>
        private List<string> m_usedItemKeys = new List<string>();
        private GameObject m_itemPrefab;
        private Transform m_itemsParent;
        private Vector3 m_defaultScale = new Vector3(0.7f, 0.7f, 1);
        /// <summary>
        /// Maps each objective key to the leaf component models that are actually instantiated for
        /// it.
        /// </summary>
        private Dictionary<string, List<AssociationsElementModel>> m_toBuildDictionary;
        /// <summary>
        /// Recently used grid cells; it holds at most two, and RandomPos draws a new cell until it
        /// differs from them.
        /// </summary>
        private Queue<int> m_rectangleIndexes = new Queue<int>();
        
        
        public void Build(LevelModel levelModel,
            List<AssociationsElementModel> modelList,
            GameObject itemPrefab,
            Transform parent,
            out List<Associations.Associations_Element> instants,
            out List<string> objectives,
            out List<Associations.AssociationsElementModel> selectedModels,
            Func<Sprite> getCristal,
            GameObject commonPrefab,
            GameObject leavesPrefab,
            Sprite bomb,
            ref List<LeavesHO> leavesList,
            ref List<Vector2> leavesPositions)
        {
            m_modelList = modelList;
            m_getCristal = getCristal;
            m_itemPrefab = itemPrefab;
            m_itemsParent = parent;
            instants = new List<Associations.Associations_Element>();
            m_instants = instants;
            objectives = new List<string>();
            //Calculate the input model data
            Vector3 currentScale = Vector3.one;
            bool isSilhouette = levelModel.Siluet > 0;


            m_maxPoint = Singleton<ApplicationContainer>.Instance.ScrenMaxPoint;
            // The lower bound is raised by 2 units in y. Bombs and the leaf grid read the
            // unmodified ScrenMinPoint instead.
            m_minPoint = Singleton<ApplicationContainer>.Instance.ScrenMinPoint + new Vector2(0,2);
            m_toBuildDictionary = new Dictionary<string, List<AssociationsElementModel>>();
            // Objectives are chosen from generation 4, then 3, then 2, so deeper objectives claim
            // component keys first. Each call gets a fresh FindAll copy, so removing picks from it
            // leaves m_modelList intact.
            selectedModels = new List<AssociationsElementModel>();
            //Find pairs for objectives
            GenerateObjectives(levelModel.ThirdPairCount,
                objectives,
                 m_modelList.FindAll(x => x.Generation == 4), ref selectedModels);
            GenerateObjectives(levelModel.SecondPairCount,
                objectives,
                 m_modelList.FindAll(x => x.Generation == 3), ref selectedModels);
            GenerateObjectives(levelModel.PairCount,
                objectives,
                m_modelList.FindAll(x => x.Generation == 2), ref selectedModels);
            // The output is reassigned to a shuffled copy. Keys still index m_toBuildDictionary,
            // so the build order of objective groups becomes random.
            objectives = ShuffleList(objectives);
            //Build fake items
            BuildFakeItems(levelModel.FakeCount, currentScale);
            //Build objective item pairs
            LevelItem prev = null;

            // Fillers are built first, so objective components continue the z steps from
            // m_instants.Count.
            for (int i = 0; i < objectives.Count; i++)
            {
                var objective = objectives[i];
                // prev carries across groups, so every component after the first is placed at
                // least 2 units from the one built before it.
                foreach (var item in m_toBuildDictionary[objective])
                {
                    prev = CreateItem(item, prev, currentScale, true);
                    prev.IsBlocked = true;
                }
            }

            //Build collectibles
            BuildCristal((levelModel.PairCount +
                levelModel.SecondPairCount +
                levelModel.ThirdPairCount) / 2,
                commonPrefab,
                parent,
                instants.Count * m_stepZ);
            // Build bombs.
            if (levelModel.CountOfBombs > 0)
            {
                // For example, with 5 fillers and 6 components (m_instants holds 11), the offset
                // is (5 + 11) × -0.4 = -6.4, and BuildBombs adds one more step, giving -6.8.
                BuildBombs(
                    bomb,
                    commonPrefab,
                    parent,
                    ElementType.Bomb,
                    levelModel.CountOfBombs,
                    (levelModel.FakeCount + m_instants.Count) * m_stepZ,
                    false,
                    new Vector3(0.7f, 0.7f));
            }
            if (levelModel.CountOfLeaves > 0)
            {
                // Leaves start three steps beyond the bomb offset, then step further per leaf.
                BuildLeaves(
                    leavesPrefab,
                    parent,
                    levelModel.CountOfLeaves,
                    (levelModel.FakeCount + m_instants.Count + 3) * m_stepZ, new Vector3(0.9f, 0.9f, 1),
                    ref leavesList,
                    ref leavesPositions);
            }
        }

        /// <summary>
        /// For each of pairCount picks, draws random candidates until one has an unused key and no
        /// used component key. It records that candidate as an objective and selected model,
        /// collects its leaf components and removes it from the candidate list.
        /// </summary>
        private void GenerateObjectives(int pairCount,
            List<string> objectives,
            List<AssociationsElementModel> potentialObjective, 
            ref List<AssociationsElementModel> selectedModels)
        {
            for (int i = 0; i < pairCount; i++)
            {
                int index;
                do
                {
                    // The int overload of Random.Range excludes the maximum, so the index stays
                    // within the list.
                    index = UnityEngine.Random.Range(0, potentialObjective.Count);
                } while (m_usedItemKeys.Contains(potentialObjective[index].Key) ||
                ContainsOneOf(m_usedItemKeys, potentialObjective[index].Components));
                m_usedItemKeys.Add(potentialObjective[index].Key);
                var key = potentialObjective[index].Key;
                selectedModels.Add(potentialObjective[index]);
                var rowModel = new List<AssociationsElementModel>();
                objectives.Add(key);
                // SelectComponents marks every component key used, so later objectives and fillers
                // cannot share one with this objective.
                SelectComponents(potentialObjective[index].Components,
                rowModel, ref selectedModels);
                // A repeated key would make Add throw; the retry check above excludes used keys.
                m_toBuildDictionary.Add(key, rowModel);
                potentialObjective.RemoveAt(index);
            }
        }
        /// <summary>
        /// Walks the component tree depth first. For example, if A has components B and E, and B
        /// has C and D, then B joins selectedModels, C, D and E join the build list, and all four
        /// keys are marked used.
        /// </summary>
        private void SelectComponents(List<string> components, List<AssociationsElementModel> toBuildList, ref List<AssociationsElementModel> selectedModels)
        {
            foreach (var component in components)
            {
                // Every component key must exist in m_modelList; Find returns null otherwise and
                // the next line throws.
                var row = m_modelList.Find(x => x.Key == component);
                if (row.Components.Count > 0)
                {
                    selectedModels.Add(row);
                    m_usedItemKeys.Add(row.Key);
                    SelectComponents(row.Components, toBuildList, ref selectedModels);
                    continue;
                }
                m_usedItemKeys.Add(row.Key);
                toBuildList.Add(row);
            }
        }
        /// <summary>
        /// Fillers come only from generation 1, and each key is used at most once.
        /// </summary>
        private void BuildFakeItems(int count, Vector3 scale, float startZ = 0, bool isRotate = true)
        {
            Associations_Element currrent = null;
            var fakeModelList = m_modelList.FindAll(x => x.Generation == 1);
            for (int i = 0; i < count; i++)
            {
                var item = GameObject.Instantiate(m_itemPrefab, m_itemsParent).GetComponent<Associations_Element>();
                int emelentIndex;
                do
                {
                    emelentIndex = UnityEngine.Random.Range(0, fakeModelList.Count);
                } while (m_usedItemKeys.Contains(fakeModelList[emelentIndex].Key));

                var model = fakeModelList[emelentIndex];
                m_usedItemKeys.Add(model.Key);
                item.Initialize(model.Sprite, model.Key);
                item.transform.localScale = scale;
                float z = 0;
                if (isRotate)
                {
                    z = UnityEngine.Random.Range(0, 360);
                }
                float x, y;
                // currrent is not assigned in the loop, so each filler takes this branch: a
                // uniform point in the play area.
                if (currrent == null)
                {
                    x = UnityEngine.Random.Range(m_minPoint.x, m_maxPoint.x);
                    y = UnityEngine.Random.Range(m_minPoint.y, m_maxPoint.y);
                }
                else
                {
                    var pos = RandomPos(currrent);
                    x = pos.x;
                    y = pos.y;
                }

                // For example, with the defaults, filler i = 3 sits 1.2 below the prefab's local
                // z.
                item.transform.localPosition = new Vector3(x, y, item.transform.localPosition.z + startZ + m_stepZ * i);
                item.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
                m_instants.Add(item);
            }
        }
        /// <summary>
        /// Places one component, optionally at a random spot chained from prev. Without
        /// randomizePosition it sits at x = y = 0. Its z continues from the count already in
        /// m_instants.
        /// </summary>
        internal Associations_Element CreateItem(AssociationsElementModel itemModel,
            LevelItem prev,
            Vector3 scale,
            bool randomizePosition = true,
            bool randomizeRatation = true)
        {
            var item = GameObject.Instantiate(m_itemPrefab, m_itemsParent).GetComponent<Associations_Element>();
            m_usedItemKeys.Add(itemModel.Key);
            item.Initialize(itemModel.Sprite, itemModel.Key);
            item.transform.localScale = scale;
            float z = 0;
            if (randomizeRatation)
            {
                z = UnityEngine.Random.Range(0, 360);
            }
            float x = 0, y = 0;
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
            item.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
            m_instants.Add(item);
            return item;
        }
        /// <summary>
        /// Picks a grid cell other than the last two used, samples a point in it and remembers the
        /// cell. If an item is given, it resamples within that same cell until the point is at
        /// least 2 units from the item.
        /// </summary>
        private Vector3 RandomPos(LevelItem item)
        {
            int index = -1;
            do
            {
                index = UnityEngine.Random.Range(0, 9);
            } while (m_rectangleIndexes.Contains(index));
            var result = RandomAndCheckPos(index);
            m_rectangleIndexes.Enqueue(index);
            // Trimming once the queue reaches 3 leaves two entries, so the next cell differs from
            // the last two.
            if (m_rectangleIndexes.Count >= 3)
            {
                m_rectangleIndexes.Dequeue();
            }
            if (item == null)
                return result;
            while (Vector2.Distance(new Vector2(item.transform.localPosition.x, item.transform.localPosition.y),
                new Vector2(result.x, result.y)) < 2)
            {

                result = RandomAndCheckPos(index);
            }
            return result;
        }
        /// <summary>
        /// Same cell picking as the single-item overload, but it reads items[0] and items[1], so
        /// the list needs at least two entries. It resamples while the point is within 3 units of
        /// both.
        /// </summary>
        private Vector3 RandomPos(List<LevelItem> items)
        {
            int index = -1;
            do
            {
                index = UnityEngine.Random.Range(0, 9);
            } while (m_rectangleIndexes.Contains(index));
            var result = RandomAndCheckPos(index);
            m_rectangleIndexes.Enqueue(index);
            if (m_rectangleIndexes.Count >= 3)
            {
                m_rectangleIndexes.Dequeue();
            }
            if (items == null)
                return result;
            while (Vector2.Distance(new Vector2(items[0].transform.localPosition.x, items[0].transform.localPosition.y),
                new Vector2(result.x, result.y)) < 3 && 
                Vector2.Distance(new Vector2(items[1].transform.localPosition.x, items[1].transform.localPosition.y),
                new Vector2(result.x, result.y)) < 3)
            {

                result = RandomAndCheckPos(index);
            }
            return result;
        }
        internal Vector3 GetRandomPosition(float z)
        {
            var x = UnityEngine.Random.Range(m_minPoint.x, m_maxPoint.x);
            var y = UnityEngine.Random.Range(m_minPoint.y, m_maxPoint.y);
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Row is index / 3 and column is index % 3. For example, index 7 gives row 2, column 1: x
        /// in the middle third and y in the top third of the bounds. Callers use only x and y.
        /// </summary>
        private Vector3 RandomAndCheckPos(int index)
        {
            int i = index / 3;
            int j = index % 3;
            var height = m_maxPoint - m_minPoint;
            var x = UnityEngine.Random.Range(m_minPoint.x + height.x / 3 * j, m_minPoint.x + height.x / 3 * (j + 1));
            var y = UnityEngine.Random.Range(m_minPoint.y + height.y / 3 * i, m_minPoint.y + height.y / 3 * (i + 1));
            return new Vector3(x, y, -1);
        }

        /// <summary>
        /// Samples x on one side of zero (left if rightHalf is false), y anywhere in bounds, and
        /// keeps the item's own z.
        /// </summary>
        private Vector3 RandomPos(HO_Element item, bool rightHalf)
        {
            float x = 0f, y = 0f;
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
        /// The float overload of Random.Range includes both ends. Each returned value is recorded
        /// so it is not handed out again.
        /// </summary>
        private float RandomZ(float min, float max)
        {
            float result = -1;
            do
            {
                result = UnityEngine.Random.Range(min, max);
            } while (m_usedZdepth.Contains(result));
            m_usedZdepth.Add(result);
            return result;
        }
        /// <summary>
        /// Build passes (PairCount + SecondPairCount + ThirdPairCount) / 2 with integer division,
        /// so 3 pairs give 1 crystal. Each crystal gets a fresh z between -0.1 and maxZ. Each
        /// crystal after the first is chained from the one before via RandomPos.
        /// </summary>
        private void BuildCristal(int count, GameObject prefab, Transform parent, float maxZ)
        {
            LevelItem prev = null;
            for (int i = 0; i < count; i++)
            {
                var item = GameObject.Instantiate(prefab, parent).GetComponent<HO_Element>();
                item.Initialize(m_getCristal.Invoke(), ElementType.Cristal, BoxType.none, false);
                // The int overload excludes 361, so rotations run 0 to 360 degrees.
                var z = UnityEngine.Random.Range(0, 361);

                float x, y;
                var cristalZ = RandomZ(-0.1f, maxZ);
                m_usedZdepth.Add(cristalZ);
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
                item.transform.localPosition = new Vector3(
                    x, 
                    y,
                    cristalZ);
                item.transform.rotation = Quaternion.Euler(new Vector3(0, 0, z));
                item.transform.localScale = new Vector3(0.5f, 0.5f, 1);
                prev = item;
            }
        }
        /// <summary>
        /// All bombs share one z (z plus one step) and land uniformly within the screen bounds
        /// inset by 1 unit on each side.
        /// </summary>
        private void BuildBombs(
            Sprite texture, 
            GameObject prefab, 
            Transform parent, 
            ElementType type, 
            int count, 
            float z, 
            bool isDrag,
            Vector3 scale)
        {
            for (int i = 0; i < count; i++)
            {
                var item = GameObject.Instantiate(prefab, parent).GetComponent<HO_Element>();
                item.Initialize(texture, type, BoxType.none, isDrag);
                Vector3 vector = new Vector3(
                    UnityEngine.Random.Range(
                        Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x + 1,
                        Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x - 1),
                    UnityEngine.Random.Range(
                        Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y + 1,
                        Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.y - 1),
                    z + m_stepZ);
                item.transform.localPosition = vector;
                item.transform.localScale = scale;
            }
        }
        /// <summary>
        /// Replaces the caller's lists. Leaf i takes grid point i, so count must not exceed the 8
        /// points BuildGridForLeaves returns.
        /// </summary>
        private void BuildLeaves(
            GameObject prefab,
            Transform parent,
            int count,
            float z,
            Vector3 scale, ref List<LeavesHO> leavesList,
            ref List<Vector2> leavesPositions)
        {
            leavesList = new List<LeavesHO>();
            leavesPositions = BuildGridForLeaves();
            for (int i = 0; i < count; i++)
            {
                var item = GameObject.Instantiate(prefab, parent).GetComponent<LeavesHO>();
                item.Initialize(null, ElementType.List);
                var leavesPosition = new Vector3(leavesPositions[i].x, leavesPositions[i].y, z + i * m_stepZ);
                item.transform.localPosition = leavesPosition;
                var x = UnityEngine.Random.Range(0, 361);
                item.transform.rotation = Quaternion.Euler(new Vector3(0, 0, x));
                item.transform.localScale = scale;
                leavesList.Add(item);
            }
        }

        /// <summary>
        /// Builds 2 rows of 4 points at cell centres, with columns Width / 4 apart and rows Height
        /// / 3 apart. For example, Width 20 and Height 12 give x at min.x + 2.5, 7.5, 12.5 and
        /// 17.5, and y at min.y + 6 and 10.
        /// </summary>
        private List<Vector2> BuildGridForLeaves()
        {
            var result = new List<Vector2>();
            float stepX = Singleton<ApplicationContainer>.Instance.Width/4;
            float stepY = Singleton<ApplicationContainer>.Instance.Height/3;
            var rightTop = new Vector2(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x + stepX/2, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y + 3 * (stepY / 2));
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    result.Add(new Vector2(rightTop.x + stepX * j, rightTop.y));
                }
                rightTop = new Vector2(rightTop.x, rightTop.y + stepY);
            }
            return result;
        }
        /// <summary>
        /// Sorting by a random key evaluated once per element gives a random order.
        /// </summary>
        private List<T> ShuffleList<T>(IEnumerable<T> inputList)
        {
            var shuffleList = from item in inputList
                              orderby UnityEngine.Random.Range(0, 1f)
                              select item;
            return shuffleList.ToList();
        }
        /// <summary>
        /// Returns true when every element of second is in first, including when second is empty.
        /// </summary>
        private bool ContainsSublist<T>(List<T> first, List<T> second)
        {
            foreach (var item in second)
            {
                if (!first.Contains(item))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true when any element of second is in first; an empty second gives false.
        /// </summary>
        private bool ContainsOneOf<T>(List<T> first, List<T> second)
        {
            foreach (var item in second)
            {
                if (first.Contains(item))
                    return true;
            }
            return false;
        }
    }
}
