/*
 * Pause menu window used during play. Showing it pauses the game and enables the map button only
 * when the level data reports at least one completed level; closing it unpauses. The button
 * handlers do no work of their own: each raises a fixed sequence of events on
 * ApplicationContainer.Instance.EventHolder, and whatever listens to those events does the
 * unloading, opening and closing.
 */
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.IngameMenu
{
    public class IngameMenu : ObjectWindow
    {
        [SerializeField]
        private Button m_continueButton;
        [SerializeField]
        private Button m_optionsButton;
        [SerializeField]
        private Button m_mapButton;
        [SerializeField]
        private Button m_mainMenuButton;

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Continue raises only the window-close event for this menu and does not unpause here.
        /// </summary>
        public void OnContinueClick()
        {
            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
        }

        /// <summary>
        /// Leaves the level for the star-building view. The hub background, level and puzzle are
        /// unloaded and the star-building view is opened before the overview and tools-inspection
        /// panels close. Only then does this menu close and the bot stop. Each event is raised in
        /// turn, so reordering changes what state later listeners see.
        /// </summary>
        public void OnMapClick()
        {

            ApplicationContainer.Instance.EventHolder.OnDisableHubBackground();
            ApplicationContainer.Instance.EventHolder.OnUnloadLevel();
            ApplicationContainer.Instance.EventHolder.UnloadPuzzle();
            ApplicationContainer.Instance.EventHolder.OnActiveElementsForStarBuilding();
            ApplicationContainer.Instance.EventHolder.OnStarBuildingOpen();
            ApplicationContainer.Instance.EventHolder.OnCloseLocationOverview();
            ApplicationContainer.Instance.EventHolder.OnCloseToolsInspectionPreset();
            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
            ApplicationContainer.Instance.EventHolder.OnBotStop();
        }

        public void OnOptionsClick()
        {
            ApplicationContainer.Instance.EventHolder.OnSettingButtonClick();
        }

        /// <summary>
        /// Same teardown as OnMapClick except that it shows the main menu and unloads the map
        /// instead of opening the star-building view. It also does not raise the hub-background
        /// event.
        /// </summary>
        public void OnMainMenyClick()
        {
            ApplicationContainer.Instance.EventHolder.OnActiveElementsForStarBuilding();
            ApplicationContainer.Instance.EventHolder.UnloadPuzzle();
            ApplicationContainer.Instance.EventHolder.OnShowMainMenu();
            ApplicationContainer.Instance.EventHolder.OnUnloadLevel();
            ApplicationContainer.Instance.EventHolder.OnUnloadMap();
            ApplicationContainer.Instance.EventHolder.OnCloseLocationOverview();
            ApplicationContainer.Instance.EventHolder.OnCloseToolsInspectionPreset();
            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
            ApplicationContainer.Instance.EventHolder.OnBotStop();
        }

        public override void Show()
        {
            base.Show();
            // Every Show pauses the game; the matching unpause is in Close.
            ApplicationContainer.Instance.EventHolder.OnSetGamePaused(true);

            // The map button stays disabled until at least one level is complete; it is
            // re-evaluated each time the menu is shown.
            if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() < 1)
            {
                m_mapButton.interactable = false;
            }
            else
            {
                m_mapButton.interactable = true;
            }
        }

        public override void Close()
        {
            base.Close();
            ApplicationContainer.Instance.EventHolder.OnSetGamePaused(false);
        }
    }
}
