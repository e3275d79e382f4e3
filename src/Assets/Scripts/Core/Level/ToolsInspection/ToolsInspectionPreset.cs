/*
 * Sets up one inspection level. It binds each tool to the inspected object and restores hot spots
 * already saved as inspected from game state. Tool completion is checked once immediately and
 * again on every all-hot-spots-inspected event. Only when every tool reports IsAllInspected does
 * it raise the all-tools-inspected event.
 */
namespace Assets.Scripts.Core.Level.ToolsInspection
{
    using global::System.Collections.Generic;
    using Assets.Scripts.System.Application;
    using UnityEngine;

    public class ToolsInspectionPreset : MonoBehaviour
    {
        [SerializeField]
        private List<ToolsInspectionTool> m_tools;

        [SerializeField] private BaseInitializeTI initializeTI;

        [SerializeField]
        private GameObject m_toolsHolder;

        public List<ToolsInspectionTool> Tools
        {
            get { return m_tools; }
            set { m_tools = value; }
        }

        public void Initialize(GameObject inspectObject)
        {
            // This handler is added on every Initialize call and is only removed on destroy, so calling
            // Initialize twice makes AllHotSpotInspected run twice per event.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAllHotSpotInspectedEvent += AllHotSpotInspected;
            // Each tool is initialized before its InspectionObject is set.
            foreach (var tool in Tools)
            {
                tool.Initialize();
                tool.InspectionObject = inspectObject;

                foreach (var hotSpot in tool.HotSpots)
                {
                    // This matches the key HotSpotClickAction writes on its conclusion path. A
                    // restored spot is deactivated, so its IsVisible always returns false.
                    if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(hotSpot.name + "_inspected"))
                    {
                        hotSpot.IsInspected = true;
                        hotSpot.gameObject.SetActive(false);
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnSetActiveFindToolComment(hotSpot.name, true);
                    }
                }
            }
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeHintCount(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.HintCount);
            initializeTI.Initialize();
            // Checking right away lets a level whose spots were all saved as inspected finish
            // without any click.
            AllHotSpotInspected();
        }

        /// <summary>
        /// Returns at the first tool not fully inspected. An empty Tools list raises the event at
        /// once.
        /// </summary>
        private void AllHotSpotInspected()
        {
            foreach (var tool in Tools)
            {
                if (!tool.IsAllInspected)
                {
                    return;
                }
            }
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAllToolsInspected();
        }

        private void OnDestroy()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAllHotSpotInspectedEvent -= AllHotSpotInspected;
        }
    }
}
