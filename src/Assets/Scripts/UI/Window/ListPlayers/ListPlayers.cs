/*
 * Lists up to MAX_PLAYER_COUNT profiles as toggles in one toggle group and lets the player switch,
 * create or delete a profile. Initialize creates the toggles once, subscribes to the event
 * holder's reload and select events, and fills the toggles from the stored profile names. The
 * select event stores the chosen name, which OK and Delete then act on. A reload or a delete
 * refreshes the toggles, and the window asks to be closed once no profiles remain.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.UI.Tools;
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.ListPlayers
{
    public class ListPlayers : ObjectWindow
    {
        [SerializeField]
        private ToggleGroup m_tougleGroup;
        [SerializeField]
        private ToggleTool m_player;
        [SerializeField]
        private Button m_buttonNewProfile;
        [SerializeField]
        private Button m_buttonOk;
        [SerializeField]
        private Button m_buttonDeleteProfile;
        /// <summary>
        /// One toggle per possible profile, created once and reused; toggles without a profile keep
        /// the state RefreshState gives them.
        /// </summary>
        private List<ToggleTool> m_listProfile = new List<ToggleTool>();
        [SerializeField]
        private string m_selectProfile = string.Empty;
        #region Mono methods


        #endregion
        public override void Initialize()
        {
            base.Initialize();
            InitializeObject();
            InitEvents();
            OnSetListProfiles();
        }
        #region Button Events
        public void OnNewProfileClick()
        {
            ApplicationContainer.Instance.EventHolder.OnShowCreateProfileWindow();
        }

        /// <summary>
        /// Switches only when a name is selected and it differs from the current profile; the
        /// window closes either way.
        /// </summary>
        public void OnOkButtonClick()
        {
            if (m_selectProfile != ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfileNmae && !string.IsNullOrEmpty(m_selectProfile))
            {
                ApplicationContainer.Instance.EventHolder.ChangeProfile(m_selectProfile);
            }

            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
        }

        public void OnDeleteButtonClick()
        {
            // The yes branch deletes the selected profile and rebuilds the list, which also closes
            // the window if that was the last profile; the no branch does nothing.
            ApplicationContainer.Instance.UIController.ShowYesNoDialog(LocalizationManager.GetTranslation("common/profile_delete_ask"), new Action(() => {
                ApplicationContainer.Instance.EventHolder.OnDeleteProfile(m_selectProfile);
               
                OnSetListProfiles();
                return;
            }), new Action(() => { return; }));
        }

        #endregion
        #region Methods

        /*действия до открытия окна*/
        private void InitializeObject()
        {
            // Stops a repeated Initialize from adding another full set of toggles.
            if (m_listProfile.Count >= ApplicationContainer.Instance.GlobalConst.MAX_PLAYER_COUNT)
            {
                return;
            }
            for (int i = 0; i < ApplicationContainer.Instance.GlobalConst.MAX_PLAYER_COUNT; i++)
            {
                var player = System.Tools.ObjectCreator<ToggleTool>.Create(ApplicationContainer.Instance.GlobalConst.PlayerTogleObject, m_tougleGroup.transform);
                player.Initialize(m_tougleGroup);
                m_listProfile.Add(player);
            }
        }
        private void InitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnReloadProfileLisEvent += OnSetListProfiles;
            ApplicationContainer.Instance.EventHolder.OnSelectProfileEvent += SelectProfileName;
        }

        /// <summary>
        /// Resets every toggle, then names them in ProfilesNames order. With room for 4 and 4 names
        /// the new-profile button is disabled; with 3 names it is enabled.
        /// </summary>
        private void OnSetListProfiles()
        {
            int i = 0;
            RefreshListProfiles();
            foreach (var profiles in ApplicationContainer.Instance.DataBaseHolder.Profiles.ProfilesNames)
            {
                m_listProfile[i].SetNames(profiles);
                i++;
            }
            if(i == ApplicationContainer.Instance.GlobalConst.MAX_PLAYER_COUNT)
            {
                m_buttonNewProfile.interactable = false;
            }
            else
            {
                m_buttonNewProfile.interactable = true;
            }
            if(ApplicationContainer.Instance.DataBaseHolder.Profiles.ProfilesNames.Count == 0)
            {
                ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
            }
        }

        private void SelectProfileName(string profileNmame)
        {
            m_selectProfile = profileNmame;
        }

        private void RefreshListProfiles()
        {
            foreach(ToggleTool tool in m_listProfile)
            {
                tool.RefreshState();
            }
        }


        #endregion
    }
}
