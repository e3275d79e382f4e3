/*
 * Lets the player turn a tool model by dragging to find and inspect its hot spots, and drives a
 * scripted tutorial through saved step keys along the way. Initialize must run first: it
 * subscribes to the global event hub, snaps the facing to one of six axes and saves the starting
 * scale and position that ToolScale restores. Each frame Update measures the mouse against visible
 * uninspected hot spots and reports progress, while OnMouseDrag rotates the tool when rotation is
 * allowed and pans it otherwise. SetCanRotate keeps m_isCanRotate and m_loupeIsActive opposite,
 * and other code can also reach it through an event. Inspection results arrive through a shared
 * event and are saved per hot spot, and once every hot spot is inspected a per-object key is
 * stored so the state survives reloads.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.ToolsInspection
{
    public class ToolsInspectionTool : MonoBehaviour
    {

        /// <summary>
        /// Hot spots owned by this tool; it counts as fully inspected only when every entry here
        /// reports IsInspected.
        /// </summary>
        [SerializeField] private List<ToolsInspectionHotSpot> m_hotSpots;
        [SerializeField] private BoxCollider m_bodyCollider;

        /// <summary>
        /// The setter changes only the in-memory flag; the saved key written by
        /// CheckHotSpotInspection is left as it is.
        /// </summary>
        public bool IsAllInspected { get { return m_isAllInspected; } set { m_isAllInspected = value; } }

        /// <summary>
        /// Multiplier for horizontal drag and also the speed factor passed to the rotate coroutine;
        /// vertical drag uses a fixed 2 instead.
        /// </summary>
        private float SPEED_ROTATE = 3f;

        /// <summary>
        /// Scale used while the loupe is active: ToolScale applies it when rotation is locked, and
        /// scrolling down in ZoomTool applies it again.
        /// </summary>
        [SerializeField] private Vector3 m_toolLoupeZoom = Vector3.zero;
        /// <summary>
        /// Scale applied on scroll-up while the loupe is active.
        /// </summary>
        [SerializeField] private Vector3 m_toolLenseZoom = Vector3.zero;
        [SerializeField] private float m_toolAngle = 15f;

        /// <summary>
        /// Captured in Initialize; until then ToolScale would restore a zero scale and the origin.
        /// </summary>
        private Vector3 m_defaultToolPosition = Vector3.zero;
        private Vector3 m_defaultToolScale = Vector3.zero;

        /// <summary>
        /// World axis nearest to transform.forward, recomputed by CheckCurrentDirection and passed
        /// to IsVisible to pick which hot spots count.
        /// </summary>
        private Vector3 m_direction = Vector3.forward;

        private bool m_isCanRotate = true;
        private bool m_isAllInspected = false;

        /// <summary>
        /// Smallest MaxMinDinst from the last CheckNearestHotSpot pass; each pass starts it at 100,
        /// so values of 100 or more are never reported.
        /// </summary>
        private float m_minHotSpotDistance = 100;

        private GameObject m_inspectionObject;

        private List<ToolsInspectionHotSpot> m_tempHotSpots = new List<ToolsInspectionHotSpot>();

        /// <summary>
        /// Cursor distance of the closest candidate this frame; it is reset to 100 every frame, so
        /// hot spots 100 or more units from the cursor are never chosen.
        /// </summary>
        private float m_minDist = 100f;

        private bool m_loupeIsActive = false;

        private ToolsInspectionHotSpot m_nearestHotSpot;

        public Vector3 Direction { get { return m_direction; } }

        public GameObject InspectionObject { get { return m_inspectionObject; } set { m_inspectionObject = value; } }

        public List<ToolsInspectionHotSpot> HotSpots { get { return m_hotSpots; } set { m_hotSpots = value; } }

        public void Initialize()
        {
            InitEvent();
            CheckCurrentDirection();
            // The scale and position are read after the direction is snapped, and these are the
            // values ToolScale restores when rotation is unlocked.
            m_defaultToolScale = transform.localScale;
            m_defaultToolPosition = transform.position;

            foreach (ToolsInspectionHotSpot hotspot in HotSpots)
            {
                hotspot.Initialize();
            }

            // The key is built from the GameObject name, the same way CheckHotSpotInspection
            // writes it, so renaming the object in the scene loses the saved completion.
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.
                HasKey("TI_" + transform.gameObject.name + "_allInspected"))
            {
                m_isAllInspected = true;
            }

            // Step 144 is shown only while its key is absent; OnMouseDrag writes that key once the
            // player turns a visible hot spot into view.
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.
                HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 144))
            {
                var step = 144;
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(
                        new TutorialData()
                        {
                            NeedOkBtn = false,
                            Z = 50,
                            Step = step,
                            IsHidPanel = true,
                            Layer = "Map",
                            Texts = new List<string>()
                            {
                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", step))
                            }
                        });

                ApplicationContainer.Instance.EventHolder.
                            OnCreateTutorialArrow(new Vector3(420f, 80f, 0), "isPlayLeft");
            }

        }

        /// <summary>
        /// Removes the handlers added in InitEvent so the long-lived event hub holds no callbacks
        /// into a destroyed tool.
        /// </summary>
        private void OnDestroy()
        {
            UnInitEvent();
        }

        private void InitEvent()
        {
            // These are shared events, so every tool in the preset receives every hot spot name;
            // each tool re-checks only its own list.
            ApplicationContainer.Instance.EventHolder.OnHotSpotInspectedEvent += HotSpotInspected;
            ApplicationContainer.Instance.EventHolder.OnSetActiveCanRotateToolEvent += SetCanRotate;

            ApplicationContainer.Instance.EventHolder.OnRotateToolEvent += RotateForAnim;
        }

        private void UnInitEvent()
        {
            ApplicationContainer.Instance.EventHolder.OnHotSpotInspectedEvent -= HotSpotInspected;
            ApplicationContainer.Instance.EventHolder.OnSetActiveCanRotateToolEvent -= SetCanRotate;

            ApplicationContainer.Instance.EventHolder.OnRotateToolEvent -= RotateForAnim;
        }

        /// <summary>
        /// Unity calls this while the mouse stays held after a press on this object's collider.
        /// With rotation allowed it turns the tool and may advance tutorial steps 144 or 189; with
        /// rotation locked it pans the tool and may advance step 186.
        /// </summary>
        private void OnMouseDrag()
        {
            if (m_isCanRotate)
            {
                // The facing is snapped before this frame's rotation, so the checks below compare
                // the rotated forward against the axis chosen from the previous orientation.
                CheckCurrentDirection();
                float rotX = Input.GetAxis("Mouse X") * SPEED_ROTATE;
                float rotY = Input.GetAxis("Mouse Y") * 2;
                // Both rotations are about world axes, so vertical drag always tilts around world
                // X and horizontal drag spins around world Y, whatever the tool's current
                // orientation.
                transform.Rotate(Vector3.right, rotY, Space.World);
                transform.Rotate(Vector3.up, -rotX, Space.World);

                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.
                    HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 144))
                {
                    List<ToolsInspectionHotSpot> list = HotSpots.FindAll((it) => { return it.IsVisible(m_direction); });
                    if (list.Count != 0)
                    {
                        // A distance of 0.25 between unit vectors is a chord of about 14 degrees,
                        // so the step completes only when the tool faces almost straight along the
                        // snapped axis.
                        if (Vector3.Distance(transform.forward, m_direction) < 0.25f)
                        {
                            ApplicationContainer.Instance.EventHolder.OnCloseStep();
                            ApplicationContainer.Instance.EventHolder.OnDestroyTutorialArrow();

                            // The key is written before the next step is shown, so the HasKey
                            // check above stops this branch from firing again on the next drag
                            // frame.
                            ApplicationContainer.Instance.DataBaseHolder.GameState.
                                SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 144, 1);

                            // Locks rotation and turns on the loupe so the player cannot turn away
                            // while step 145 and the hint play.
                            SetCanRotate(false);
                            var step = 145;
                            Debug.Log("call step " + step);
                            ApplicationContainer.Instance.EventHolder.OnShowTutorial(
                                    new TutorialData()
                                    {
                                        NeedOkBtn = false,
                                        Step = step,
                                        IsHidPanel = true,
                                        Texts = new List<string>()
                                    {
                                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", step))
                                    }
                                    });

                            ApplicationContainer.Instance.ToolsInspectionController.OnHint();
                        }
                    }
                }
                else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.
                    HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 189))
                {
                    // Reached only after step 144 is done; unlike the first branch it skips hot
                    // spots already inspected, so step 189 waits for a visible uninspected one.
                    List<ToolsInspectionHotSpot> list = HotSpots.FindAll(
                        (it) => { return it.IsVisible(m_direction) && !it.IsInspected; });

                    if (list.Count != 0)
                    {
                        if (Vector3.Distance(transform.forward, m_direction) < 0.25f)
                        {
                            ApplicationContainer.Instance.EventHolder.OnCloseStep();

                            ApplicationContainer.Instance.EventHolder.OnDestroyTutorialArrow();
                            ApplicationContainer.Instance.EventHolder.OnDestroyNeonTutorialArrow();

                            ApplicationContainer.Instance.DataBaseHolder.GameState.
                                SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 189, 1);
                            
                            SetCanRotate(false);

                            

                            var step = 189;
                            Debug.Log("call step " + step);
                            ApplicationContainer.Instance.EventHolder.OnShowTutorial(
                                    new TutorialData()
                                    {
                                        NeedOkBtn = false,
                                        Step = step,
                                        IsHidPanel = true,
                                        Texts = new List<string>()
                                    {
                                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", step))
                                    }
                                    });

                            ApplicationContainer.Instance.ToolsInspectionController.OnHint();
                        }
                    }
                }
            }
            else
            {
                // With rotation locked, dragging pans the tool: a mouse-axis value of 1 moves it
                // 0.1 units. For example, x at 2.45 plus 0.1 clamps to 2.5, so the tool stays
                // within ±2.5 horizontally and ±1.5 vertically.
                float offsetX = Input.GetAxis("Mouse X") / 10;
                float offsetY = Input.GetAxis("Mouse Y") / 10;
                transform.position = new Vector3(Mathf.Clamp(transform.position.x + offsetX, -2.5f, 2.5f),
                                                Mathf.Clamp(transform.position.y + offsetY, -1.5f, 1.5f),
                                                transform.position.z);

                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.
                    HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 186))
                {
                    // Step 186 completes when the tool is panned left to x of -2 or less.
                    if (transform.position.x <= -2)
                    {
                        // Uses the second entry, so this path needs at least two hot spots in the
                        // list.
                        m_hotSpots[1].ActivColider();

                        ApplicationContainer.Instance.EventHolder.OnCloseStep();

                        ApplicationContainer.Instance.DataBaseHolder.GameState.
                            SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 186, 1);

                        ApplicationContainer.Instance.EventHolder.OnDestroyNeonTutorialArrow();

                        SetCanRotate(false);

                        var step = 186;
                        Debug.Log("call step " + step);
                        ApplicationContainer.Instance.EventHolder.OnShowTutorial(
                                new TutorialData()
                                {
                                    NeedOkBtn = false,
                                    Step = step,
                                    IsHidPanel = true,
                                    Texts = new List<string>()
                                    {
                                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", step))
                                    }
                                });
                    }
                }
            }
        }

        /// <summary>
        /// Handler for the shared inspected event: it saves a per-name key, hides that hot spot's
        /// comment, then checks whether this tool is now complete.
        /// </summary>
        private void HotSpotInspected(string hotSpotName)
        {
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(hotSpotName + "_inspected", 1);
            ApplicationContainer.Instance.EventHolder.OnSetActiveFindToolComment(hotSpotName, false);
            CheckHotSpotInspection();
        }

        /// <summary>
        /// Stops at the first uninspected hot spot; with an empty list nothing returns early, so
        /// the tool is marked complete at once.
        /// </summary>
        private void CheckHotSpotInspection()
        {
            foreach (ToolsInspectionHotSpot hotSpot in HotSpots)
            {
                if (!hotSpot.IsInspected)
                {
                    return;
                }
            }
            m_isAllInspected = true;
            ApplicationContainer.Instance.DataBaseHolder.GameState.
                SetState("TI_" + transform.gameObject.name + "_allInspected", 1);

            ApplicationContainer.Instance.EventHolder.OnAllHotSpotInspected();
        }

        /// <summary>
        /// Runs every frame. It measures the cursor against each visible uninspected hot spot,
        /// keeps the closest, reports progress and may advance tutorial step 147.
        /// </summary>
        private void FindNearestHotSpot()
        {
            if (!m_isAllInspected)
            {
                m_minDist = 100f;
                ToolsInspectionHotSpot minHotSpot = null;

                m_tempHotSpots = HotSpots.FindAll((it) => { return it.IsVisible(m_direction); });

                foreach (ToolsInspectionHotSpot hostSpot in m_tempHotSpots)
                {
                    // A visible but inactive hot spot ends the whole search for this frame, so no
                    // progress is reported until it is active again.
                    if (!hostSpot.gameObject.activeSelf)
                    {
                        return;
                    }
                    if (hostSpot.IsInspected)
                    {
                        continue;
                    }

                    // The world camera projects the screen point, then its z is replaced by the
                    // inspection object's depth so only the x and y offset count.
                    var secondPos = new Vector3(ApplicationContainer.Instance.WorldCamera.ScreenToWorldPoint(Input.mousePosition).x,
                                               ApplicationContainer.Instance.WorldCamera.ScreenToWorldPoint(Input.mousePosition).y,
                                               InspectionObject.transform.position.z);
                    float dist = Vector3.Distance(secondPos, hostSpot.transform.position);
                    if (dist < m_minDist)
                    {
                        m_minDist = dist;
                        minHotSpot = hostSpot;
                    }
                }

                // Either no hot spot is visible or all visible ones are inspected, so the progress
                // line is set to 2.
                if (minHotSpot == null)
                {
                    ApplicationContainer.Instance.EventHolder.OnSetProgressLineTI(2);
                    return;
                }

                // The progress value sent comes from CheckNearestHotSpot, not from m_minDist;
                // m_minDist only gates the tutorial check below.
                CheckNearestHotSpot();

                // Step 147 fires once the cursor is within 3 units of a visible uninspected hot
                // spot, and only if step 146 is recorded and 147 is not.
                if (m_minDist < 3f)
                {
                    if (ApplicationContainer.Instance.DataBaseHolder.GameState.
                    HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 146))
                    {
                        if (!ApplicationContainer.Instance.DataBaseHolder.GameState.
                        HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 147))
                        {
                            ApplicationContainer.Instance.EventHolder.OnCloseStep();

                            ApplicationContainer.Instance.DataBaseHolder.GameState.
                                SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 147, 1);

                            ApplicationContainer.Instance.EventHolder.OnDestroyNeonTutorialArrow();

                            var step = 147;
                            Debug.Log("call step " + step);
                            ApplicationContainer.Instance.EventHolder.OnShowTutorial(
                                    new TutorialData()
                                    {
                                        NeedOkBtn = false,
                                        Step = step,
                                        IsHidPanel = true,
                                        Texts = new List<string>()
                                        {
                                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", step))
                                        }
                                    });
                        }
                    }
                }
            }
            else
            {
                // A fully inspected tool sends the same value 2 every frame.
                ApplicationContainer.Instance.EventHolder.OnSetProgressLineTI(2);
            }

        }

        /// <summary>
        /// Keeps the two flags opposite: locking rotation turns on loupe zoom, and unlocking turns
        /// it off.
        /// </summary>
        private void SetCanRotate(bool active)
        {
            m_isCanRotate = active;
            m_loupeIsActive = !active;
        }

        /// <summary>
        /// Applies the loupe scale when rotation is locked; when unlocked it restores the scale and
        /// position saved in Initialize, which undoes any panning.
        /// </summary>
        public void ToolScale()
        {
            if (!m_isCanRotate)
            {
                transform.localScale = m_toolLoupeZoom;
            }
            else
            {
                transform.localScale = m_defaultToolScale;
                transform.position = m_defaultToolPosition;
            }
        }

        /// <summary>
        /// The search runs before the zoom each frame, and both read flags that drags and events
        /// change.
        /// </summary>
        private void Update()
        {
            FindNearestHotSpot();
            ZoomTool();
        }

        /// <summary>
        /// Picks the world axis closest to transform.forward. Because the test is strict less-than,
        /// an exact tie keeps the earlier axis in the order forward, back, down, up, left, right: a
        /// forward of (0.707, 0, 0.707) is 0.765 from both forward and right, so it stays forward.
        /// </summary>
        public void CheckCurrentDirection()
        {
            float minDist = 1000;

            if (Vector3.Distance(transform.forward, Vector3.forward) < minDist)
            {
                minDist = Vector3.Distance(transform.forward, Vector3.forward);
                m_direction = Vector3.forward;
            }
            if (Vector3.Distance(transform.forward, Vector3.back) < minDist)
            {
                minDist = Vector3.Distance(transform.forward, Vector3.back);
                m_direction = Vector3.back;
            }
            if (Vector3.Distance(transform.forward, Vector3.down) < minDist)
            {
                minDist = Vector3.Distance(transform.forward, Vector3.down);
                m_direction = Vector3.down;
            }
            if (Vector3.Distance(transform.forward, Vector3.up) < minDist)
            {
                minDist = Vector3.Distance(transform.forward, Vector3.up);
                m_direction = Vector3.up;
            }
            if (Vector3.Distance(transform.forward, Vector3.left) < minDist)
            {
                minDist = Vector3.Distance(transform.forward, Vector3.left);
                m_direction = Vector3.left;
            }
            if (Vector3.Distance(transform.forward, Vector3.right) < minDist)
            {
                minDist = Vector3.Distance(transform.forward, Vector3.right);
                m_direction = Vector3.right;
            }
        }

        /// <summary>
        /// Event handler that turns the tool to the given Euler angles at SPEED_ROTATE and calls
        /// done when it arrives.
        /// </summary>
        private void RotateForAnim(Vector3 pos, Action done)
        {
            RotateTo(pos, SPEED_ROTATE, done);
        }

        protected void RotateTo(Vector3 angle, float speed, Action onFinish)
        {
            StartCoroutine(Rotate(angle, speed, onFinish));
        }

        /// <summary>
        /// t grows by deltaTime times speed, and Quaternion.Lerp clamps it at 1: at speed 3 and 60
        /// frames per second it gains 0.05 per frame and reaches the end in about 20 frames. The
        /// loop ends and onFinish runs once the rotation is within 2 degrees of the target, which
        /// can happen before t reaches 1. Overlapping calls start separate coroutines that all
        /// write localRotation.
        /// </summary>
        private IEnumerator Rotate(Vector3 angle, float speed, Action onFinish)
        {
            bool isRotate = true;
            Quaternion startAngle = transform.localRotation;
            var endAngle = Quaternion.Euler(angle);
            var t = 0f;
            while (isRotate)
            {
                t += Time.deltaTime * speed;
                transform.localRotation = Quaternion.Lerp(startAngle, endAngle, t);
                if (Quaternion.Angle(transform.localRotation, endAngle) <= 2.0f)
                {
                    isRotate = false;
                    onFinish?.Invoke();
                }
                yield return null;
            }
        }

        /// <summary>
        /// Works only while rotation is locked; scrolling up jumps to the lens scale and scrolling
        /// down back to the loupe scale, with no steps between.
        /// </summary>
        private void ZoomTool()
        {
            if (m_loupeIsActive)
            {
                if (Input.mouseScrollDelta.y > 0)
                {
                    transform.localScale = m_toolLenseZoom;
                }
                else if (Input.mouseScrollDelta.y < 0)
                {
                    transform.localScale = m_toolLoupeZoom;
                }
            }
        }

        /// <summary>
        /// Scans every hot spot, visible or not, for the smallest MaxMinDinst below 100 and keeps
        /// it in m_nearestHotSpot. The progress event fires each time a new minimum is found, so
        /// one call can send several values, and the last one is the smallest.
        /// </summary>
        private void CheckNearestHotSpot()
        {
            m_minHotSpotDistance = 100;

            foreach (ToolsInspectionHotSpot hotspot in m_hotSpots)
            {
                if (hotspot.MaxMinDinst < m_minHotSpotDistance)
                {
                    m_minHotSpotDistance = hotspot.MaxMinDinst;
                    m_nearestHotSpot = hotspot;
                    ApplicationContainer.Instance.EventHolder.OnSetProgressLineTI(m_minHotSpotDistance);
                }
            }
        }
    }
}
