/*
 * Loads one location overview prefab at a time and scrolls it sideways, driven by events from the
 * shared event holder. LoadLocationOverview turns the path string into a prefab name and a
 * modification id, creates the overview and computes horizontal scroll borders from the aspect
 * ratio. ScrollLocation picks a target x from those borders or from a tool and starts ScrollMove,
 * which moves the overview while m_isMouseOver stays true and then runs a completion callback.
 * OnHint spends one hint on the first tool whose name is not a game-state key. On narrow screens
 * it scrolls to that tool first, and HintForAutoScroll then plays the hint animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Level.LocationOverview;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using UnityEngine;

namespace Assets.Scripts.Core.LocationOverviewController
{
    public class LocationOverviewController : MonoBehaviour
    {
        [SerializeField] private List<Level.LocationOverview.LocationOverview> m_locationOverviewsPrefabs;
        /// <summary>
        /// Non-null while an overview is open, and LoadLocationOverview does nothing while it is
        /// set.
        /// </summary>
        private Level.LocationOverview.LocationOverview m_locationOverviewObject;
        /// <summary>
        /// Local copy of the profile's hint count, reread from the profile before each hint is
        /// spent.
        /// </summary>
        private int m_hintCount;
        /// <summary>
        /// Limits for the overview's local x. They stay at 0 when the aspect ratio is above 1.7,
        /// because only the narrower branch sets them.
        /// </summary>
        private float m_rightBorder;
        private float m_leftBorder;
        /// <summary>
        /// Gates ScrollMove's loop, which moves the overview only while this is true. Arrow
        /// scrolling relies on SetIsMouseOver to set it, while an object scroll sets it itself.
        /// </summary>
        private bool m_isMouseOver = false;
        /// <summary>
        /// Both are filled by SplitLocationPath from the loaded path.
        /// </summary>
        private string m_locationPrefabPath = string.Empty;
        private string m_locationModificationID = string.Empty;
        /// <summary>
        /// The tool chosen by the last hint, read back by HintForAutoScroll when the scroll ends.
        /// </summary>
        private GameObject m_hintedObject;

        public void Initialize()
        {
            // The controller survives scene loads, so its event subscriptions stay active across
            // scenes.
            DontDestroyOnLoad(gameObject);
            m_hintCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.HintCount;
            ApplicationContainer.Instance.EventHolder.OnLoadLocationOverviewEvent += LoadLocationOverview;
            ApplicationContainer.Instance.EventHolder.OnCloseLocationOverviewEvent += CloseLocationOverview;
            ApplicationContainer.Instance.EventHolder.OnSetIsMouseOverEvent += SetIsMouseOver;
            ApplicationContainer.Instance.EventHolder.OnScrollLocationOverviewEvent += ScrollLocation;
        }

        /// <summary>
        /// A second load while an overview is open is ignored until CloseLocationOverview has
        /// destroyed it.
        /// </summary>
        private void LoadLocationOverview(string path)
        {
            if (m_locationOverviewObject == null)
            {
                SplitLocationPath(path);
                m_locationOverviewObject = ObjectCreator<Level.LocationOverview.LocationOverview>.Create($"Prefabs/Application/Levels/LocationOverview/{m_locationPrefabPath}", transform);
                m_locationOverviewObject.Initialize(m_locationModificationID);
                ApplicationContainer.Instance.EventHolder.OnDeactiveMapHubController();
                ApplicationContainer.Instance.AudioController.PlayMusic("SoundOfSilence");
                if (ApplicationContainer.Instance.AspectRatio > 1.7f)
                {
                    ApplicationContainer.Instance.EventHolder.OnSetActivateButton(-1, false);
                    ApplicationContainer.Instance.EventHolder.OnSetActivateButton(1, false);
                }
                else
                {
                    ApplicationContainer.Instance.EventHolder.OnSetActivateButton(-1, true);
                    ApplicationContainer.Instance.EventHolder.OnSetActivateButton(1, true);
                    // For example, at an aspect ratio of 4/3, 5.4 × 1.333 = 7.2, so the right
                    // border is |9.6 − 7.2| = 2.4 and the left border is −2.4.
                    m_rightBorder = Math.Abs(9.6f - 5.4f * ApplicationContainer.Instance.AspectRatio);
                    m_leftBorder = 0f;
                    m_leftBorder -= m_rightBorder;
                }
            }   
        }

        /// <summary>
        /// Unity reports a destroyed object as equal to null, so once the destroy completes, the
        /// next LoadLocationOverview call can create a new overview.
        /// </summary>
        private void CloseLocationOverview()
        {
            if (m_locationOverviewObject != null)
            {
                Destroy(m_locationOverviewObject.gameObject);
            }
            return;
        }

        /// <summary>
        /// Only the first tool whose name is not a game-state key gets the hint. With no hints
        /// left, the method returns before anything changes. The reduced count is published through
        /// both hint-count events rather than written to the profile here.
        /// </summary>
        public void OnHint()
        {
            foreach (var tool in m_locationOverviewObject.LOCurrentBranchTools)
            {
                {
                    if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(tool.name))
                    {
                        m_hintCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.HintCount;
                        if (m_hintCount > 0)
                        {
                            m_hintCount -= 1;
                        }
                        else
                        {
                            return;
                        }
                        // Narrow screens disable both buttons and scroll the tool into view,
                        // showing the hint once the scroll finishes. Wider screens show the hint
                        // at once.
                        if (ApplicationContainer.Instance.AspectRatio < 1.7f)
                        {
                            ApplicationContainer.Instance.EventHolder.OnSetActivateButton(-1, false);
                            ApplicationContainer.Instance.EventHolder.OnSetActivateButton(1, false);
                            m_hintedObject = tool.gameObject;
                            ScrollLocation(endObject: tool.gameObject, OnFinish: HintForAutoScroll);
                        }
                        else
                        {
                            ApplicationContainer.Instance.EventHolder.OnShowHintAnimation(tool.transform.position, 5);
                        }
                        m_hintedObject = tool.gameObject;
                        ApplicationContainer.Instance.EventHolder.OnSetHintCount(m_hintCount);
                        ApplicationContainer.Instance.EventHolder.OnChangeHintCount(m_hintCount);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Re-enables both scroll buttons only when the hint animation's completion callback runs.
        /// </summary>
        private void HintForAutoScroll()
        {
            if (m_hintedObject != null)
            {
                ApplicationContainer.Instance.EventHolder.OnShowHintAnimation(m_hintedObject.transform.position, 5,
                    () =>
                    {
                        ApplicationContainer.Instance.EventHolder.OnSetActivateButton(-1, true);
                        ApplicationContainer.Instance.EventHolder.OnSetActivateButton(1, true);
                    });
            }
        }

        /// <summary>
        /// An index above 0 scrolls to the left border, below 0 to the right border, and 0 back to
        /// x = 0. A non-null endObject overrides that target. Without OnFinish, both buttons are
        /// re-enabled at the start.
        /// </summary>
        private void ScrollLocation(int index = 0, GameObject endObject = null, Action OnFinish = null)
        {
            if (m_locationOverviewObject != null)
            {
                if (OnFinish == null)
                {
                    ApplicationContainer.Instance.EventHolder.OnSetActivateButton(-1, true);
                    ApplicationContainer.Instance.EventHolder.OnSetActivateButton(1, true);
                }
                float number = 0f;
                if (index > 0)
                {
                    ApplicationContainer.Instance.SetRightScrollArrowCursor();
                    number = m_leftBorder;
                }
                else
                if (index < 0)
                {
                    ApplicationContainer.Instance.SetLeftScrollArrowCursor();
                    number = m_rightBorder;
                }
                Vector3 endPosition = new Vector3(number, m_locationOverviewObject.transform.localPosition.y, m_locationOverviewObject.transform.localPosition.z);
                if (endObject != null)
                {
                    // The overview moves by the negated world x of the object, clamped into the
                    // borders. With borders of ±2.4, an object at x = −5 gives 5, which is clamped
                    // to 2.4, while an object at x = 1 gives −1.
                    float tempNumber = endObject.transform.position.x * -1.0f;
                    if (tempNumber > 0 && tempNumber > m_rightBorder)
                    {
                        tempNumber = m_rightBorder;
                    }
                    else if (tempNumber < 0 && tempNumber < m_leftBorder)
                    { 
                        tempNumber = m_leftBorder;
                    }
                    endPosition = new Vector3(tempNumber, m_locationOverviewObject.transform.localPosition.y,
                        m_locationOverviewObject.transform.localPosition.z);
                    // Setting the flag here starts ScrollMove's loop without waiting for a
                    // mouse-over event. The star building controls stay hidden until the scroll
                    // ends.
                    m_isMouseOver = true;
                    ApplicationContainer.Instance.EventHolder.OnSetActiveStarBuildingControls(false);
                }
                else if (endObject != null && OnFinish != null && m_locationOverviewObject.gameObject.activeSelf)
                {
                    OnFinish.Invoke();
                }
                StartCoroutine(ScrollMove(endPosition, m_locationOverviewObject.gameObject, () =>
                {
                    float tempNumber = m_locationOverviewObject.transform.localPosition.x;
                    // Disables the button for the side reached: 1 at or past the left border, −1
                    // at or past the right border, and 0 otherwise.
                    ApplicationContainer.Instance.EventHolder.OnSetActivateButton(tempNumber <= m_leftBorder ? 1 : tempNumber >= m_rightBorder ? -1 : 0,
                        false);
                    m_locationOverviewObject.transform.localPosition = endPosition;
                    ApplicationContainer.Instance.SetDefaultCursor();
                    // Only scrolls that carry a callback restore the star building controls, and
                    // only while the overview is still active.
                    if (OnFinish != null)
                    {
                        m_isMouseOver = false;
                        if (m_locationOverviewObject.gameObject.activeSelf)
                        {
                            ApplicationContainer.Instance.EventHolder.OnSetActiveStarBuildingControls(true);
                            OnFinish.Invoke();
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Moves at 7 local units per second. MoveTowards lands exactly on the target once it is
        /// within one step, so the equality check ends the loop. Clearing the flag elsewhere stops
        /// the motion without calling onFinish.
        /// </summary>
        private IEnumerator ScrollMove(Vector3 endPos, GameObject tempGo, Action onFinish)
        {
            while (m_isMouseOver)
            {
                tempGo.transform.localPosition = Vector3.MoveTowards(tempGo.transform.localPosition, endPos, Time.deltaTime * 7.0f);
                if (tempGo.transform.localPosition == endPos)
                {
                    m_isMouseOver = false;
                    if (onFinish != null)
                    {
                        onFinish.Invoke();
                    }
                }
                yield return null;
            }
        }

        private void SetIsMouseOver(bool active)
        {
            m_isMouseOver = active;
        }

        /// <summary>
        /// For example, "Forest_B" gives prefab "Forest" and id "B", and "Forest" gives id "GT".
        /// With three or more parts, the prefab name is set but the id keeps its previous value.
        /// </summary>
        private void SplitLocationPath(string path)
        {
            var splitedPath = path.Split('_');
            if (splitedPath.Length > 0)
            {
                m_locationPrefabPath = splitedPath[0];
                if (splitedPath.Length == 2)
                {
                    m_locationModificationID = splitedPath[1];
                }
                else if (splitedPath.Length == 1)
                {
                    m_locationModificationID = "GT";
                }
            }
        }
    }
}
