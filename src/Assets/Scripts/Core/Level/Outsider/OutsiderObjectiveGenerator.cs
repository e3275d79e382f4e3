/*
 * Builds puzzle objectives by brute force when the component starts, then writes a sample of them
 * to preset.txt in the streaming assets folder. It lists every grid cell that is not in the chosen
 * pool. It then forms all ordered pairs of those cells, or triples when hard is set. It keeps only
 * the lists for which FindAnsvers reports exactly one pool cell. Start stores the chosen pool in
 * m_pool before filtering, because FindAnsvers reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Outsider
{
    internal class OutsiderObjectiveGenerator : MonoBehaviour
    {
        /// <summary>
        /// Selects the 9 by 5 grid, the nine-entry pool and three-cell objectives instead of the 5
        /// by 5 grid, the diagonal pool and two-cell objectives.
        /// </summary>
        [SerializeField]
        bool hard;

        /// <summary>
        /// Answer candidates for normal mode; every entry lies on the diagonal, so each x and each
        /// y appears exactly once.
        /// </summary>
        readonly Vector2Int[] NORMAL_POOL = new Vector2Int[]
        {
            new Vector2Int(0, 0),
            new Vector2Int(1, 1),
            new Vector2Int(2, 2),
            new Vector2Int(3, 3),
            new Vector2Int(4, 4)
        };

        /// <summary>
        /// Answer candidates for hard mode: each x from 0 to 8 appears once, while y values repeat
        /// in pairs, so two entries can share a y.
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
            new Vector2Int(8, 4)
    };


        /// <summary>
        /// Set in Start to NORMAL_POOL or HARD_POOL; both the cell filter and FindAnsvers read it.
        /// </summary>
        Vector2Int[] m_pool;
        /// <summary>
        /// Each inner list is one objective of two or three cells, kept in generation order.
        /// </summary>
        List<List<Vector2Int>> m_objectivList;

        void Start()
        {
            // Taken once, so each Time log shows the total time since Start began rather than the
            // time of one stage.
            DateTime start = DateTime.Now;

            m_objectivList = new List<List<Vector2Int>>();
            int height, width;

            if (hard)
            {
                m_pool = HARD_POOL;
                height = 9;
                width = 5;
            }
            else
            {
                m_pool = NORMAL_POOL;
                height = 5;
                width = 5;
            }

            //Generate combinations

            List<Vector2Int> combinations = new List<Vector2Int>();
            // Collects every (i, j) cell that is not a pool entry: the normal grid gives 25 - 5 =
            // 20 cells and the hard grid gives 45 - 9 = 36.
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    Vector2Int temp = new Vector2Int(i, j);

                    if (!combinations.Contains(temp))
                    {
                        if(!m_pool.Contains(temp))
                        {
                            combinations.Add(temp);
                        }
                    }                    
                }
            }

            Debug.Log("Generate combinations complete.");
            Debug.Log(combinations.Count + " combinations generated");
            Debug.Log("Time - " + (DateTime.Now - start));

            //Generate hard or easy pool

            if (hard)
            {
                // Every ordered triple with repeats allowed: 36 cells give 36 * 36 * 36 = 46656
                // objectives before filtering.
                for (int i = 0; i < combinations.Count; i++)
                {
                    for (int j = 0; j < combinations.Count; j++)
                    {
                        for (int k = 0; k < combinations.Count; k++)
                        {
                            List<Vector2Int> objective = new List<Vector2Int>();
                            objective.Add(combinations[i]);
                            objective.Add(combinations[j]);
                            objective.Add(combinations[k]);
                            m_objectivList.Add(objective);
                        }
                    }
                }
            }
            else
            {
                // Every ordered pair, including a cell paired with itself: 20 cells give 400
                // objectives before filtering.
                for (int i = 0; i < combinations.Count; i++)
                {
                    for (int j = 0; j < combinations.Count; j++)
                    {
                        List<Vector2Int> objective = new List<Vector2Int>();
                        objective.Add(combinations[i]);
                        objective.Add(combinations[j]);
                        m_objectivList.Add(objective);
                    }
                }
            }

            //clean pool for 1 variant objecrives
            Debug.Log("Generate hard pool complete.");
            Debug.Log(m_objectivList.Count + " objectives generated");
            Debug.Log("Time - " + (DateTime.Now - start));

            // Walks backwards so that removing an entry does not shift the indexes still to be
            // visited. Example in normal mode: [(0,1),(2,3)] uses x 0 and 2 and y 1 and 3, so only
            // (4,4) avoids both and the objective stays. [(0,1),(1,0)] leaves (2,2), (3,3) and
            // (4,4) free, so it is removed.
            for (int i = m_objectivList.Count-1; i >= 0; i--)
            {
                if(FindAnsvers(m_objectivList[i]).Count != 1)
                {
                    m_objectivList.Remove(m_objectivList[i]);                   
                }
            }

            Debug.Log("Clean pool complete");
            Debug.Log(m_objectivList.Count + " objectives generated");
            Debug.Log("Time - " + (DateTime.Now - start));

            //write

            var builder = new global::System.Text.StringBuilder();

            // Writes every (Count / 50)-th objective to sample the filtered list; for example, 120
            // entries give a step of 2 and 60 written lines.
            for (int i = 0; i < m_objectivList.Count; i += m_objectivList.Count/50)
            {
                if (hard)
                {
                    // Each objective becomes one C# array-initializer entry ending in a comma.
                    builder.Append("\r\n new Vector2Int[] { new Vector2Int ( " + m_objectivList[i][0].x + ", " + m_objectivList[i][0].y + "), new Vector2Int(" + m_objectivList[i][1].x + ", " + m_objectivList[i][1].y + "), new Vector2Int(" + m_objectivList[i][2].x + ", " + m_objectivList[i][2].y + ") },");
                    continue;
                }

                builder.Append("\r\n new Vector2Int[] { new Vector2Int ( " + m_objectivList[i][0].x + ", " + m_objectivList[i][0].y + "), new Vector2Int(" + m_objectivList[i][1].x + ", " + m_objectivList[i][1].y + ") },");
            }

            // Replaces any earlier preset.txt on every run.
            global::System.IO.File.WriteAllText(Application.streamingAssetsPath + "/preset.txt", builder.ToString());
        }

        /// <summary>
        /// Returns every pool cell whose x and y both differ from all cells in the objective; Start
        /// keeps an objective only when this list has exactly one entry.
        /// </summary>
        List<Vector2Int> FindAnsvers(List<Vector2Int> objective)
        {
            List<Vector2Int> ansvers = new List<Vector2Int>();

            for (int i = 0; i < m_pool.Length; i++)
            {
                if (HaveUnickProperties(m_pool[i], objective))
                {
                    ansvers.Add(m_pool[i]);
                }
            }

            return ansvers;
        }

        /// <summary>
        /// True only if no objective cell shares the answer's x and none shares its y; an empty
        /// objective would accept every pool cell.
        /// </summary>
        bool HaveUnickProperties(Vector2Int ansver, List<Vector2Int> objective)
        {
            List<Vector2Int> temp = objective.FindAll(item => item.x == ansver.x);
            bool xIsUnick = temp.Count == 0;

            temp = objective.FindAll(item => item.y == ansver.y);
            bool yIsUnick = temp.Count == 0;

            return xIsUnick && yIsUnick;
        }
    }
}
