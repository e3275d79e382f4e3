/*
 * Drives an ore tile on the match-three board, a tile drawn as one main sprite plus four quarter
 * pieces and four corner pieces. Initialize fills the pieces from an eight-entry sprite list, sets
 * the ore draw priority and subscribes the tile's events. DestroyQuarters clears every piece and
 * unsubscribes, so it pairs with Initialize. StartMoving refills all eight pieces from a freshly
 * generated "Ore" set. Clicking a tile that is ready for erase plays the hint sounds and asks for
 * its cell to be erased.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.System.Application;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles
{
    public class TileOre : MatchThreeTile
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

        /// <summary>
        /// The list is read at fixed slots: even indices 0, 2, 4 and 6 go to the quarters and odd
        /// indices 1, 3, 5 and 7 to the corners. It needs at least seven entries when needAngles is
        /// false and eight when it is true. With loadSprite false, the main renderer keeps whatever
        /// sprite it already has.
        /// </summary>
        public void Initialize(List<Sprite> spriteList, Sprite oreSprite, bool loadSprite = true, bool needAngles = true)
        {
            if (loadSprite)
                m_spriteRenderer.sprite = oreSprite;
            m_quarter1.sprite = spriteList[0];
            m_quarter2.sprite = spriteList[2];
            m_quarter3.sprite = spriteList[4];
            m_quarter4.sprite = spriteList[6];
            // When needAngles is false, the corner renderers are left untouched and keep any
            // earlier sprites.
            if (needAngles)
            {
                m_angle1.sprite = spriteList[1];
                m_angle2.sprite = spriteList[3];
                m_angle3.sprite = spriteList[5];
                m_angle4.sprite = spriteList[7];
            }

            Priority = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_ORE_PRIORITY;

            InitEvents();
        }

        public override void OnClick()
        {
            base.OnClick();
            // The erase path runs only after the base click handling has run. It raises
            // erase-deactivate first and then erase-cell for the cell this tile currently
            // occupies.
            if (IsReadyForErase)
            {
                ApplicationContainer.Instance.AudioController.PlaySound("m3/use_hint");
                ApplicationContainer.Instance.AudioController.PlaySound("m3/hint_chips_kill");
                ApplicationContainer.Instance.EventHolder.OnEraseDeactivate();
                ApplicationContainer.Instance.EventHolder.OnEraseCell(CurrentCell);
            }
        }

        public override void OnMouseEnter()
        {
            base.OnMouseEnter();
        }

        public override void OnMouseExit()
        {
            base.OnMouseExit();
        }

        /// <summary>
        /// Clears all eight piece sprites but leaves the main ore sprite in place.
        /// </summary>
        public void DestroyQuarters()
        {
            m_quarter1.sprite = null;
            m_quarter2.sprite = null;
            m_quarter3.sprite = null;
            m_quarter4.sprite = null;
            m_angle1.sprite = null;
            m_angle2.sprite = null;
            m_angle3.sprite = null;
            m_angle4.sprite = null;
            UnInitEvents();
        }

        /// <summary>
        /// Uses the same even/odd slot layout as Initialize, but always fills the corners. It does
        /// not subscribe events again, so it works on a tile that is already initialized.
        /// </summary>
        public void StartMoving()
        {
            // The set is requested for the "Ore" kind and the tile's current match-three type, so
            // the pieces match its colour or type.
            List<Sprite> spriteList = ApplicationContainer.Instance.EventHolder.OnGenerateSquareTile("Ore", CurrentMatchThreeType);
            m_quarter1.sprite = spriteList[0];
            m_quarter2.sprite = spriteList[2];
            m_quarter3.sprite = spriteList[4];
            m_quarter4.sprite = spriteList[6];
            m_angle1.sprite = spriteList[1];
            m_angle2.sprite = spriteList[3];
            m_angle3.sprite = spriteList[5];
            m_angle4.sprite = spriteList[7];
        }

        protected override void InitEvents()
        {
            base.InitEvents();
        }

        protected override void UnInitEvents()
        {
            base.UnInitEvents();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
