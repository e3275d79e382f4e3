/*
 * Wraps one named building's serialized sprite groups and forwards progress, upgrade and
 * deactivation requests to them, together with this item's magic animation object and fade time.
 * The progress groups sit in a list addressed by index, and deactivation goes to a separate group.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.System.Application;
using Assets.Scripts.DataTools;
using UnityEngine.SceneManagement;
using Assets.Scripts.System.Tools;
using UnityEngine.EventSystems;
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine.Timeline;
using Assets.Scripts.Core.Level.ToolsInspection;

namespace Assets.Scripts.Core.Level
{
    public class StarBuildingItem : MonoBehaviour
    {
        [SerializeField]
        private List<SpriteRendererGroup> m_progressItems;

        [SerializeField]
        private SpriteRendererGroup m_deactivateItems;

        [SerializeField]
        private string m_itemName;

        [SerializeField]
        private GameObject m_magicAnimation;

        [SerializeField]
        private float m_fadeTime = 2;

        public string ItemName
        {
            get { return m_itemName; }
        }

        public List<SpriteRendererGroup> ProgressItems
        {
            get
            {
                return m_progressItems;
            }
            set
            {
                m_progressItems = value;
            }
        }

        /// <summary>
        /// progressNumber is a direct index into ProgressItems, so it must lie between 0 and Count
        /// - 1 or the list indexer throws.
        /// </summary>
        public void SetProgress(int progressNumber)
        {
            ProgressItems[progressNumber].SetProgress();
        }

        public void SetDeactivateProgress()
        {
            m_deactivateItems.SetDeactivateProgress();
        }

        /// <summary>
        /// The upgrade targets the group after the current one. For example, itemProgress 0
        /// upgrades ProgressItems[1], so itemProgress must be at most Count - 2; onFinishUpgrade is
        /// handed on to that group.
        /// </summary>
        public void UpgradeItem(int itemProgress, Action onFinishUpgrade)
        {
            ProgressItems[itemProgress + 1].SetUpgrade(m_magicAnimation, m_fadeTime, onFinishUpgrade, true);
        }
        
        public void DeactivateItem()
        {
            m_deactivateItems.Deactivate(m_fadeTime);

        }

    }
}
