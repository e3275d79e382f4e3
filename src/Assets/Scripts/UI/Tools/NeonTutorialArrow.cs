/*
 * Holds placement settings for a tutorial arrow as plain get/set properties with no validation:
 * index, position, rotation, scale, parent, a layer name and a destroy flag. Its one method,
 * SetLayerRecursively, applies the stored layer name to an object and to all of its descendants.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Tools
{
    public class NeonTutorialArrow : MonoBehaviour
    {
        #region Fields

        private Transform      m_arrowParent;
        /// <summary>
        /// Starts at -1 until it is set through ArrowIndex.
        /// </summary>
        private int            m_arrowIndex = -1;
        private Vector3        m_arrowPosition = new Vector3();
        private Vector3        m_arrowRotation = new Vector3();
        /// <summary>
        /// Scale defaults to one while position and rotation default to zero vectors, so leaving
        /// scale unset gives unit size rather than a zero scale.
        /// </summary>
        private Vector3        m_arrowScale    = Vector3.one;
        /// <summary>
        /// Layer name read by SetLayerRecursively through LayerMask.NameToLayer, so it needs to
        /// hold a defined layer name before that call.
        /// </summary>
        private string         m_arrowLayer = string.Empty;
        private bool           m_destroyArrow = true;

        #endregion

        #region Properties

        /// <summary>
        /// Индекс стрелки
        /// </summary>
        public int ArrowIndex
        {
            get
            {
                return m_arrowIndex;
            }
            set
            {
                m_arrowIndex = value;
            }
        }

        /// <summary>
        /// Позиция стрелки
        /// </summary>
        public Vector3 ArrowPosition
        {
            get
            {
                return m_arrowPosition;
            }
            set
            {
                m_arrowPosition = value;
            }
        }

        /// <summary>
        /// Вращение стрелки
        /// </summary>
        public Vector3 ArrowRotation
        {
            get
            {
                return m_arrowRotation;
            }
            set
            {
                m_arrowRotation = value;
            }
        }

        /// <summary>
        /// Сортирующий слой
        /// </summary>
        public string ArrowLayer
        {
            get
            {
                return m_arrowLayer;
            }
            set
            {
                m_arrowLayer = value;
            }
        }

        /// <summary>
        /// Родительский объект стрелки 
        /// </summary>
        public Transform ArrowParent
        {
            get
            {
                return m_arrowParent;
            }
            set
            {
                m_arrowParent = value;
            }
        }

        /// <summary>
        /// Необходимость уничтожения стрелки
        /// </summary>
        public bool DestroyArrow
        {
            get
            {
                return m_destroyArrow;
            }
            set
            {
                m_destroyArrow = value;
            }
        }

        /// <summary>
        /// Размер стрелки
        /// </summary>
        public Vector3 ArrowScale
        {
            get
            {
                return m_arrowScale;
            }
            set
            {
                m_arrowScale = value;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Расставляет на слои 
        /// </summary>
        /// <param name="arrowObject"></param>
        public void SetLayerRecursively(GameObject arrowObject)
        {
            // Sets this object first, then recurses depth-first into each direct child, so every
            // descendant ends up on the same layer; the name is looked up again at every level.
            arrowObject.layer = LayerMask.NameToLayer(m_arrowLayer);
            foreach (Transform child in arrowObject.transform)
            {
                if (null == child)
                {
                    continue;
                }
                SetLayerRecursively(child.gameObject);
            }
        }

        #endregion

    }
}
