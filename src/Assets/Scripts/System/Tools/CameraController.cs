/*
 * Drives a Unity camera rig by panning, zooming and animated moves, all clamped to a rectangle of
 * allowed centre positions. Initialize subscribes the public and private operations to the shared
 * event holder on ApplicationContainer.Instance and turns input handling on, and OnDestroy removes
 * the same subscriptions. Each frame Update runs HandleMouse only while three flags are all true.
 * An animated MoveTo or ZoomTo clears the local flag until its coroutine ends, so input never
 * overrides the animation. Zoom is kept in m_currentZoom and copied to the camera's orthographic
 * size, and each copy through SetCameraZoom or SetCameraZoomClamped also recomputes the clamp
 * rectangle from that zoom.
 */
using System;
using System.Collections;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// Speed below which the inertia left by a released drag is zeroed instead of applied.
        /// </summary>
        private const float DEATH = 0.001f;
        /// <summary>
        /// Scale from orthographic size to world units used by RecalculateBorder; at 1 the size
        /// itself is the half-height margin.
        /// </summary>
        private const float CAMERASIZE_TO_UNIT = 1f;

        [SerializeField] private Camera m_camera;

        /// <summary>
        /// Authored limits for the visible area. RecalculateBorder shrinks them by the view's half
        /// extents to get m_borderRealMin and m_borderRealMax, the limits for the camera centre.
        /// With the default z of -1000 in both and a zero z delta, MoveTo's z clamp pins the
        /// destination z to -1000.
        /// </summary>
        [SerializeField] private Vector3 m_borderMin = new Vector3(-20f, -10f, -1000);
        [SerializeField] private Vector3 m_borderMax = new Vector3(20f, 10f, -1000);

        /// <summary>
        /// Transform position captured by Initialize. Its z is forced onto the camera after each
        /// pan, and it is the origin for the surface and axis projections.
        /// </summary>
        private Vector3 m_positionNormal = Vector3.zero;
        /// <summary>
        /// Moves shorter than this many world units are skipped, and their callback is invoked at
        /// once.
        /// </summary>
        private readonly float m_minimalMoveDistance = 1f;
        /// <summary>
        /// Screen position of the pointer on the previous frame, used to turn pointer motion into a
        /// pan offset.
        /// </summary>
        private Vector3 m_lastPanPosition = Vector3.zero;
        /// <summary>
        /// Update handles input only when this flag, m_localHandlerActive and
        /// m_handlerActiveTemporary are all true. This one and the temporary one are set through
        /// events; the local one is set by the move and zoom animations.
        /// </summary>
        private bool m_handlerActive;
        private bool m_localHandlerActive;
        private bool m_handlerActiveTemporary;

        /// <summary>
        /// Target orthographic size, clamped to CAMERA_MIN_ZOOM..CAMERA_MAX_ZOOM wherever input or
        /// ZoomTo changes it.
        /// </summary>
        private float m_currentZoom;

        private Coroutine m_touchHandler;
        private Coroutine m_movingHandler;

        /// <summary>
        /// Finger whose movement pans in HandleTouch; other phases or fingers fall through to the
        /// inertia step.
        /// </summary>
        private int m_panFingerId;
        private bool m_wasZoomingLastFrame;
        /// <summary>
        /// Both touch positions from the previous pinch frame, compared with the current ones to
        /// tell spreading from pinching.
        /// </summary>
        private Vector2[] m_lastZoomPositions;

        private Vector3 m_movingStart;
        private Vector3 m_movingDestination;
        /// <summary>
        /// -1 means no move is running; MoveTo checks this to decide whether to stop and merge with
        /// an active move.
        /// </summary>
        private float m_movingTime = -1f;
        private float m_movingDuration = 1f;
        private Action m_movingFinish;

        private float m_zoomStart;
        /// <summary>
        /// -1 once a zoom animation ends; ZoomTo resets it to 0 to start one.
        /// </summary>
        private float m_zoomTime = -1f;
        private float m_zoomDuration = 1f;

        /// <summary>
        /// Last pan step in world units; after the pointer is released it is decayed and reapplied
        /// each frame as inertia.
        /// </summary>
        private Vector3 m_translation;

        /// <summary>
        /// Clamp limits for the camera centre; they stay at zero until RecalculateBorder runs from
        /// SetCameraZoom or SetCameraZoomClamped.
        /// </summary>
        private Vector3 m_borderRealMin = Vector3.zero;
        private Vector3 m_borderRealMax = Vector3.zero;

        /// <summary>
        /// Must run before Update does any work: the three handler flags default to false, so input
        /// stays off until the end of this method. The size is set on the camera only when it is
        /// orthographic, but m_currentZoom takes the default either way.
        /// </summary>
        public void Initialize()
        {
            InitEvent();

            if (m_camera.orthographic)
            {
                m_camera.orthographicSize = ApplicationContainer.Instance.GlobalConst.CAMERA_DEFAULT_ZOOM;
            }

            m_positionNormal = transform.position;
            m_currentZoom = ApplicationContainer.Instance.GlobalConst.CAMERA_DEFAULT_ZOOM;

            m_handlerActive = true;
            m_localHandlerActive = true;
            m_handlerActiveTemporary = true;
        }

        /// <summary>
        /// Routes the shared event holder's camera events to this component; UnInitEvent removes
        /// the same handlers.
        /// </summary>
        private void InitEvent()
        {
            ApplicationContainer.Instance.EventHolder.OnCameraTouchHandlerSetActiveEvent += TouchHandlerSetActive;
            ApplicationContainer.Instance.EventHolder.OnCameraTouchHandlerSetActiveTemporaryEvent +=
                TouchHandlerSetActiveTemporary;
            ApplicationContainer.Instance.EventHolder.OnMultiTouchSetActiveEvent += MultitouchSetActive;
            ApplicationContainer.Instance.EventHolder.OnCameraZoomInEvent += ZoomIn;
            ApplicationContainer.Instance.EventHolder.OnCameraZoomOutEvent += ZoomOut;
            ApplicationContainer.Instance.EventHolder.OnSetCameraZoomClampedEvent += SetCameraZoomClamped;
            ApplicationContainer.Instance.EventHolder.OnSetCameraZoomEvent += SetCameraZoom;
            ApplicationContainer.Instance.EventHolder.OnCameraRestoreDefaultZoomEvent += RestoreDefault;
            ApplicationContainer.Instance.EventHolder.OnCameraMoveToEvent += MoveTo;
            ApplicationContainer.Instance.EventHolder.OnCameraMoveToOnSurfaceEvent += MoveToOnSurface;
            ApplicationContainer.Instance.EventHolder.OnCameraMoveToAlongAxisEvent += MoveToAlongAxis;
            ApplicationContainer.Instance.EventHolder.OnCameraZoomToEvent += ZoomTo;
            ApplicationContainer.Instance.EventHolder.OnSetWorldCameraPositionEvent += SetWorldCameraPosition;
        }

        private void UnInitEvent()
        {
            ApplicationContainer.Instance.EventHolder.OnCameraTouchHandlerSetActiveEvent -= TouchHandlerSetActive;
            ApplicationContainer.Instance.EventHolder.OnCameraTouchHandlerSetActiveTemporaryEvent -=
                TouchHandlerSetActiveTemporary;
            ApplicationContainer.Instance.EventHolder.OnMultiTouchSetActiveEvent -= MultitouchSetActive;
            ApplicationContainer.Instance.EventHolder.OnCameraZoomInEvent -= ZoomIn;
            ApplicationContainer.Instance.EventHolder.OnCameraZoomOutEvent -= ZoomOut;
            ApplicationContainer.Instance.EventHolder.OnSetCameraZoomClampedEvent -= SetCameraZoomClamped;
            ApplicationContainer.Instance.EventHolder.OnSetCameraZoomEvent -= SetCameraZoom;
            ApplicationContainer.Instance.EventHolder.OnCameraRestoreDefaultZoomEvent -= RestoreDefault;
            ApplicationContainer.Instance.EventHolder.OnCameraMoveToEvent -= MoveTo;
            ApplicationContainer.Instance.EventHolder.OnCameraMoveToOnSurfaceEvent -= MoveToOnSurface;
            ApplicationContainer.Instance.EventHolder.OnCameraMoveToAlongAxisEvent -= MoveToAlongAxis;
            ApplicationContainer.Instance.EventHolder.OnCameraZoomToEvent -= ZoomTo;
            ApplicationContainer.Instance.EventHolder.OnSetWorldCameraPositionEvent -= SetWorldCameraPosition;
        }

        public void TouchHandlerSetActive(bool value)
        {
            m_handlerActive = value;
        }

        public void TouchHandlerSetActiveTemporary(bool value)
        {
            m_handlerActiveTemporary = value;
        }

        /// <summary>
        /// Has effect only when the application reports a mobile platform.
        /// </summary>
        public void MultitouchSetActive(bool value)
        {
            if (ApplicationContainer.Instance.IsMobile)
            {
                Input.multiTouchEnabled = value;
            }
        }

        private void LocalTouchHandlerSetActive(bool value)
        {
            m_localHandlerActive = value;
        }

        /// <summary>
        /// Syncs the pan origin to the current pointer so the next pan step starts from zero offset
        /// instead of jumping.
        /// </summary>
        public void StartTouchHandler()
        {
            m_lastPanPosition = Input.mousePosition;
        }

        /// <summary>
        /// Clears the reference after stopping, so a second call does nothing.
        /// </summary>
        public void StopTouchHandler()
        {
            if (m_touchHandler != null)
            {
                StopCoroutine(m_touchHandler);
                m_touchHandler = null;
            }
        }

        /// <summary>
        /// Animates the camera centre to destination over duration seconds along an eased curve,
        /// clamped to the centre limits. While it runs, m_localHandlerActive is false, so Update
        /// skips mouse handling that would otherwise pan and clamp the camera against the
        /// animation.
        /// </summary>
        public void MoveTo(Vector3 destination, float duration, Action onMoveFinish)
        {
            if (Vector3.Distance(transform.position, destination) > m_minimalMoveDistance)
            {
                m_movingStart = transform.position;
                // Each axis is clamped separately. For example, with x limits of -12..12 a
                // destination x of 20 becomes 12. The distance test above uses the unclamped
                // destination.
                m_movingDestination = new Vector3(
                    Mathf.Clamp(destination.x, m_borderRealMin.x, m_borderRealMax.x),
                    Mathf.Clamp(destination.y, m_borderRealMin.y, m_borderRealMax.y),
                    Mathf.Clamp(destination.z, m_borderRealMin.z, m_borderRealMax.z));
                // A move still running gives way to this one; its finish runs when this one ends.
                if (m_movingTime >= 0f)
                {
                    StopCoroutine(m_movingHandler);
                    onMoveFinish = m_movingFinish + onMoveFinish;
                }
                m_movingFinish = onMoveFinish;
                m_movingTime = 0f;
                m_movingDuration = duration;

                LocalTouchHandlerSetActive(false);

                m_movingHandler = StartCoroutine(MoveUpdate(onMoveFinish));
            }
            else
            {
                // Within the minimum distance the camera does not move, but the caller still gets
                // its callback synchronously.
                onMoveFinish?.Invoke();
            }
        }

        /// <summary>
        /// Projects destination onto the plane with the given normal, then offsets it from
        /// m_positionNormal. For example, normal (0,0,1) and destination (3,4,7) give
        /// m_positionNormal + (3,4,0).
        /// </summary>
        public void MoveToOnSurface(Vector3 destination, Vector3 normal, float duration, Action onMoveFinish)
        {
            var destinationProjection = m_positionNormal + Vector3.ProjectOnPlane(destination, normal);
            MoveTo(destinationProjection, duration, onMoveFinish);
        }

        /// <summary>
        /// Keeps only the component of destination along axis, offset from m_positionNormal. For
        /// example, axis (1,0,0) and destination (3,4,7) give m_positionNormal + (3,0,0).
        /// </summary>
        public void MoveToAlongAxis(Vector3 destination, Vector3 axis, float duration, Action onMoveFinish)
        {
            var destinationProjection = m_positionNormal + Vector3.Project(destination, axis);
            MoveTo(destinationProjection, duration, onMoveFinish);
        }

        private void LerpMove()
        {
            m_movingTime += Time.deltaTime;

            var percentage = m_movingTime / m_movingDuration;

            // Cosine ease-in-out: percentage 0 gives (cos(-π)+1)/2 = 0, 0.5 gives 0.5 and 1 gives
            // 1, so the move starts and ends slowly.
            var lerpResult = (Mathf.Cos(percentage * Mathf.PI - Mathf.PI) + 1f) / 2f;

            transform.position = Vector3.Lerp(m_movingStart, m_movingDestination, lerpResult);
        }

        /// <summary>
        /// Steps the move once per frame until elapsed time passes the duration. It then snaps to
        /// the destination, marks the move idle, runs the callback and re-enables input.
        /// </summary>
        private IEnumerator MoveUpdate(Action onMoveFinish)
        {
            while (m_movingTime <= m_movingDuration)
            {
                LerpMove();
                yield return null;
            }

            // The last eased step can fall short of 1, so the exact destination is set here.
            transform.position = m_movingDestination;

            m_movingTime = -1f;

            onMoveFinish?.Invoke();

            LocalTouchHandlerSetActive(true);
        }

        /// <summary>
        /// Same cosine easing as LerpMove, applied to the orthographic size from m_zoomStart toward
        /// m_currentZoom.
        /// </summary>
        private void LerpZoom()
        {
            m_zoomTime += Time.deltaTime;

            var percentage = m_zoomTime / m_zoomDuration;

            var lerpResult = (Mathf.Cos(percentage * Mathf.PI - Mathf.PI) + 1f) / 2f;

            m_camera.orthographicSize = Mathf.Lerp(m_zoomStart, m_currentZoom, lerpResult);
        }

        /// <summary>
        /// Animates the size until elapsed time passes m_zoomDuration, then sets the exact target,
        /// marks the zoom idle, calls back and re-enables input.
        /// </summary>
        private IEnumerator ZoomUpdate(Action onMoveFinish)
        {
            while (m_zoomTime <= m_zoomDuration)
            {
                LerpZoom();
                yield return null;
            }

            m_camera.orthographicSize = m_currentZoom;

            m_zoomTime = -1f;

            onMoveFinish?.Invoke();

            LocalTouchHandlerSetActive(true);
        }

        /// <summary>
        /// Copies m_currentZoom to the camera and recomputes the centre limits for that size;
        /// HandleMouse calls it every frame it runs.
        /// </summary>
        private void SetCameraZoom()
        {
            m_camera.orthographicSize = m_currentZoom;
            RecalculateBorder();
        }

        private void SetCameraZoomClamped(float value)
        {
            m_currentZoom = Mathf.Clamp(value, ApplicationContainer.Instance.GlobalConst.CAMERA_MIN_ZOOM,
                ApplicationContainer.Instance.GlobalConst.CAMERA_MAX_ZOOM);
            m_camera.orthographicSize = m_currentZoom;
            RecalculateBorder();
        }

        /// <summary>
        /// Sets only the camera's size and leaves m_currentZoom and the limits unchanged.
        /// HandleMouse reapplies m_currentZoom each frame it runs, which replaces this size.
        /// </summary>
        private void SetCameraZoom(float value)
        {
            m_camera.orthographicSize = value;
        }

        /// <summary>
        /// A smaller orthographic size shows less of the world, so zooming in subtracts
        /// CAMERA_ZOOM_SPEED; the result is clamped.
        /// </summary>
        private void ZoomIn()
        {
            SetCameraZoomClamped(m_currentZoom - ApplicationContainer.Instance.GlobalConst.CAMERA_ZOOM_SPEED);
        }

        private void ZoomOut()
        {
            SetCameraZoomClamped(m_currentZoom + ApplicationContainer.Instance.GlobalConst.CAMERA_ZOOM_SPEED);
        }

        private void RestoreDefault()
        {
            SetCameraZoomClamped(ApplicationContainer.Instance.GlobalConst.CAMERA_DEFAULT_ZOOM);
        }

        /// <summary>
        /// m_currentZoom takes the clamped target at once, while the camera size is eased toward it
        /// from its current value.
        /// </summary>
        public void ZoomTo(float value, float duration, Action onFinish)
        {
            m_zoomStart = m_camera.orthographicSize;
            m_currentZoom = Mathf.Clamp(value, ApplicationContainer.Instance.GlobalConst.CAMERA_MIN_ZOOM,
                ApplicationContainer.Instance.GlobalConst.CAMERA_MAX_ZOOM);

            m_zoomTime = 0f;

            m_zoomDuration = duration;

            LocalTouchHandlerSetActive(false);

            m_movingHandler = StartCoroutine(ZoomUpdate(onFinish));
        }

        /// <summary>
        /// Shrinks the authored limits by the view's half extents so the view's edge, not just its
        /// centre, stays inside them. Example: zoom 5 and aspect ratio 1.6 give a delta of (8, 5,
        /// 0), so x limits -20..20 become -12..12 and y limits -10..10 become -5..5.
        /// </summary>
        private void RecalculateBorder()
        {
            var borderValue = m_currentZoom * CAMERASIZE_TO_UNIT;
            var borderDelta = new Vector3(borderValue * ApplicationContainer.Instance.AspectRatio, borderValue, 0);

            m_borderRealMin = m_borderMin + borderDelta;
            m_borderRealMax = m_borderMax - borderDelta;
        }

        /// <summary>
        /// True until the first held frame of a press records m_mousePos; HandleMouse resets it on
        /// release.
        /// </summary>
        private bool m_isNewPress = true;
        /// <summary>
        /// Pointer position at the start of the current press, the centre of the drag dead zone in
        /// PanCamera.
        /// </summary>
        private Vector3 m_mousePos = Vector3.zero;

        /// <summary>
        /// Turns pointer motion since the last frame into a camera move. The screen delta is
        /// reversed (last minus new) so the scene follows the pointer, then converted to viewport
        /// fractions and scaled by the pan speeds. It is also scaled by current zoom over default
        /// zoom, so at twice the default size the same drag moves twice as far. Nothing moves until
        /// the pointer is more than 15 pixels from where the press began, but m_lastPanPosition
        /// still updates, so crossing that distance causes no jump.
        /// </summary>
        private void PanCamera(Vector3 newPanPosition)
        {
            var offset = m_camera.ScreenToViewportPoint(m_lastPanPosition - newPanPosition);

            if (Vector3.Distance(m_mousePos, newPanPosition) > 15)
            {
                m_translation = new Vector3(offset.x * ApplicationContainer.Instance.GlobalConst.CAMERA_PAN_SPEED_X,
                    offset.y * ApplicationContainer.Instance.GlobalConst.CAMERA_PAN_SPEED_Y, m_positionNormal.z);
                var newPosition = transform.position + m_translation *
                                  (m_currentZoom / ApplicationContainer.Instance.GlobalConst.CAMERA_DEFAULT_ZOOM);
                transform.position = new Vector3(
                    Mathf.Clamp(newPosition.x, m_borderRealMin.x, m_borderRealMax.x),
                    Mathf.Clamp(newPosition.y, m_borderRealMin.y, m_borderRealMax.y), m_positionNormal.z);
            }

            m_lastPanPosition = newPanPosition;
        }

        /// <summary>
        /// Inertia step used when no drag is active. The last pan step shrinks by rate × deltaTime
        /// each frame (rate 5 at 0.02 s per frame keeps 90%) and is zeroed once its length reaches
        /// DEATH. The clamp and z reset run even when nothing moved, so limits tightened by zooming
        /// pull the camera back inside.
        /// </summary>
        private void PanCamera()
        {
            if (ApplicationContainer.Instance.IsMobile)
            {
                m_translation -= m_translation * ApplicationContainer.Instance.GlobalConst
                                     .CAMERA_DESELERATION_RATE_MOBILE *
                                 Time.deltaTime;
            }
            else
            {
                m_translation -= m_translation * ApplicationContainer.Instance.GlobalConst.CAMERA_DESELERATION_RATE *
                                 Time.deltaTime;
            }

            if (m_translation.magnitude <= DEATH)
            {
                m_translation = Vector3.zero;
            }
            else
            {
                transform.position += m_translation;
            }

            transform.position = new Vector3(
                Mathf.Clamp(transform.position.x, m_borderRealMin.x, m_borderRealMax.x),
                Mathf.Clamp(transform.position.y, m_borderRealMin.y, m_borderRealMax.y), m_positionNormal.z);
        }

        private void Update()
        {
            if (!m_handlerActive)
            {
                return;
            }

            if (!m_localHandlerActive)
            {
                return;
            }

            if (!m_handlerActiveTemporary)
            {
                return;
            }

            HandleMouse();
        }


        /// <summary>
        /// On each frame, wheel up shrinks m_currentZoom by one step and wheel down grows it.
        /// SetCameraZoom then applies the zoom and updates the limits every frame, even without
        /// wheel input. Escape restores the default zoom. Holding the left button pans; releasing
        /// it moves the pan origin to the cursor and lets the last step coast as inertia.
        /// </summary>
        private void HandleMouse()
        {
            if (Input.mouseScrollDelta != Vector2.zero)
            {
                if (Input.mouseScrollDelta.y > 0)
                {
                    m_currentZoom -= ApplicationContainer.Instance.GlobalConst.CAMERA_ZOOM_SPEED;
                }
                else
                {
                    m_currentZoom += ApplicationContainer.Instance.GlobalConst.CAMERA_ZOOM_SPEED;
                }

                m_currentZoom = Mathf.Clamp(m_currentZoom, ApplicationContainer.Instance.GlobalConst.CAMERA_MIN_ZOOM,
                    ApplicationContainer.Instance.GlobalConst.CAMERA_MAX_ZOOM);
            }

            SetCameraZoom();

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                RestoreDefault();
            }

            if (Input.GetMouseButton(0))
            {
                // m_isNewPress latches the press position once per press; it is reset when the button is
                // released.
                if (m_isNewPress)
                {
                    m_mousePos = Input.mousePosition;
                    m_isNewPress = false;
                }

                PanCamera(Input.mousePosition);
            }
            else
            {
                m_isNewPress = true;
                m_lastPanPosition = Input.mousePosition;
                PanCamera();
            }
        }

        /// <summary>
        /// One touch pans while the finger that began it moves, and any other phase or finger
        /// decays inertia. Two touches pinch-zoom, and any other count ends pinch tracking. A pinch
        /// changes the zoom by a fixed CAMERA_ZOOM_SPEED step per frame, whatever the spread, once
        /// the spacing changes by more than 0.01 pixels; spreading the fingers zooms in. The first
        /// two-touch frame only records positions, so comparison starts on the next frame.
        /// </summary>
        private void HandleTouch()
        {
            if (Input.touchCount == 1)
            {
                {
                    m_wasZoomingLastFrame = false;

                    var wasTouch = Input.GetTouch(0);

                    if (wasTouch.phase == TouchPhase.Began)
                    {
                        m_lastPanPosition = wasTouch.position;
                        m_panFingerId = wasTouch.fingerId;
                    }
                    else if (wasTouch.fingerId == m_panFingerId && wasTouch.phase == TouchPhase.Moved)
                    {
                        PanCamera(wasTouch.position);
                    }
                    else
                    {
                        PanCamera();
                    }
                }
            }
            else if (Input.touchCount == 2)
            {
                var currentTouches = new[]
                {
                    Input.GetTouch(0).position,
                    Input.GetTouch(1).position
                };

                if (!m_wasZoomingLastFrame)
                {
                    m_lastZoomPositions = currentTouches;
                    m_wasZoomingLastFrame = true;
                }
                else
                {
                    var currentMagnitude = Vector2.Distance(currentTouches[0], currentTouches[1]);
                    var prevMagnitude = Vector2.Distance(m_lastZoomPositions[0], m_lastZoomPositions[1]);

                    var difference = currentMagnitude - prevMagnitude;

                    if (Mathf.Abs(difference) > 0.01f)
                    {
                        if (difference > 0)
                        {
                            m_currentZoom -= ApplicationContainer.Instance.GlobalConst.CAMERA_ZOOM_SPEED;
                        }
                        else
                        {
                            m_currentZoom += ApplicationContainer.Instance.GlobalConst.CAMERA_ZOOM_SPEED;
                        }
                    }

                    m_currentZoom = Mathf.Clamp(m_currentZoom,
                        ApplicationContainer.Instance.GlobalConst.CAMERA_MIN_ZOOM,
                        ApplicationContainer.Instance.GlobalConst.CAMERA_MAX_ZOOM);
                    SetCameraZoom();

                    m_lastZoomPositions = currentTouches;
                }
            }
            else
            {
                m_wasZoomingLastFrame = false;
            }
        }

        /// <summary>
        /// Unsubscribes from the shared event holder so its events stop calling this destroyed
        /// component, then stops any coroutines still referenced.
        /// </summary>
        private void OnDestroy()
        {
            UnInitEvent();
            if (m_touchHandler != null)
            {
                StopCoroutine(m_touchHandler);
            }

            if (m_movingHandler != null)
            {
                StopCoroutine(m_movingHandler);
            }
        }

        private CameraController GetCameraController() { return this; }

        /// <summary>
        /// Jumps to the given x and y, keeping z, without animation or border clamping; the next
        /// clamp in PanCamera may pull it back inside the limits.
        /// </summary>
        private void SetWorldCameraPosition(Vector2 presetPosition)
        {
            transform.position = new Vector3(presetPosition.x, presetPosition.y, transform.position.z);
        }
    }
}
