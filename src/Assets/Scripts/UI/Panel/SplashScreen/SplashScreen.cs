/*
 * Shows a series of splash sprites on one UI image, then raises the splash-complete event and asks
 * for this panel to close. Initialize takes the sprites from the file manager, or from Resources
 * when that call returns null, and starts a coroutine that shows each sprite for one interval.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.SplashScreen
{
    /// <summary>
    /// Штамп издателя
    /// </summary>
    public class SplashScreen : ObjectPanel
    {
        #region Fields

        [SerializeField] private Image m_SplashImage;

        private Sprite[]                m_splashSprites;

        #endregion

        #region Public methods

        /// <summary>
        /// Инициализация
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            
            List<Sprite> temp = ApplicationContainer.Instance.DataBaseHolder.FileManager.LoadSplashImages();
            // A non-null but empty list is kept as is, so only the final blank interval is shown.
            if (temp != null)
            {
                m_splashSprites = temp.ToArray();
            }
            else
            {
                m_splashSprites = Resources.LoadAll<Sprite>("Texture/Splash/");
            }

            StartCoroutine(ChangeSplashImages());
        }

        private IEnumerator ChangeSplashImages()
        {
            foreach (var publisherSplash in m_splashSprites)
            {
                m_SplashImage.CrossFadeAlpha(1f, 0.1f, false);
                m_SplashImage.overrideSprite = publisherSplash;
                yield return new WaitForSeconds(ApplicationContainer.Instance.GlobalConst.SPLASH_SHOW_INTERVAL);
                // Hides the image instantly so the next sprite begins transparent before its 0.1 s
                // fade-in.
                m_SplashImage.CrossFadeAlpha(0f, 0f, false);
            }

            m_SplashImage.CrossFadeAlpha(1f, 0.1f, false);
            m_SplashImage.overrideSprite = null;
            // With n sprites the whole sequence lasts n + 1 intervals; for example, 3 sprites at 2
            // s each give 8 s before the completion events.
            yield return new WaitForSeconds(ApplicationContainer.Instance.GlobalConst.SPLASH_SHOW_INTERVAL);
            
            ApplicationContainer.Instance.EventHolder.OnSplashScreenComplete();
            ApplicationContainer.Instance.EventHolder.OnClosePanel(this);
        }
        #endregion
    }
}
