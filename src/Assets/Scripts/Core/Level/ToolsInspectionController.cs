/*
 * Hosts one tools-inspection preset at a time: it loads the preset from a prefab path on one event
 * and destroys it on another. Initialize must run once before those events arrive. It keeps this
 * object across scene loads, publishes the profile's hint count and wires the goggles animation
 * triggers to switch hot spot particles on and off. OnHint, SkipTool and the particle handler all
 * walk the loaded preset's tools and hot spots, so they expect a preset to be present.
 */
using Assets.Scripts.Core.Level.ToolsInspection;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level
{
    public class ToolsInspectionController : MonoBehaviour
    {
        [SerializeField] private AnimationEventHolder m_gogglesOn;
        [SerializeField] private AnimationEventHolder m_gogglesOff;
        [SerializeField] private GameObject m_inspectionObject;

        private ToolsInspectionPreset m_toolInspectionPreset;
        private int m_hintCount;

        public ToolsInspectionPreset ToolInspectionPreset { get { return m_toolInspectionPreset; } }

        public AnimationEventHolder GogglesOn { get { return m_gogglesOn; } }

        public AnimationEventHolder GogglesOff { get { return m_gogglesOff; } set { m_gogglesOff = value; } }

        public void Initialize()
        {
            DontDestroyOnLoad(gameObject);

            m_hintCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.HintCount;
            ApplicationContainer.Instance.EventHolder.OnChangeHintCount(m_hintCount);

            ApplicationContainer.Instance.EventHolder.OnLoadToolsInspectionPresetEvent += LoadToolsInspection;
            ApplicationContainer.Instance.EventHolder.OnCloseToolsInspectionPresetEvent += CloseToolsInspectionPreset;
            ApplicationContainer.Instance.EventHolder.OnSetActiveParticalsObjectsEvent += SetActiveParticalsObjects;

            // The goggles lambdas raise the shared particle event, which this same object handles
            // in SetActiveParticalsObjects.
            m_gogglesOn.OnTimeTrigger += () => {
                ApplicationContainer.Instance.EventHolder.OnSetActiveParticalsObjects(true);
            };

            m_gogglesOff.OnTimeTrigger += () => {
                ApplicationContainer.Instance.EventHolder.OnSetActiveParticalsObjects(false);
            };
        }

        private void LoadToolsInspection(string patch)
        {
            // Once CloseToolsInspectionPreset destroys the preset, Unity's overloaded == treats
            // the destroyed reference as null, so a later load creates a new one; while one is
            // live, further load requests are ignored.
            if (m_toolInspectionPreset == null)
            {
                m_toolInspectionPreset = ObjectCreator<ToolsInspectionPreset>.Create
                                    ("Prefabs/Application/Levels/ToolsInspection/" + patch, transform);
                m_toolInspectionPreset.Initialize(m_inspectionObject);

                ApplicationContainer.Instance.EventHolder.OnDeactiveMapHubController();
                ApplicationContainer.Instance.EventHolder.SetCameraZoomClamped(3.3f);
                ApplicationContainer.Instance.EventHolder.CameraTouchHandlerSetActive(false);
                ApplicationContainer.Instance.AudioController.PlaySelectedRandomMusic(new List<string>() { "HO_Game_1", "HO_Game_2", "HO_Game_3" });
            }
        }

        private void CloseToolsInspectionPreset()
        {
            if (m_toolInspectionPreset == null)
            {
                return;
            }

            // Turns back on the camera touch input that loading switched off, then destroys the
            // preset object.
            ApplicationContainer.Instance.EventHolder.CameraTouchHandlerSetActive(true);
            Destroy(m_toolInspectionPreset.gameObject);
        }

        /// <summary>
        /// Picks a target and spends a hint. The inner break ends only the hot spot loop, while the
        /// outer loop keeps going, so the target is the first uninspected hot spot of the last tool
        /// not marked IsAllInspected.
        /// </summary>
        public void OnHint()
        {
            ToolsInspectionTool hintingObject = null;
            ToolsInspectionHotSpot hintingPos = null;
            foreach (ToolsInspectionTool tool in m_toolInspectionPreset.Tools)
            {
                if (!tool.IsAllInspected)
                {
                    foreach (ToolsInspectionHotSpot hotspot in tool.HotSpots)
                    {
                        if (!hotspot.IsInspected)
                        {
                            hintingPos = hotspot;
                            hintingObject = tool;
                            break;
                        }
                    }
                }
            }

            if (hintingObject != null)
            {
                // The count is read again from the profile each time; with zero hints nothing
                // rotates and the method returns.
                m_hintCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.HintCount;
                if (m_hintCount > 0)
                {
                    m_hintCount--;
                }
                else
                {
                    return;
                }

                // Rotates the tool at speed 100 to the hot spot's stored Rotate value, then snaps
                // the tool's facing again so visibility checks match the new orientation, and then
                // plays the hint animation at the hot spot.
                StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.Rotate(hintingObject.transform, hintingPos.Rotate, 100,
                    () => {
                        hintingObject.CheckCurrentDirection();
                        ApplicationContainer.Instance.EventHolder.OnShowHintAnimation(hintingPos.transform.position, 8, null);
                    }));


                // The reduced count is published only after tutorial steps 145 and 190 are
                // recorded; hints given before that leave the published count unchanged.
                if (ApplicationContainer.Instance.DataBaseHolder.GameState.
                                    HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 145) &&
                    ApplicationContainer.Instance.DataBaseHolder.GameState.
                                    HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 190))
                {
                    ApplicationContainer.Instance.EventHolder.OnSetHintCount(m_hintCount);
                    ApplicationContainer.Instance.EventHolder.OnChangeHintCount(m_hintCount);
                }
            }
        }

        /// <summary>
        /// Touches only uninspected hot spots, so the particles of inspected ones keep whatever
        /// state they had.
        /// </summary>
        private void SetActiveParticalsObjects(bool active)
        {
            foreach (ToolsInspectionTool tool in m_toolInspectionPreset.Tools)
            {
                foreach (ToolsInspectionHotSpot hotSpot in tool.HotSpots)
                {
                    if (!hotSpot.IsInspected)
                    {
                        hotSpot.ParticalsObject.SetActive(active);
                    }
                }
            }
        }
    
        /// <summary>
        /// Each hot spot is marked and the shared event is raised once per hot spot, which runs
        /// every tool's HotSpotInspected. Each tool therefore saves the per-name keys and reaches
        /// its all-inspected state once its last hot spot is marked.
        /// </summary>
        public void SkipTool()
        {
            foreach (ToolsInspectionTool tool in m_toolInspectionPreset.Tools)
            {
                foreach (ToolsInspectionHotSpot hotSpot in tool.HotSpots)
                {
                    hotSpot.IsInspected = true;
                    ApplicationContainer.Instance.EventHolder.OnHotSpotInspected(hotSpot.name);
                }
            }
        }

        public void SetActiveGoggles(bool showGoggles, bool hideGoggles)
        {
            m_gogglesOn.gameObject.SetActive(showGoggles);
            m_gogglesOff.gameObject.SetActive(hideGoggles);
        }
    }
}
