/*
 * Drives a sprite-based level object. One of the Initialize overloads sets its sprite, element
 * type and usually a 2D collider on the sprite's GameObject, and the rest of the public API starts
 * coroutines that animate it. Mouse press and release run a drag loop that follows the cursor
 * inside clamped screen bounds, but only when the item was initialized as draggable. Movers,
 * rotation, fading and scaling each run as a separate per-frame coroutine, and some keep their
 * handles in fields so they can be stopped later. The flag properties hold state for other code
 * and do nothing here, except IsHinted, which clears itself after a delay.
 */
using Assets.Scripts.System.Application;
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Core.Level
{
    /// <summary>
    /// Base component for items placed on a level; the Initialize overloads, the mouse handlers and
    /// the movers are virtual so subclasses can override them.
    /// </summary>
    public class LevelItem : MonoBehaviour
    {
        /// <summary>
        /// Renderer whose GameObject receives the collider added by Initialize; Move and
        /// SwitchBoxCollider look their collider up on that object.
        /// </summary>
        [SerializeField] public SpriteRenderer m_spriteRenderer;

        /// <summary>
        /// Handle of the Drag coroutine started in OnMouseDown; OnMouseUp stops it when it is set.
        /// </summary>
        protected Coroutine m_dragCorutine;
        /// <summary>
        /// Handles used by StopFade and StopScale; each new FadeOut, FadeIn, FadeInTo or ScaleTo
        /// call overwrites its handle without stopping the coroutine started before.
        /// </summary>
        private Coroutine m_fadeCoroutine;
        private Coroutine m_scaleCoroutine;

        /// <summary>
        /// Offset from the cursor's world point to the item's position at grab time, so dragging
        /// keeps the grab point under the cursor instead of snapping the item's origin to it.
        /// </summary>
        private Vector3 m_offsetMousePos = Vector3.zero;

        protected bool m_isActive;
        private bool m_isActiveByBot;
        private bool m_isActiveByBotCard;
        private bool m_isAvailableForBot;
        private bool m_isAvailableForPlayer = true;
        private bool m_isAvailableForClick = true;
        private bool m_isTargetedByBot;
        private bool m_isHinted;
        private bool m_isBlocked;

        /// <summary>
        /// Inset applied on each side of the screen bounds in Drag; the draggable and two-argument
        /// Initialize overloads set it to zero whatever the inspector holds.
        /// </summary>
        [SerializeField]
        protected Vector2 m_dragNDropMargin;
        /// <summary>
        /// In Drag, m_shapeMaxBorder is subtracted from the left and bottom limits and
        /// m_shapeMinBorder from the right and top limits.
        /// </summary>
        [SerializeField]
        protected Vector2 m_shapeMinBorder;
        [SerializeField]
        protected Vector2 m_shapeMaxBorder;

        #region protected variable
        private float m_width;
        private float m_height;
        protected ElementType m_currentType;
        /// <summary>
        /// Set only by the Initialize overloads that take isDrugble; OnMouseDown starts dragging
        /// only when it is true.
        /// </summary>
        protected bool m_isDruggable;

        /// <summary>
        /// Loop condition of Drag; OnMouseUp clears it.
        /// </summary>
        protected bool m_isMove;

        /// <summary>
        /// Local position captured on every mouse press, whether or not the item is draggable.
        /// </summary>
        protected Vector3 m_startPos = Vector3.zero;

        /// <summary>
        /// m_move belongs to MoveTo, m_moveMatchTree to MoveToMatchThree, and m_moveMatchTreeLocal
        /// to both local match-three movers; starting another mover overwrites the handle.
        /// </summary>
        protected Coroutine m_moveMatchTree;
        protected Coroutine m_moveMatchTreeLocal;
        protected Coroutine m_move;

        /// <summary>
        /// Stays none unless the Initialize overload that takes BoxType without isStaying stores
        /// it.
        /// </summary>
        [SerializeField]
        protected BoxType m_boxType = BoxType.none;
        #endregion

        protected bool m_isMatchItem;
        /// <summary>
        /// Collider added by Initialize; MoveTo and MoveToMatchThree disable it for the trip.
        /// </summary>
        protected Collider2D m_currentCollider;

        public SpriteRenderer SpriteRenderer
        {
            get
            {
                return m_spriteRenderer;
            }
        }

        public float Width
        {
            get
            {
                return m_width;
            }
        }

        public float Height
        {
            get
            {
                return m_height;
            }
        }

        public ElementType CurrentType
        {
            get
            {
                return m_currentType;
            }
        }

        public bool IsActive
        {
            get
            {
                return m_isActive;
            }
            protected set
            {
                m_isActive = value;
            }
        }

        public bool IsActiveByBot { get => m_isActiveByBot; set => m_isActiveByBot = value; }
        public bool IsActiveByBotCard { get => m_isActiveByBotCard; set => m_isActiveByBotCard = value; }
        public bool IsAvailableForPlayer { get => m_isAvailableForPlayer; set => m_isAvailableForPlayer = value; }
        public bool IsAvailableForBot { get => m_isAvailableForBot; set => m_isAvailableForBot = value; }
        public bool IsAvailableForClick { get => m_isAvailableForClick; set => m_isAvailableForClick = value; }
        public bool IsBlocked { get => m_isBlocked; set => m_isBlocked = value; }

        public bool IsTargetedByBot { get => m_isTargetedByBot; set => m_isTargetedByBot = value; }
        /// <summary>
        /// Each assignment of true starts its own 15-second WaitAfterHint, which sets the flag back
        /// to false. After several assignments the first timer to finish clears it, and
        /// deactivating the GameObject stops any pending timers.
        /// </summary>
        public bool IsHinted
        {
            get
            {
                return m_isHinted;
            }
            set
            {
                m_isHinted = value;
                if (value)
                    StartCoroutine(WaitAfterHint(15f));
            }
        }

        public bool IsMatchItem { get => m_isMatchItem; set => m_isMatchItem = value; }

        public BoxType BoxType { get => m_boxType; }

        /// <summary>
        /// Sets the sprite and type, adds a PolygonCollider2D that follows the sprite's shape,
        /// zeroes the drag margin and size, and records whether mouse dragging is allowed. Each
        /// call adds another collider component.
        /// </summary>
        public virtual void Initialize(Sprite sprite, ElementType elementType, bool isDrugble = false)
        {
            if (ApplicationContainer.Instance.AspectRatio < 1.5)
                m_dragNDropMargin = Vector2.zero;
            else
                m_dragNDropMargin = Vector2.zero;

            m_spriteRenderer.sprite = sprite;
            m_currentType = elementType;
            // The collider goes on the renderer's GameObject, which may be a different object from
            // the one this component is on.
            m_currentCollider = m_spriteRenderer.gameObject.AddComponent<PolygonCollider2D>();
            m_width = 0;
            m_height = 0;
            m_isDruggable = isDrugble;
        }

        /// <summary>
        /// Non-draggable setup; a BoxCollider2D added next to a SpriteRenderer is sized by Unity to
        /// the sprite's bounds.
        /// </summary>
        public virtual void Initialize(Sprite sprite, ElementType elementType)
        {
            if (ApplicationContainer.Instance.AspectRatio < 1.5)
                m_dragNDropMargin = Vector2.zero;
            else
                m_dragNDropMargin = Vector2.zero;

            m_spriteRenderer.sprite = sprite;
            m_currentType = elementType;
            m_currentCollider = m_spriteRenderer.gameObject.AddComponent<BoxCollider2D>();
            m_width = 0;
            m_height = 0;
            m_isDruggable = false;
        }

        public void ChangeSprite(Sprite sprite)
        {
            m_spriteRenderer.sprite = sprite;
        }

        /// <summary>
        /// Sets the sprite and adds a BoxCollider2D only; the type, size and drag flag keep their
        /// previous values.
        /// </summary>
        public virtual void Initialize(Sprite sprite)
        {
            m_spriteRenderer.sprite = sprite;
            m_currentCollider = m_spriteRenderer.gameObject.AddComponent<BoxCollider2D>();
        }


        /// <summary>
        /// Applies only the sprite; the type and colour arguments are not used and no collider is
        /// added, so m_currentCollider stays as it was.
        /// </summary>
        public virtual void Initialize(Sprite sprite, PepletsType elementType, Color32 color)
        {
            m_spriteRenderer.sprite = sprite;
        }

        /// <summary>
        /// Forwards to the draggable overload; boxType and isStaying are not stored.
        /// </summary>
        public virtual void Initialize(Sprite sprite, ElementType elementType, BoxType boxType, bool isDrugble = false, bool isStaying = false)
        {
            Initialize(sprite, elementType, isDrugble);
        }

        /// <summary>
        /// Stores boxType before forwarding, so the BoxType property reports it.
        /// </summary>
        public virtual void Initialize(Sprite sprite, ElementType elementType, BoxType boxType, bool isDrugble = false)
        {
            m_boxType = boxType;
            Initialize(sprite, elementType, isDrugble);
        }

        /// <summary>
        /// Sets the sprite and type but adds no collider and changes no colour; MoveTo reads
        /// m_currentCollider without a null check.
        /// </summary>
        public virtual void Initialize(Sprite sprite, ElementType elementType, Color32 color)
        {
            m_spriteRenderer.sprite = sprite;
            m_currentType = elementType;
        }

        public virtual void OnClick()
        {

        }

        /// <summary>
        /// Unity calls this when the mouse is pressed over the collider. A non-draggable item stops
        /// after saving m_startPos; a draggable one plays the pick sound, stores the cursor offset
        /// and starts Drag.
        /// </summary>
        public virtual void OnMouseDown()
        {
            m_startPos = transform.localPosition;
            if (!m_isDruggable)
                return;

            ApplicationContainer.Instance.AudioController.PlaySound("ho/heap_pick");

            m_isMove = true;
            // ScreenToWorldPoint turns the pixel cursor position into world space; z is left out
            // of the offset so the item keeps its depth.
            var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            m_offsetMousePos = new Vector3(transform.localPosition.x - mousePos.x, transform.localPosition.y - mousePos.y, 0.0f);
            m_dragCorutine = StartCoroutine(Drag());
        }

        /// <summary>
        /// Clears m_isMove and stops Drag directly, so the item stays at its last clamped position.
        /// </summary>
        public virtual void OnMouseUp()
        {
            m_isMove = false;

            if (m_dragCorutine != null)
            {
                ApplicationContainer.Instance.AudioController.PlaySound("ho/heap_put");
                StopCoroutine(m_dragCorutine);
            }
        }

        /// <summary>
        /// Turning the collider off keeps the item from being clicked or dragged while it moves;
        /// Move turns the first Collider2D on the renderer's GameObject back on when it arrives.
        /// </summary>
        public virtual void MoveTo(Vector3 endPos, Action onFinish, float moveSpeed, float force)
        {
            m_currentCollider.enabled = false;
            m_move = StartCoroutine(Move(endPos, onFinish, moveSpeed, force));
        }

        /// <summary>
        /// Turns a duration into a constant speed with force 1: for example, 3 units in 0.5 s gives
        /// 6 units per second, so the item arrives after about 0.5 s.
        /// </summary>
        public virtual void MoveTo(Vector3 endPos, Action onFinish, float time)
        {
            m_currentCollider.enabled = false;

            var distance = Vector3.Distance(transform.localPosition, endPos);
            var moveSpeed = distance / time;

            m_move = StartCoroutine(Move(endPos, onFinish, moveSpeed, 1f));
        }

        /// <summary>
        /// Stops MoveTo's coroutine and calls onAction only when one was running; the collider that
        /// MoveTo turned off stays off, and MoveTo's onFinish is not called.
        /// </summary>
        public virtual void StopMove(Action onAction)
        {
            if (m_move != null)
            {
                StopCoroutine(m_move);
                m_move = null;
                onAction?.Invoke();
            }
        }

        /// <summary>
        /// World-space mover; the collider is null-checked here, and MoveMatchThree does not turn
        /// it back on.
        /// </summary>
        public virtual void MoveToMatchThree(Vector3 endPos, Action onGetHalf = null, Action<float> onFinish = null, float moveSpeed = 2, float force = 1)
        {
            if (m_currentCollider != null)
                m_currentCollider.enabled = false;
            m_moveMatchTree = StartCoroutine(MoveMatchThree(endPos, onGetHalf, onFinish, moveSpeed, force));
        }

        /// <summary>
        /// Stops only the coroutine in m_moveMatchTreeLocal, which MoveToMatchThreeLocal or
        /// MoveAndScaleToMatchThreeLocal started; the world-space mover keeps running.
        /// </summary>
        public virtual void StopMoveToMatchThree()
        {
            if (m_moveMatchTreeLocal != null)
            {
                StopCoroutine(m_moveMatchTreeLocal);
                m_moveMatchTreeLocal = null;
            }
        }

        public virtual void MoveToMatchThreeLocal(Vector3 endPos, Action onGetHalf = null, Action<float> onFinish = null, float moveSpeed = 2, float force = 1)
        {
            m_moveMatchTreeLocal = StartCoroutine(MoveMatchThreeLocal(endPos, onGetHalf, onFinish, moveSpeed, force));
        }

        public virtual void MoveAndScaleToMatchThreeLocal(Vector3 endPos, Vector3 endScale, float duration = 1, Action onGetHalf = null, Action onFinish = null)
        {
            m_moveMatchTreeLocal = StartCoroutine(MoveAndScaleSinusLocal(endPos, endScale, duration, onGetHalf, onFinish));
        }

        public void RotateTo(Vector3 angle, float time, Action onFinish = null)
        {
            StartCoroutine(Rotate(angle, time, onFinish));
        }
        /// <summary>
        /// Adds the offset to the current local Euler angles and rotates to the sum, while the
        /// Rotate coroutine reads and writes the world rotation.
        /// </summary>
        public void RotateBy(Vector3 angle, float time, Action onFinish = null)
        {
            var newAngle = transform.localRotation.eulerAngles + angle;
            StartCoroutine(Rotate(newAngle, time, onFinish));
        }
        /// <summary>
        /// With factor 1, Fade raises the alpha until it reaches 1, where it is clamped.
        /// </summary>
        public void FadeOut(float time, Action onFinish = null)
        {
            m_fadeCoroutine = StartCoroutine(Fade(1, time, onFinish, 0f));
        }

        /// <summary>
        /// With factor -1, Fade lowers the alpha until it is at or below 0.
        /// </summary>
        public void FadeIn(float time, Action onFinish = null)
        {
            m_fadeCoroutine = StartCoroutine(Fade(-1, time, onFinish, 0f));
        }

        /// <summary>
        /// Like FadeIn, but stops once alpha reaches coef, for example 0.3 to leave the sprite
        /// partly visible; alpha can end slightly below coef because that side is not clamped.
        /// </summary>
        public void FadeInTo(float time, Action onFinish, float coef)
        {
            m_fadeCoroutine = StartCoroutine(Fade(-1, time, onFinish, coef));
        }

        public void ScaleTo(Vector2 scale, float time, Action onFinish = null)
        {
            m_scaleCoroutine = StartCoroutine(Scale(scale, time, onFinish));
        }

        /// <summary>
        /// A higher sortingOrder draws over lower values within the same sorting layer.
        /// </summary>
        public void SetLayerIndex(int index)
        {
            m_spriteRenderer.sortingOrder = index;
        }

        #region Coroutine
        /// <summary>
        /// Runs once per frame while m_isMove is set: it takes the cursor's world point plus the
        /// grab offset and clamps it to the screen bounds minus the margin and shape borders.
        /// Example: ScrenMinPoint.x of -5, margin.x of 0 and m_shapeMaxBorder.x of 1 give a left
        /// limit of -6. The result is written to localPosition, and z is kept.
        /// </summary>
        IEnumerator Drag()
        {
            while (m_isMove)
            {
                var mousePos = (Vector2)(Camera.main.ScreenToWorldPoint(Input.mousePosition) + m_offsetMousePos);

                float left = ApplicationContainer.Instance.ScrenMinPoint.x + m_dragNDropMargin.x - m_shapeMaxBorder.x;
                float right = ApplicationContainer.Instance.ScrenMaxPoint.x - m_dragNDropMargin.x - m_shapeMinBorder.x;
                float bottom = ApplicationContainer.Instance.ScrenMinPoint.y + m_dragNDropMargin.y - m_shapeMaxBorder.y;
                float top = ApplicationContainer.Instance.ScrenMaxPoint.y - m_dragNDropMargin.y - m_shapeMinBorder.y;

                float X = Mathf.Clamp(mousePos.x, left, right);
                float Y = Mathf.Clamp(mousePos.y, bottom, top);

                var pos = new Vector3(X, Y, transform.localPosition.z);

                transform.localPosition = pos;
                yield return null;
            }
        }

        /// <summary>
        /// Multiplies speed by force each frame before stepping, so a force above 1 speeds up
        /// geometrically: speed 2 with force 1.1 is about 5.2 after ten frames. A force below 1
        /// makes the steps shrink each frame.
        /// </summary>
        IEnumerator Move(Vector3 endPos, Action onFinish, float moveSpeed, float force)
        {
            bool move = true;
            while (move)
            {
                moveSpeed *= force;
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, endPos, Time.deltaTime * moveSpeed);
                // Exact equality is reached because MoveTowards returns endPos itself once the
                // remaining distance fits in one step.
                if (transform.localPosition == endPos)
                {
                    move = false;
                    m_spriteRenderer.GetComponent<Collider2D>().enabled = true;
                    onFinish?.Invoke();
                }
                yield return null;
            }
        }

        /// <summary>
        /// Eases position and scale together along (cos(πx − π) + 1) / 2, where x is the elapsed
        /// fraction of duration: 0 at x = 0, 0.5 at x = 0.5 and 1 at x = 1, slow at both ends.
        /// onGetHalf fires on the first frame at or past half the duration. After the loop only the
        /// position is snapped to the destination, and scale keeps its last eased value.
        /// </summary>
        IEnumerator MoveAndScaleSinusLocal(Vector3 destination, Vector3 targetScale, float duration, Action onGetHalf, Action onFinish)
        {
            Vector3 startPos = transform.localPosition;
            Vector3 startScale = transform.localScale;
            bool haveHalfDist = false;

            float movingTime = 0;
            while (movingTime <= duration)
            {
                movingTime += Time.deltaTime;
                float x = movingTime / duration;
                float position = (Mathf.Cos((x * Mathf.PI) - Mathf.PI) + 1) / 2;

                transform.localPosition = Vector3.Lerp(startPos, destination, position);
                transform.localScale = Vector3.Lerp(startScale, targetScale, position);

                if (!haveHalfDist && position >= 0.5f)
                {
                    haveHalfDist = true;
                    onGetHalf?.Invoke();
                }
                yield return null;
            }
            transform.localPosition = destination;
            onFinish?.Invoke();
        }

        /// <summary>
        /// Multiplies speed by force only while it is below 10, so it stops growing at the first
        /// value of 10 or more: speed 2 with force 2 goes 4, 8, 16 and then stays at 16. onGetHalf
        /// fires once the item is 0.5 world units from its start, not at half the trip, so a trip
        /// shorter than 0.5 never fires it. onFinish receives the final speed.
        /// </summary>
        IEnumerator MoveMatchThree(Vector3 endPos, Action onGetHalf, Action<float> onFinish, float moveSpeed, float force)
        {
            bool move = true;
            bool haveHalfDist = false;
            Vector3 startPos = transform.position;
            while (move)
            {
                if (moveSpeed < 10)
                {
                    moveSpeed *= force;
                }
                transform.position = Vector3.MoveTowards(transform.position, endPos, Time.deltaTime * moveSpeed);

                if (!haveHalfDist)
                {
                    float currentDistance = Vector3.Distance(transform.position, startPos);
                    if (currentDistance >= 0.5f)
                    {
                        haveHalfDist = true;
                        onGetHalf?.Invoke();
                    }

                }

                if (transform.position == endPos)
                {
                    move = false;
                }

                yield return null;
            }

            if (transform.position == endPos)
            {
                move = false;
                onFinish?.Invoke(moveSpeed);
            }
        }

        /// <summary>
        /// Follows the same rules as MoveMatchThree in local coordinates, so the 0.5 threshold is
        /// measured in the parent's space.
        /// </summary>
        IEnumerator MoveMatchThreeLocal(Vector3 endPos, Action onGetHalf, Action<float> onFinish, float moveSpeed, float force)
        {
            bool move = true;
            bool haveHalfDist = false;
            Vector3 startPos = transform.localPosition;
            while (move)
            {
                if (moveSpeed < 10)
                {
                    moveSpeed *= force;
                }
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, endPos, Time.deltaTime * moveSpeed);

                if (!haveHalfDist)
                {
                    float currentDistance = Vector3.Distance(transform.localPosition, startPos);
                    if (currentDistance >= 0.5f)
                    {
                        haveHalfDist = true;
                        onGetHalf?.Invoke();
                    }

                }

                if (transform.localPosition == endPos)
                {
                    move = false;
                }

                yield return null;
            }

            if (transform.localPosition == endPos)
            {
                move = false;
                onFinish?.Invoke(moveSpeed);
            }
        }

        /// <summary>
        /// Speed in degrees per second is the distance between the current and target Euler vectors
        /// divided by time: from (0,0,0) to (0,0,90) over 0.5 s gives 180 degrees per second. Euler
        /// values wrap at 360, so a target just across the wrap gives a large distance and a fast
        /// turn.
        /// </summary>
        IEnumerator Rotate(Vector3 angle, float time, Action onFinish)
        {
            bool isRotate = true;
            float distance = Vector3.Distance(transform.rotation.eulerAngles, angle);
            var step = distance / time;

            while (isRotate)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(angle), step * Time.deltaTime);
                if (transform.rotation == Quaternion.Euler(angle))
                {
                    isRotate = false;
                    onFinish?.Invoke();
                }
                yield return null;
            }
        }

        /// <summary>
        /// The rate is the starting alpha per second of time, or 1/time when alpha starts at 0:
        /// alpha 0.5 with time 2 gives 0.25 per second, so fading down reaches 0 and fading up
        /// reaches 1 after 2 s. The loop ends when alpha is at or below coef or at or above 1, so a
        /// coef above the starting alpha ends it after the first frame.
        /// </summary>
        IEnumerator Fade(int factor, float time, Action onFinish, float coef = 0f)
        {
            var spead = m_spriteRenderer.color.a > 0 ? m_spriteRenderer.color.a / time : 1 / time;
            bool isWork = true;
            while (isWork)
            {
                m_spriteRenderer.color = new Color(m_spriteRenderer.color.r, m_spriteRenderer.color.g, m_spriteRenderer.color.b, m_spriteRenderer.color.a + factor * spead * Time.deltaTime);

                if (m_spriteRenderer.color.a <= coef || m_spriteRenderer.color.a >= 1)
                {
                    isWork = false;

                    if (m_spriteRenderer.color.a > 1)
                        m_spriteRenderer.color = new Color(m_spriteRenderer.color.r, m_spriteRenderer.color.g, m_spriteRenderer.color.b, 1);

                    onFinish?.Invoke();
                }

                yield return null;
            }
        }

        /// <summary>
        /// Moves at constant speed, the 2D distance between the current and target scale divided by
        /// time; z is carried through unchanged, and the loop ends when x and y match the target.
        /// </summary>
        IEnumerator Scale(Vector2 scale, float time, Action onFinish)
        {
            bool isScale = true;
            float distance = Vector2.Distance(transform.localScale, scale);
            var speed = distance / time;

            while (isScale)
            {
                transform.localScale = Vector3.MoveTowards(transform.localScale, new Vector3(scale.x, scale.y, transform.localScale.z), speed * Time.deltaTime);
                if ((Vector2)transform.localScale == scale)
                {
                    isScale = false;
                    onFinish?.Invoke();
                }
                yield return null;
            }
        }

        /// <summary>
        /// Clears the hint through the property, so its setter runs with false and starts no new
        /// timer.
        /// </summary>
        IEnumerator WaitAfterHint(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            IsHinted = false;
        }

        #endregion


        /// <summary>
        /// Stops the latest fade only when item is this instance; the stopped fade's onFinish is
        /// not called.
        /// </summary>
        protected void StopFade(LevelItem item)
        {

            if (item == this && m_fadeCoroutine != null)
            {

                StopCoroutine(m_fadeCoroutine);
                m_fadeCoroutine = null;
            }
        }
        /// <summary>
        /// Same rule as StopFade, for the coroutine stored by ScaleTo.
        /// </summary>
        protected void StopScale(LevelItem item)
        {

            if (item == this && m_scaleCoroutine != null)
            {

                StopCoroutine(m_scaleCoroutine);
                m_scaleCoroutine = null;
            }
        }

        /// <summary>
        /// Switches only a BoxCollider2D on the renderer's GameObject; the PolygonCollider2D added
        /// by the draggable Initialize is not affected, and nothing happens when there is no box
        /// collider.
        /// </summary>
        public void SwitchBoxCollider(bool isOn)
        {
            BoxCollider2D coll = m_spriteRenderer.gameObject.GetComponent<BoxCollider2D>();
            if (coll != null)
            {
                coll.enabled = isOn;
            }
        }
    }
}
