/*
 * A board cell component that stores its grid position, its model and the renderers for four
 * quarter sprites and four angle sprites. Generator cells use a single sprite instead. Initialize
 * assigns the sprites, and only non-generator cells then subscribe to the destroy-item event,
 * which removes their game object. OnDestroy unsubscribes. The factory-connection flag and the
 * generator pattern index live in the model.
 */
using Assets.Scripts.System.Application;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public class MatchThreeCell : MatchThreeElement
    {
        [SerializeField]
        private SpriteRenderer m_quarter1;
        [SerializeField]
        private SpriteRenderer m_quarter2;
        [SerializeField]
        private SpriteRenderer m_quarter3;
        [SerializeField]
        private SpriteRenderer m_quarter4;

        [SerializeField]
        private SpriteRenderer m_angle1;
        [SerializeField]
        private SpriteRenderer m_angle2;
        [SerializeField]
        private SpriteRenderer m_angle3;
        [SerializeField]
        private SpriteRenderer m_angle4;
        [SerializeField]
        private GameObject _generatorObject;
        [SerializeField]
        private SpriteRenderer _generatorTarget;      

        public bool DestroyWithBomb;
        private bool _isGenereator = false;
        /// <summary>
        /// Read by the analyzer: a swapping cell is left out of match runs, and its item is not
        /// moved by the falling scan.
        /// </summary>
        public bool IsSwap = false;

        [SerializeField] private MatchThreeCellModel m_cellModel = new MatchThreeCellModel();
        public int Row { get; set; }
        public int Column { get; set; }

        public MatchThreeCellModel CellModel
        {
            get 
            { 
                return m_cellModel;
            }
            set
            { 
                m_cellModel = value;
            }
        }

        public bool IsGenereator
        {
            get 
            { 
                return _isGenereator; 
            }
            set 
            { 
                _isGenereator = value;
            }
        }

        public SpriteRenderer GeneratorTarget
        {
            get 
            { 
                return _generatorTarget; 
            }
            set 
            { 
                _generatorTarget = value;
            }
        }

        public GameObject GeneratorObject
        {
            get 
            { 
                return _generatorObject; 
            }
            set 
            { 
                _generatorObject = value; 
            }
        }

        /// <summary>
        /// The input overrides are empty, so a cell does not react to clicks or presses itself.
        /// </summary>
        public override void OnClick()
        {

        }

        public override void OnMouseDown()
        {
   
        }

        public override void OnMouseUp()
        {
           
        }


      
        public void Initialize(List<Sprite> spriteList)
        {
            // A generator cell takes only spriteList[0] on the base renderer and returns early, so
            // it never subscribes to the destroy-item event.
            if (_isGenereator)
            {
                m_spriteRenderer.sprite = spriteList[0];
                return;
            }

            // Ordinary cells need at least 8 sprites: even indices 0 to 6 go to the quarters and
            // odd indices 1 to 7 go to the angles.
            m_quarter1.sprite = spriteList[0];
            m_quarter2.sprite = spriteList[2];
            m_quarter3.sprite = spriteList[4];
            m_quarter4.sprite = spriteList[6];

            m_angle1.sprite = spriteList[1];
            m_angle2.sprite = spriteList[3];
            m_angle3.sprite = spriteList[5];
            m_angle4.sprite = spriteList[7];

            InitEvent();
        }

        private void InitEvent()
        {
            ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent += Destroy;
        }

        private void UnInitEvent()
        {
            ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent -= Destroy;
        }
       

        void OnDestroy()
        {
            UnInitEvent();
        }

        void Destroy()
        {
            DestroyObject(this.gameObject);
        }
    
     
        public bool IsFactoryConnect()
        {
            return m_cellModel.IsFactoryConnect;
        }

        public void SetFactoryConnect(bool isCourentConnect)
        {
            m_cellModel.IsFactoryConnect = isCourentConnect;
        }

        /// <summary>
        /// Cycles GeneratorIncrement through the pattern indices. With 3 entries it goes 0, 1, 2,
        /// then back to 0.
        /// </summary>
        public void Calc_Gener_Incr()
        {
            if (m_cellModel.GeneratorIncrement == m_cellModel.GeneratorPatern.Count - 1)
            {
                m_cellModel.GeneratorIncrement = 0;
            }
            else
            {
                m_cellModel.GeneratorIncrement++;
            }
        }

    }
}
