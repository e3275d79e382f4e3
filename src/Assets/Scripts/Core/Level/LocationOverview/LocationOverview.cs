/*
 * Sets up a location-overview scene on top of StoryBackgraund. LOObjectBase fills a fresh tool
 * list for the given ID, tools whose names already have a GameState key are hidden, and ambient
 * sound starts. Clicking a tool reaches CollectTool through the event holder, which records the
 * tool in GameState so later setups hide it and then passes the pickup to the UI. Initialize is
 * the interactive entry point and also announces the hint count and the tool list, while
 * InitBackgraund builds the same scene with every tool collider switched off.
 */
using Assets.Scripts.Core.Level.LocationOverview.ObjectScripts;
using Assets.Scripts.Core.Storyline;
using Assets.Scripts.System.Application;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.LocationOverview
{
    public class LocationOverview : StoryBackgraund
    {
        [SerializeField] private LOObjectBase m_lOObjectBase;

        private List<LocationOverviewToolBase> m_loCurrentBranchTools;

        public List<LocationOverviewToolBase> LOCurrentBranchTools { get => m_loCurrentBranchTools; set => m_loCurrentBranchTools = value; }

        /// <summary>
        /// Order matters here: LOObjectBase must fill the list before it is broadcast and before
        /// tools already collected are hidden.
        /// </summary>
        public void Initialize(string modificationID)
        {
            ApplicationContainer.Instance.EventHolder.OnChangeHintCount(ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.HintCount);
            m_loCurrentBranchTools = new List<LocationOverviewToolBase>();
            m_lOObjectBase.Initialize(modificationID, m_loCurrentBranchTools);
            ApplicationContainer.Instance.EventHolder.OnInitializeLocationOverview(m_loCurrentBranchTools);
            SetActiveToolOnLocation();
            PlayAmbient();
        }

        public override void InitBackgraund(string lineID)
        {
            base.InitBackgraund(lineID);
            m_loCurrentBranchTools = new List<LocationOverviewToolBase>();
            m_lOObjectBase.Initialize(lineID, m_loCurrentBranchTools);
            SetActiveToolOnLocation();
            // Runs after LOObjectBase has turned on the listed tools' colliders and turns every
            // tool's collider back off, so the background cannot be clicked.
            m_lOObjectBase.SetActiveColider(false);
            PlayAmbient();
        }

        private void OnDisable()
        {
            StopAmbient();
            UnInitEvent();
        }

        private void OnDestroy()
        {
            UnInitEvent();
        }

        protected override void InitEvent()
        {
            base.InitEvent();
            ApplicationContainer.Instance.EventHolder.OnCollectToolLocOverEvent += CollectTool;
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            ApplicationContainer.Instance.EventHolder.OnCollectToolLocOverEvent -= CollectTool;
        }

        private void SetActiveToolOnLocation()
        {
            foreach (LocationOverviewToolBase tool in m_loCurrentBranchTools)
            {
                if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(tool.name))
                {
                    tool.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// SetActiveToolOnLocation checks the value 1 stored under the tool's GameObject name with
        /// HasKey; special tools also get a "_comment" key and play a different sound.
        /// </summary>
        private void CollectTool(string toolName, bool isSpecialTool)
        {
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(toolName, 1);
            if (isSpecialTool)
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(toolName + "_comment", 1);
                ApplicationContainer.Instance.AudioController.PlaySound("LocationOverview/lock_look_tools_special");
            }
            else
            {
                ApplicationContainer.Instance.AudioController.PlaySound("LocationOverview/lock_look_tools");
            }
            ApplicationContainer.Instance.EventHolder.OnCollectToolUi(toolName, isSpecialTool, false);
        }
    }
}
