/*
 * Decides which of its tools are live for a modification ID. Each ID selects an inspector array of
 * objects to switch off, every tool not in that array gets its collider turned on and is appended
 * to the caller's list, and every object in the array is deactivated. Unknown IDs use an empty
 * array, so all tools become live. SetActiveColider switches the colliders of all tools, whatever
 * the current selection.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Core.Level.LocationOverview.ObjectScripts
{
    public class LOObjectBase : MonoBehaviour
    {
        [SerializeField] public List<LocationOverviewToolBase> m_locationOverviewAllTools;
        private List<LocationOverviewToolBase> locationOverviewToolBases;

        [Header("RL")]
        [SerializeField] public GameObject[] m_objectsToOff_RL;
        [Header("YHT")]
        [SerializeField] public GameObject[] m_objectsToOff_YHT;
        [Header("RD")]
        [SerializeField] public GameObject[] m_objectsToOff_RLD;
        [Header("YD")]
        [SerializeField] public GameObject[] m_objectsToOff_YD;
        [Header("V")]
        [SerializeField] public GameObject[] m_objectsToOff_V;
        [Header("OR")]
        [SerializeField] public GameObject[] m_objectsToOff_OR;
        [Header("GT")]
        [SerializeField] public GameObject[] m_objectsToOff_GT;

        /// <summary>
        /// The caller's list is kept and appended to, not cleared, so each call expects a fresh
        /// list; "RD" selects the m_objectsToOff_RLD array.
        /// </summary>
        public virtual void Initialize(string modificationID, List<LocationOverviewToolBase> m_loCurrentBranchTools)
        {
            locationOverviewToolBases = m_loCurrentBranchTools;
            switch (modificationID)
            {
                case "RL":
                    InitToolsList(m_objectsToOff_RL);
                    break;
                case "YHT":
                    InitToolsList(m_objectsToOff_YHT);
                    break;
                case "RD":
                    InitToolsList(m_objectsToOff_RLD);
                    break;
                case "YD":
                    InitToolsList(m_objectsToOff_YD);
                    break;
                case "V":
                    InitToolsList(m_objectsToOff_V);
                    break;
                case "OR":
                    InitToolsList(m_objectsToOff_OR);
                    break;
                case "GT":
                    InitToolsList(m_objectsToOff_GT);
                    break;
                default:
                    InitToolsList(new GameObject[0]);
                    break;
            }
        }

        public void SetActiveColider(bool active) 
        {
            foreach (LocationOverviewToolBase tool in m_locationOverviewAllTools)
            {
                tool.ActivTool(active);
            }
        }

        /// <summary>
        /// Tools listed in objectsToOff are neither turned on nor added, and every GameObject in
        /// the array is deactivated, whether it is a tool or not.
        /// </summary>
        private void InitToolsList(GameObject[] objectsToOff)
        {
            foreach (LocationOverviewToolBase tool in m_locationOverviewAllTools)
            {
                if (!objectsToOff.Contains(tool.gameObject))
                {
                    tool.ActivTool(true);
                    locationOverviewToolBases.Add(tool);
                }
            }
            foreach (GameObject hidden in objectsToOff)
            {
                hidden.SetActive(false);
            }
        }
    }
}
