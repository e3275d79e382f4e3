/*
 * Turns a level model's grid of text entries into PeplineItem objects laid out in rows and columns
 * under a parent transform. Build stores the model and a sprite provider, then BuildLevel walks
 * each row and column. For each cell it parses the entry, creates the prefab picked by its type,
 * and sets its colour, position and rotation. It then adds the item to the caller's field, start
 * and finish collections. After every cell is read, each built item receives the count of distinct
 * colours used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Scripts.Core.Level.Pepline;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using UnityEngine;
using UnityEngine.U2D;
using Random = UnityEngine.Random;
using Sprite = UnityEngine.Sprite;


namespace Assets.Scripts.Core.Level.Builders
{
    public class PeplineBuilder
    {
        #region Hardcoded
        
        /// <summary>
        /// This is the top-left cell position. Each column adds m_shift to x and each finished row
        /// lowers y by m_shift, so column 3 sits at x = 0.
        /// </summary>
        private Vector3 m_startPos = new Vector3(-3.6f, 3.6f, -1);
        private float m_shift = 1.2f;
        /// <summary>
        /// Rotations are stored as fractions of a full turn, so 0.25 is a quarter turn.
        /// </summary>
        private List<float> m_angle = new List<float>() {0f, 0.5f, 0.25f, 0.75f};
        #endregion Hardcoded
        
        private LevelModel m_currentLevelModel;
        private Func<Sprite> GetBack;
        private int m_colorCount = 0;
        private Color32 m_prevColor;
        /// <summary>
        /// Holds the colour strings already counted, so m_colorCount counts distinct colours only.
        /// </summary>
        private HashSet<string> m_usedColors = new HashSet<string>();

#region Public

        /// <summary>
        /// The given lists and dictionary are appended to, not cleared, and getBack is called once
        /// for each item built.
        /// </summary>
        public void Build(LevelModel levelModel, List<GameObject> pepletsObject, Transform transform, List<PeplineItem> fild, List<PeplineItem> startItem, Dictionary<PeplineItem, bool> finishItem, Func<Sprite> getBack)
        {
            m_currentLevelModel = levelModel;
            GetBack = getBack;
            BuildLevel(pepletsObject, transform, fild, startItem, finishItem);
        }

#endregion Public

#region Private
        private void BuildLevel(List<GameObject> pepletsObject, Transform transform, List<PeplineItem> fild, List<PeplineItem> startItem, Dictionary<PeplineItem, bool> finishItem)
        {
            string[] parseLine = null;
            int iterItem = 0;

            for (int i = 0; i < m_currentLevelModel.ItemsPepline.Length; i++)// ряды
            { 
                for (int j = 0; j < m_currentLevelModel.ItemsPepline[i].Length; j++)// колонки
                {
                    // This is counted before the empty-cell check, so names follow grid position:
                    // with four columns, row 1 column 0 becomes item_5.
                    iterItem++;
                    
                    int color = -1;
                    float pepletsType = -1;
                    
                    //level.ItemsPepline[i][j] - получаение данных. Вырезаем первую цифру от ростального числа (TypePepline) - она отвечает за тип пепплетса. 
                    parseLine = m_currentLevelModel.ItemsPepline[i][j].Split(':');
                    // An entry reads like "2.25:3". The integer part picks the prefab and
                    // PepletsType, the fraction gives the starting rotation, and the part after
                    // the colon is a colour index.
                    float.TryParse(parseLine[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pepletsType);
                    
                    // A negative type marks an empty cell, so nothing is created but the column
                    // still advances.
                    if (pepletsType < 0)//если пепплетса нет но идем дальше
                    {
                        continue;
                    }
                    
                    if (parseLine.Length > 1)
                    {
                        int.TryParse(parseLine[1], out color);
                    }
                    
                    PeplineItem pepItem = new PeplineItem();
                    int typePepline = (int) pepletsType;
                    pepItem = GameObject.Instantiate(pepletsObject[typePepline], transform).GetComponent<PeplineItem>();
                    if (color >= 0)
                    {
                        // The count rises only for a colour not seen before, so it counts
                        // distinct colours: red, blue, red gives 2.
                        if (m_usedColors.Add(ApplicationContainer.Instance.GlobalConst.COLORS[color].ToString()))
                        {
                            m_colorCount++;
                            m_prevColor = ApplicationContainer.Instance.GlobalConst.COLORS[color];
                        }
                    }

                    Color32 colorLine = color >= 0
                        ? ApplicationContainer.Instance.GlobalConst.COLORS[color]
                        : default;

                    // The integer type must name a defined PepletsType, since it is converted by
                    // name.
                    PepletsType type =
                        (PepletsType) Enum.Parse(typeof(PepletsType),
                            Enum.GetName(typeof(PepletsType), typePepline));

                    pepItem.transform.localPosition = new Vector3(m_startPos.x + (m_shift * j), m_startPos.y,
                        m_startPos.z);


                    pepItem.Initialize(GetBack.Invoke(), type, colorLine);

                    pepItem.name = "item_" + iterItem;

                    fild.Add(pepItem);

                    if (pepItem.IsStart)
                    {
                        startItem.Add(pepItem);
                    }

                    if (pepItem.IsFinish)
                    {
                        // Finish items are added marked false.
                        finishItem.Add(pepItem, false);
                    }
                    int angle = -1;
                    float currentAngle = pepletsType-typePepline;
                    // Except for type 0 and the next-to-last prefab, the stored rotation is
                    // replaced by a random one that differs from it. For 0.25 the pick comes from
                    // 0, 0.5 and 0.75.
                    if(typePepline!=0 && typePepline!= pepletsObject.Count-2)
                    {
                        var tmpAngle = new List<float>();
                        for (int t = 0; t < m_angle.Count; t++)
                        {
                            if (m_angle[t] != currentAngle)
                            {
                                tmpAngle.Add(m_angle[t]);
                            }
                        }

                        int randNum = Random.Range(0, tmpAngle.Count);
                        currentAngle = tmpAngle[randNum];
                    }

                    // Converts the fraction to degrees and negates it, so 0.25 gives -90.
                    angle = (int) (360 * currentAngle) * -1;
                    pepItem.SetRotate(currentAngle);

                    pepItem.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
                }

                m_startPos = new Vector3(m_startPos.x, m_startPos.y - m_shift, m_startPos.z);
            }

            
            
            // This is set after the loop because the distinct colour total is only known once
            // every cell is read.
            foreach (var item in fild)
            {
                item.ColorCount = m_colorCount;
            }
        }

#endregion Private

    }
}
