/*
 * Main menu panel. Initialize shows the exit button, subscribes to the profile-name and
 * menu-effects events, and displays the current profile name. Show starts the menu music and rain
 * ambience. Play chooses a route from saved state: with no FIRST_ENTER key it raises the
 * first-play event. With no completed level it opens the in-game panel and the intro dialog after
 * a black screen. Otherwise it shows the hub and resumes an unfinished quest or dialog. The other
 * buttons only forward to EventHolder.
 */
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.MainMenu
{
    public class MainMenu : ObjectPanel
    {
        [SerializeField] private Button m_buttonExit;
        [SerializeField] private Button m_buttonUnlock;
        [SerializeField] private Text m_textProfile;
        [SerializeField] private GameObject m_profile;
        [SerializeField] private GameObject m_mainMenuEffects;

        public override void Initialize()
        {
            m_buttonExit.gameObject.SetActive(true);
            base.Initialize();
            InitEvents();
            SetName(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae);
        }

        public override void Show()
        {
            base.Show();
            Singleton<ApplicationContainer>.Instance.AudioController.PlayMusic("Main_Menu");
            Singleton<ApplicationContainer>.Instance.AudioController.PlayAmbient("rain_menu2");
        }

        public void OnPlayButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.AudioController.StopMusic();
            Singleton<ApplicationContainer>.Instance.AudioController.StopAmbient("rain_menu2");

            // Without the FIRST_ENTER key only the first-play event is raised, and IsPlaying is
            // not set here.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.FIRST_ENTER))
                Singleton<ApplicationContainer>.Instance.EventHolder.OnPlayButtonClickFirst();
            else
            {
                if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() < 1)
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnFirstPlay();

                    Singleton<ApplicationContainer>.Instance.EventHolder.OnShowIngamePanel();
                    // The callback opens the "001_intro" dialog once the black screen named
                    // "first_enter" has run.
                    Singleton<ApplicationContainer>.Instance.UIController.ShowBlackScreen("first_enter", () =>
                    {
                        Singleton<ApplicationContainer>.Instance.EventHolder.ShowDialog("001_intro");
                    },5);
                }
                else
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnPlayButtonClick();

                    Singleton<ApplicationContainer>.Instance.EventHolder.ShowMainHub();

                    string incompliteQestKey = Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.GetStateStringValue(Singleton<ApplicationContainer>.Instance.GlobalConst.NOT_COMPLETED_EXAMINATIN);
                    // An empty saved key means nothing is pending. A saved quest is resumed only
                    // if QuestChain still has it, and it takes precedence over a saved dialog.
                    if (incompliteQestKey != string.Empty && Singleton<ApplicationContainer>.Instance.StorylineController.QuestChain.ContainsKey(incompliteQestKey))
                    {
                        Singleton<ApplicationContainer>.Instance.StorylineController.TryToCompleteQuest(incompliteQestKey);
                    }
                    else
                    {
                        string incompliteDialogKey = Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.GetStateStringValue(Singleton<ApplicationContainer>.Instance.GlobalConst.NOT_COMPLETED_DIALOG);
                        // A saved dialog is reopened only when no resumable quest was found.
                        if (incompliteDialogKey != string.Empty)
                        {
                            Singleton<ApplicationContainer>.Instance.EventHolder.ShowDialog(incompliteDialogKey);
                        }
                    }
                }
                // Set for both returning-player routes, but not on the first-enter route.
                Singleton<ApplicationContainer>.Instance.ApplicationController.IsPlaying = true;
            }
        }

        public void OnSettingButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSettingButtonClick();
        }

        public void OnCreditsButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCreditsButtonClick();
        }

        public void OnProfileButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnProfileButtonClick();
        }

        public void OnExitButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnExitButtonClick();
        }

        private void InitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetNewProfileNameEvent += SetName;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetActiveMainMenuEffectsEvent += SetActiveMainMenuEffects;
        }

        /// <summary>
        /// An empty name hides the profile block; the text is still set, so it is cleared too.
        /// </summary>
        private void SetName(string name)
        {
            if (name == "")
                m_profile.SetActive(false);
            else
                m_profile.SetActive(true);
            m_textProfile.text = name;
        }

        private void SetActiveMainMenuEffects(bool active)
        {
            m_mainMenuEffects.SetActive(active);
        }
    }
}
