/*
 * Gnome tile with a fixed priority of 10. When a caller destroys it, it plays a sound, calls
 * RotateTo toward a zero rotation over 0.3, and hands its own GameObject to the task-collection
 * event. It then stops listening for the destroy-item event.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles {
    public class TileGnomes : MatchThreeTile {

        private Sprite m_gnomesSprite;

        /// <summary>
        /// Части нужны для установки гномов в задания (например: для нужно нарисовать гнома из 4-х ячеек, чтобы он левитировал)
        /// </summary>
        private List<MatchThreeCell> _partList = null;
        public List<MatchThreeCell> PartList {
            get { return _partList; }
            set { _partList = value; }
        }

        /// <summary>
        /// Defaults to -1 until a caller assigns a number.
        /// </summary>
        private int _gnomeNumber = -1;
        public int GnomeNumber {
            get { return _gnomeNumber; }
            set { _gnomeNumber = value; }
        }

        public override void Initialize(Sprite sprite) {
            base.Initialize(sprite);
            Priority = 10;
            m_gnomesSprite = sprite;
        }

        /// <summary>
        /// tempNum is passed through unchanged to OnM3CollectTaskItem.
        /// </summary>
        public void DestroyGnome(int tempNum) {
            GnomeFlyAwayAnimation(tempNum);
        }

        private void GnomeFlyAwayAnimation(int tempNum) {
            ApplicationContainer.Instance.AudioController.PlaySound("m3/Found You!");
            // The callback moves the gnome to layer index 10, flags the ItemData as a gnome and
            // sends it with the tile's local scale. Unsubscribing afterwards keeps
            // OnDestroyItemEvent from destroying the object that was just handed over.
            RotateTo(Vector3.zero, 0.3f, () => {
                ItemData data = new ItemData();
                data.IsGnome = true;
                SetLayerIndex(10);
                data.tempGO = transform.gameObject;
                ApplicationContainer.Instance.EventHolder.OnM3CollectTaskItem(data, tempNum, transform.localScale);
                UnInitEvents();
            });
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override void InitEvents()
        {
            base.InitEvents();
        }

        protected override void UnInitEvents()
        {
            base.UnInitEvents();
        }

        protected override void OnDestroy() {
            base.OnDestroy();

        }
    }
}
