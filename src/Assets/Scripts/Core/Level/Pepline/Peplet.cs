/*
 * One pipe segment inside a PeplineItem. It holds the fluid sprite, its colour and the connection
 * elements whose triggerPeplet points at a touching segment. ChetTriger spreads colour recursively
 * from segment to touching segment and colours ordinary segments on the way. It reports each
 * finish segment it reaches through OnCheckFinish, together with whether the colours match. Mix
 * segments collect every distinct colour that enters them and show the clamped sum of their
 * channels.
 */
using Assets.Scripts.System.Application;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Pepline
{
    public class Peplet : MonoBehaviour
    {
        [SerializeField] private PeplineItem m_myItem;
        [SerializeField] public List<PepletElement> m_elements;
        [SerializeField] private SpriteRenderer m_fluid;
        [SerializeField] private Color32 m_currentColor;

        /// <summary>
        /// Distinct colours received by a mix segment. Initialize or StartRotate creates the list,
        /// so one of them must run before SetColor or InitDefaults is called on a mix item.
        /// </summary>
        private List<Color32> m_enteredColor;

        /// <summary>
        /// Set when colour reaches this segment during the current check; LevelPepline reads it on
        /// a mix item's first segment.
        /// </summary>
        [SerializeField] bool m_isActive;
        /// <summary>
        /// Marks a non-mix segment as already visited in this check, so the recursion does not
        /// enter it again; mix segments never set it.
        /// </summary>
        [SerializeField] bool m_isCheck;

        public SpriteRenderer Fluid
        {
            get { return m_fluid; }
        }

        public List<PepletElement> Elements
        {
            get { return m_elements; }
        }

        public Color32 CurrentColor
        {
            get { return m_currentColor; }
            set { m_currentColor = value; }
        }

        public PeplineItem MyItem
        {
            get { return m_myItem; }
        }

        public bool isActive
        {
            set { m_isActive = value; }
            get { return m_isActive; }
        }

        public void Initialize(Color32 color)
        {
            m_currentColor = color;
            m_fluid.color = m_currentColor;
            m_enteredColor = new List<Color32>();
        }

        public void SetRotate(bool canRotate)
        {
            foreach (var item in m_elements)
            {
                item.IsRotate = canRotate;
            }
        }

        /// <summary>
        /// Each element is shifted one unit on every axis around the collider toggle and then moved
        /// back, so its position ends where it started.
        /// </summary>
        public void ActiveColider(bool active)
        {
            foreach (var item in m_elements)
            {
                item.transform.localPosition += Vector3.one;
                item.ActiveColoder(active);
                item.transform.localPosition -= Vector3.one;
            }
        }

        /// <summary>
        /// Clears the visit flags, neighbour links and used colliders; entered colours are cleared
        /// only for mix segments.
        /// </summary>
        public void InitDefaults()
        {
            m_isCheck = false;
            m_isActive = false;

            foreach (var element in m_elements)
            {
                element.triggerPeplet = null;
                element.usedColliders.Clear();
            }
            if (MyItem.IsMix )
            {
                m_enteredColor.Clear();
            }
        }

        public void StartRotate()
        {
            m_enteredColor = new List<Color32>();
        }

        /// <summary>
        /// prewItem is the segment the recursion came from, and it is skipped so colour does not
        /// flow straight back. A non-mix segment runs once per check, while a mix segment can run
        /// again each time another path reaches it.
        /// </summary>
        public void ChetTriger(Peplet prewItem)
        {
            if (m_isCheck == true && !MyItem.IsMix ) return;

            if (!MyItem.IsMix)
            {
                m_isCheck = true;
            }

            foreach (var item in m_elements)
            {
                if (item == null) continue;


                if (item.triggerPeplet != null && item.triggerPeplet != prewItem)
                {
                    if ((!item.triggerPeplet.MyItem.IsStart) && (!item.triggerPeplet.MyItem.IsFinish))
                    {
                        // An ordinary segment takes this colour only on first arrival, while a mix
                        // segment takes every colour that arrives.
                        if ((item.triggerPeplet.isActive == false) || ( item.triggerPeplet.MyItem.IsMix))
                        {
                            item.triggerPeplet.SetColor(m_currentColor);
                            item.triggerPeplet.isActive = true;
                        }
                    }

                    if (item.triggerPeplet.MyItem.IsFinish)
                    {
                        // All four byte channels must match exactly between the finish segment's
                        // colour and the colour of the segment touching it.
                        bool sameColor = item.triggerPeplet.CurrentColor.a == item.MyPeplet.CurrentColor.a
                            && item.triggerPeplet.CurrentColor.r == item.MyPeplet.CurrentColor.r
                            && item.triggerPeplet.CurrentColor.g == item.MyPeplet.CurrentColor.g
                            && item.triggerPeplet.CurrentColor.b == item.MyPeplet.CurrentColor.b;

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCheckFinish(item.triggerPeplet.m_myItem, sameColor);
                    }
                    
                    PeplineItem myItem = item.MyPeplet.MyItem;

                    // With a colour count of 1, the walk continues into any unvisited neighbour;
                    // otherwise it does not enter mix segments from here.
                    if (m_myItem.ColorCount == 1)
                    {
                        if (!item.triggerPeplet.m_isCheck)
                        {
                            item.triggerPeplet.ChetTriger(item.MyPeplet);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!item.triggerPeplet.MyItem.IsMix)
                        {
                            if (!item.triggerPeplet.m_isCheck)
                            {
                                item.triggerPeplet.ChetTriger(item.MyPeplet);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the channels and caps each at 255: (255,0,0,255) plus (0,0,255,255) gives
        /// (255,0,255,255). When both colours print the same text, the result is a default Color32
        /// with every channel zero.
        /// </summary>
        private void MixColor(Color32 otherColor)
        {
            Color32 temp = new Color32();
            if (otherColor.ToString() != m_currentColor.ToString())
            {
                int r = m_currentColor.r + otherColor.r;
                int g = m_currentColor.g + otherColor.g;
                int b = m_currentColor.b + otherColor.b;
                int a = m_currentColor.a + otherColor.a;

                r = r >255 ? 255: r;
                g = g >255 ? 255: g;
                b = b >255 ? 255: b;
                a = a >255 ? 255: a;

                temp = new Color32((byte)r, (byte)g, (byte)b, (byte)a);
            }

            m_currentColor = temp;
        }

        /// <summary>
        /// A mix segment rebuilds its colour from zero over every distinct colour received so far,
        /// so a colour arriving twice changes nothing; other segments simply take the incoming
        /// colour.
        /// </summary>
        public void SetColor(Color32 otherColor)
        {
            if(MyItem.IsMix)
            {
                if(!m_enteredColor.Contains(otherColor))
                {
                    m_enteredColor.Add(otherColor);
                }

                m_currentColor = new Color32();
                foreach (var item in m_enteredColor)
                {
                    MixColor(item);
                }
            }
            else
            {
                m_currentColor = otherColor;
            }

            m_fluid.color = m_currentColor;
        }
    }
}
