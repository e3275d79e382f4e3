/*
 * Shows a loading bar by filling m_magic at m_speed per second, so a full fill from 0 takes 2.5 s.
 * When the fill reaches 1, the stored callback runs and the panel closes itself through
 * EventHolder. SetData fills only to 0.8 and stops there, so it does not finish by itself.
 */
using Assets.Scripts.System.Application;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.LoadingScreen
{
    public class LoadingScreen : ObjectPanel
    {
        [SerializeField] private Image m_magic;

        private Action m_onFinish;
        private Action m_onStart;
        private float m_speed = 0.4f;

        public override void Initialize()
        {
            base.Initialize();
        }

        public void OnLoadingStart(Action onFinish)
        {
            m_magic.fillAmount = 0;
            m_onFinish = onFinish;
            Loading(1);
        }

        public void OnLoadingFinish()
        {
            if (m_onFinish != null)
                m_onFinish();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnClosePanel(this);
        }

        /// <summary>
        /// The coroutine starts only while the panel is active and enabled; otherwise the fill
        /// stays put and the finish callback never runs.
        /// </summary>
        void Loading(float fill)
        {
            if (isActiveAndEnabled)
                StartCoroutine(Load(fill));
        }

        IEnumerator Load(float fill)
        {
            bool isLoad = true;

            while (isLoad)
            {
                m_magic.fillAmount += m_speed * Time.deltaTime;
                if (m_magic.fillAmount >= fill)
                {
                    isLoad = false;
                }
                // Reaching 1 ends the loop and finishes loading, even when the target was already
                // met in the same frame.
                if (m_magic.fillAmount >= 1)
                {
                    isLoad = false;
                    OnLoadingFinish();
                }

                yield return null;
            }
        }

        /// <summary>
        /// invock runs at once, not at the end of loading. Because the fill stops at 0.8, the
        /// finish callback is not called from here.
        /// </summary>
        public void SetData(Action invock)
        {
            m_magic.fillAmount = 0;
            Loading(0.8f);
            if (invock != null)
                invock();
        }
    }
}
