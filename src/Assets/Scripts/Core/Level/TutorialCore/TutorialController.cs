/*
 * Listens for show and close tutorial events and keeps at most one Tutorial instance alive, built
 * from a prefab for each step. A show replaces any current instance, picks the collider-disabling
 * overload when the data carries indexes and the arrow overload otherwise, then raises the text
 * event so the panel can display the step's texts. A close restores and destroys the instance and
 * runs the step's finish callback.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Level.TutorialCore
{
    public class TutorialController : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_levelTutorialObject;

        private Tutorial m_levelTutorial;
        private TutorialData m_levelTutorialData;
        private bool m_isActive;

        public bool IsActive => m_isActive;

        /// <summary>
        /// Keeps this controller across scene loads so the subscriptions made here stay in place.
        /// </summary>
        public void Initialize()
        {
            DontDestroyOnLoad(gameObject);
            InitEvents();
        }

        private void InitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorialEvent += ShowLevelTutorial;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStepTutorialEvent += CloseLevelTutorial;
        }

        private void ShowLevelTutorial(TutorialData data)
        {
            m_isActive = true;
            m_levelTutorialData = data;
            // An instance already on screen is closed first, so its previous objects are
            // restored before the new step is shown.
            if (m_levelTutorial != null)
            {
                m_levelTutorial.CloseTutorial();
                m_levelTutorial = null;
            }
            if (m_levelTutorial == null)
            {
                m_levelTutorial = Instantiate(m_levelTutorialObject).GetComponent<Tutorial>();
            }

            // A non-empty index list selects the overload that disables colliders and shows no
            // arrows; otherwise IsArrow decides on arrows.
            if(data.Indexes !=null && data.Indexes.Count > 0)
            {
                m_levelTutorial.ShowTutorial(data.objects, data.Z, data.Indexes, data.IsHidPanel, data.Layer);
            }
            else
            {
                m_levelTutorial.ShowTutorial(data.objects, data.Z, data.IsArrow, data.IsHidPanel, data.Layer);
            }
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorialText(data.Texts, data.Step, data.NeedOkBtn);
        }

        /// <summary>
        /// Does nothing when no tutorial is shown, so a repeated close neither runs Onfinish again
        /// nor touches a destroyed instance.
        /// </summary>
        private void CloseLevelTutorial()
        {
            if (m_levelTutorial != null)
            {
                m_isActive = false;
                m_levelTutorial.CloseTutorial();
                m_levelTutorial = null;
                if (m_levelTutorialData != null && m_levelTutorialData.Onfinish != null)
                {
                    m_levelTutorialData.Onfinish();
                }
            }
        }
    }
}
