/*
 * Drives a level item made of two sprite halves that the player, or a bot through an event,
 * selects one at a time. Selecting a half starts a coroutine that bobs it around its current spot:
 * vertically for player clicks, horizontally for bot events. When both halves are selected, the
 * bobs stop and both halves rotate to zero and slide to the item's local origin. They then drop
 * below the screen and the object destroys itself. Initialize must run first: it adds the
 * colliders that the move code toggles and subscribes handlers to the application's event holder,
 * which Destroy removes again; other items' activation, a global deactivate and bomb events reset
 * or scatter the halves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Level.HO
{
    /// <summary>
    /// Parallel fields with the suffix _1 belong to m_sprite_1 and those with _2 to m_sprite_2; a
    /// half counts as selected while its m_isActive flag is true, and it normally has a bob
    /// coroutine running.
    /// </summary>
    public class HO_Halves : LevelItem
    {
        /// <summary>
        /// Both renderers must be assigned in the inspector, because Initialize writes their
        /// sprites and adds a collider and a HalvesPart component to each of their GameObjects.
        /// </summary>
        [SerializeField] private SpriteRenderer m_sprite_1;
        [SerializeField] private SpriteRenderer m_sprite_2;

        /// <summary>
        /// Half-width of a bob: a half activated at y = 1.0 swings between about 0.75 and 1.25, or
        /// around its x for the bot bob.
        /// </summary>
        private float m_offsetOscillation = 0.25f;
        /// <summary>
        /// Bounds are captured when a half is activated and passed by value into the coroutine, so
        /// changing them later does not alter a bob that is already running.
        /// </summary>
        private float m_up_1;
        private float m_down_1;
        private float m_up_2;
        private float m_down_2;
        private float m_right_1;
        private float m_left_1;
        private float m_right_2;
        private float m_left_2;

        /// <summary>
        /// Starting direction and next-bound flags for each bob. The coroutines flip only their own
        /// copies, so these fields keep their initial values and every new bob starts moving in the
        /// positive direction.
        /// </summary>
        private int m_direct_1 = 1;
        private int m_direct_2 = 1;
        private int m_directBot_1 = 1;
        private int m_directBot_2 = 1;

        private bool m_isMoveUp_1 = true;
        private bool m_isMoveUp_2 = true;
        private bool m_isMoveRight_1 = true;
        private bool m_isMoveRight_2 = true;

        /// <summary>
        /// Selection flags; the pair matches when both are true at the end of OnMouseUp or
        /// OnBotClickHalves.
        /// </summary>
        private bool m_isActive_1;
        private bool m_isActive_2;
        /// <summary>
        /// Bob speed in local units per second; with the 0.25 offset, one full 0.5 swing takes
        /// about 0.25 s.
        /// </summary>
        private float m_oscillationSped = 2f;

        /// <summary>
        /// Handles of the running bob coroutines, kept so they can be stopped; null means no bob is
        /// recorded for that half.
        /// </summary>
        private Coroutine m_oscillation_1;
        private Coroutine m_oscillation_2;

        /// <summary>
        /// Set by each half's move-to-origin callback; the final drop starts only once both are
        /// set.
        /// </summary>
        private bool m_isPosition_1;
        private bool m_isPosition_2;
        private bool m_isRotate_2;
        private bool m_isRotate_1;

        private Vector3 m_startPos_1 = Vector3.zero;
        private Vector3 m_startPos_2 = Vector3.zero;

        /// <summary>
        /// Filled by Initialize in the order half 1, half 2, and OnBotClickHalves relies on index 0
        /// and index 1 matching that order.
        /// </summary>
        public List<Transform> spriteTransforms = new List<Transform>();

        /// <summary>
        /// Stays -1 until Initialize stores the pair key.
        /// </summary>
        private int m_keyInPair = -1;
        private bool m_isMoveng = false;

        public int KeyPair {get { return m_keyInPair; } set { m_keyInPair = value; }}
        public bool IsActive_1 { get { return m_isActive_1; } }
        public bool IsActive_2 { get { return m_isActive_2; } }
        
        /// <summary>
        /// Wires the sprites, tags each half with index 1 or 2 through HalvesPart, places and
        /// rotates the halves and subscribes to events. It must run before any click or bot event,
        /// since MoveTo and Move need the PolygonCollider2D added here.
        /// </summary>
        public void Initialize(Sprite sprite_1, Sprite sprite_2, Vector3 pos_1,Vector3 pos_2,
        Vector3 rotate_1,Vector3 rotate_2, int keypair)
        {
            m_keyInPair = keypair;
            
            m_sprite_1.sprite = sprite_1;
            m_sprite_1.gameObject.AddComponent<PolygonCollider2D>();
            m_sprite_1.gameObject.AddComponent<HalvesPart>().Index = 1;
            
            m_sprite_2.sprite = sprite_2;
            m_sprite_2.gameObject.AddComponent<PolygonCollider2D>();
            m_sprite_2.gameObject.AddComponent<HalvesPart>().Index = 2;
            
            m_currentType = ElementType.HoElement;
            
            // Half 1 sits at local z 0 and half 2 at -0.1, so the two overlapping sprites keep
            // distinct depths.
            m_sprite_1.transform.localPosition = new Vector3(pos_1.x, pos_1.y, 0);
            m_sprite_2.transform.localPosition = new Vector3(pos_2.x, pos_2.y, -0.1f);
            

            // This sets world rotation, not local: rotate_1 = (0,0,90) gives half 1 a quarter turn
            // about z whatever the parent's rotation is.
            m_sprite_1.transform.rotation = Quaternion.Euler(rotate_1);
            m_sprite_2.transform.rotation = Quaternion.Euler(rotate_2);
            
            spriteTransforms.Add(m_sprite_1.transform);
            spriteTransforms.Add(m_sprite_2.transform);
            
            InitEvents();
        }

        /// <summary>
        /// Always returns two entries, the world x,y of half 1 then of half 2, with z dropped.
        /// </summary>
        public List<Vector2> GetHintPos()
        {
            List<Vector2> pos = new List<Vector2>();
            pos.Add(new Vector2(m_sprite_1.transform.position.x,m_sprite_1.transform.position.y));
            pos.Add(new Vector2(m_sprite_2.transform.position.x,m_sprite_2.transform.position.y));

            return pos;
        }
        
        
        /// <summary>
        /// Every handler added here is removed by UnInitEvent, which Destroy calls; the two lists
        /// must stay in step, or a destroyed item would keep receiving events.
        /// </summary>
        private void InitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActiveEvent += CheckActiveItem;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAllItemsDeactivateEvent += DeactivateItem;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBombActiveEvent += BombActiva;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent += Destroy;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotClickHalvesEvent += OnBotClickHalves;
        }

        private void UnInitEvent()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActiveEvent -= CheckActiveItem;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAllItemsDeactivateEvent -= DeactivateItem;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBombActiveEvent -= BombActiva;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent -= Destroy;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotClickHalvesEvent -= OnBotClickHalves;
        }
        
        public void OnClick()
        {
        }

        /// <summary>
        /// Random.Range with int arguments excludes the upper bound, so the sound suffix is 1, 2 or
        /// 3.
        /// </summary>
        public void OnMouseDown(int index)
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound(
                "ho/activate_" + UnityEngine.Random.Range(1, 4));
        }
        
        /// <summary>
        /// Any positive index moves the second half, and zero or less moves the first. The target
        /// is a random point between ScrenMinPoint and ScrenMaxPoint that keeps the half's z, and
        /// the half travels there over MoveTo's default one second. The handle is kept in m_move so
        /// BombActiva can stop the move.
        /// </summary>
        public void OnRandomMove(int index,Action onFinish)
        {
            var sprite = index > 0 ? m_sprite_2.transform : m_sprite_1.transform;
            var targetPos = new Vector3(UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x),
            UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.y),
            sprite.localPosition.z);
            m_move = MoveTo(sprite,targetPos,onFinish);
        }
        
        /// <summary>
        /// Player toggle for one half. It does nothing while the item is bot-driven or not
        /// clickable, for example during a bomb scatter. Index 1 means half 1, and any other value
        /// toggles half 2.
        /// </summary>
        public void OnMouseUp(int index)
        {
            if (IsActiveByBot || IsAvailableForClick ==false ) return;
            IsTargetedByBot = false;
            if (index == 1)
            {
                m_isActive_1 = !m_isActive_1;

                if (m_isActive_1)
                {
                    // Bounds come from the current y, so a half stopped mid-swing bobs around
                    // where it stopped: at y = 1.1 it swings between 0.85 and 1.35.
                    m_up_1 = m_sprite_1.transform.localPosition.y + m_offsetOscillation;
                    m_down_1 = m_sprite_1.transform.localPosition.y - m_offsetOscillation;
                    m_startPos_1 = m_sprite_1.transform.localPosition;
                    m_oscillation_1 = StartCoroutine(Oscillation(m_sprite_1.transform, m_up_1, m_down_1, m_direct_1,
                        m_isMoveUp_1));
                }
                else
                {
                    if (m_oscillation_1 != null)
                    {
                        StopCoroutine(m_oscillation_1);
                        m_oscillation_1 = null;
                    }
                }
            }
            else
            {
                m_isActive_2 = !m_isActive_2;

                if (m_isActive_2)
                {
                    m_up_2 = m_sprite_2.transform.localPosition.y + m_offsetOscillation;
                    m_down_2 = m_sprite_2.transform.localPosition.y - m_offsetOscillation;
                    m_startPos_2 = m_sprite_2.transform.localPosition;
                    m_oscillation_2 = StartCoroutine(Oscillation(m_sprite_2.transform, m_up_2, m_down_2, m_direct_2,
                        m_isMoveUp_2));
                }
                else
                {
                    // The handle may already be cleared while m_isActive_2 is still true.
                    if (m_oscillation_2 != null) StopCoroutine(m_oscillation_2);
                    m_oscillation_2 = null;
                }
            }

            // Match. The parent shifts by -20 in z and each half by -5, and the bobs are stopped
            // so they do not fight the moves. Both halves then rotate to zero and move to the
            // parent's local origin over MOVE_AND_ROTATE_DURATION.
            if (m_isActive_1 && m_isActive_2)
            {
                transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y,transform.localPosition.z - 20);
                m_isMatchItem = true;
                IsActive = true;
                if (m_oscillation_1 != null) StopCoroutine(m_oscillation_1);
                if (m_oscillation_2 != null) StopCoroutine(m_oscillation_2);
                m_oscillation_1 = null;
                m_oscillation_2 = null;
                
                RotateTo(m_sprite_1.transform, Vector3.zero, Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION, () => m_isRotate_1 = true);
                m_sprite_1.transform.localPosition = new Vector3(m_sprite_1.transform.localPosition.x,m_sprite_1.transform.localPosition.y,m_sprite_1.transform.localPosition.z - 5);
                // Whichever half arrives second finds both position flags set, so only that
                // callback starts dropping both halves to ScrenMinPoint.y - 3; each drop calls
                // Destroy when it ends.
                MoveTo(m_sprite_1.transform, new Vector3(0f, 0f, m_sprite_1.transform.localPosition.z), () =>
                {
                    m_isPosition_1 = true;
                    if (m_isPosition_1 && m_isPosition_2)
                    {
                        m_isMoveng = true;
                        MoveTo(m_sprite_1.transform,
                            new Vector3(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3,
                                m_sprite_1.transform.localPosition.z), () => { Destroy(); },Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                        
                        MoveTo(m_sprite_2.transform,
                            new Vector3(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3,
                                m_sprite_2.transform.localPosition.z), () => { Destroy(); },Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                    }
                },Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                
                RotateTo(m_sprite_2.transform, Vector3.zero, Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION, () => m_isRotate_2 = true);
                m_sprite_2.transform.localPosition = new Vector3(m_sprite_2.transform.localPosition.x,m_sprite_2.transform.localPosition.y,m_sprite_2.transform.localPosition.z - 5);
                MoveTo(m_sprite_2.transform, new Vector3(0f, 0f, m_sprite_2.transform.localPosition.z), () =>
                {
                    m_isPosition_2 = true;
                    if (m_isPosition_1 && m_isPosition_2)
                    {
                        m_isMoveng = true;
                        MoveTo(m_sprite_1.transform,
                            new Vector3(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3,
                                m_sprite_1.transform.localPosition.z), () => { Destroy(); },Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                        
                        MoveTo(m_sprite_2.transform,
                            new Vector3(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3,
                                m_sprite_2.transform.localPosition.z), () => { Destroy(); },Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                    }
                },Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
            }

            // Raised on every toggle, match or not. Other items react in their CheckActiveItem,
            // and this item ignores its own event there.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActive(this);
        }

        /// <summary>
        /// Handler for the all-deactivate event: it clears the flags and stops the bobs where the
        /// halves are, without moving them back to m_startPos.
        /// </summary>
        private void DeactivateItem()
        {
            IsActive = false;
            IsActiveByBot = false;
            IsActiveByBotCard = false;
            m_isActive_1 = false;
            m_isActive_2 = false;

            if (m_oscillation_1!=null)
            {
                StopCoroutine(m_oscillation_1);
                m_oscillation_1 = null;
            }

            if (m_oscillation_2!=null)
            {
                StopCoroutine(m_oscillation_2);
                m_oscillation_2 = null;
            }
        }

        /// <summary>
        /// Bot counterpart of OnMouseUp. Only a half whose world position equals the event
        /// position, by Unity's approximate Vector3 equality, reacts. It bobs along x instead of y,
        /// and OnMouseUp's bot and clickable checks are not applied here.
        /// </summary>
        private void OnBotClickHalves(Vector3 position)
        {
            int index;
            if (spriteTransforms[0].position == position)
            {
                index = 1;
            }else if (spriteTransforms[1].position == position)
            {
                index = 2;
            }else
                return;
            if (index == 1)
            {
                m_isActive_1 = !m_isActive_1;

                if (m_isActive_1)
                {
                    m_right_1 = m_sprite_1.transform.localPosition.x + m_offsetOscillation;
                    m_left_1 = m_sprite_1.transform.localPosition.x - m_offsetOscillation;
                    m_startPos_1 = m_sprite_1.transform.localPosition;
                    m_oscillation_1 = StartCoroutine(OscillationBot(m_sprite_1.transform, m_right_1, m_left_1, m_directBot_1,
                        m_isMoveRight_1));
                }
                else
                {
                    if (m_oscillation_1 != null)
                    {
                        StopCoroutine(m_oscillation_1);
                        m_oscillation_1 = null;
                    }
                }
            }
            else
            {
                m_isActive_2 = !m_isActive_2;

                if (m_isActive_2)
                {
                    m_right_2 = m_sprite_2.transform.localPosition.x + m_offsetOscillation;
                    m_left_2 = m_sprite_2.transform.localPosition.x - m_offsetOscillation;
                    m_startPos_2 = m_sprite_2.transform.localPosition;
                    m_oscillation_2 = StartCoroutine(OscillationBot(m_sprite_2.transform, m_right_2, m_left_2,
                        m_directBot_2, m_isMoveRight_2));
                }
                else
                {
                    if (m_oscillation_2 != null) StopCoroutine(m_oscillation_2);
                    m_oscillation_2 = null;
                }
            }

            // Same match sequence as OnMouseUp, except that it writes m_isActive directly instead
            // of going through the IsActive property.
            if (m_isActive_1 && m_isActive_2)
            {
                m_isMatchItem = true;
                transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y,transform.localPosition.z - 20);
                m_isActive = true;
                if (m_oscillation_1!=null)
                {
                    
                    StopCoroutine(m_oscillation_1);
                    m_oscillation_1 = null;
                }

                if (m_oscillation_2!=null)
                {
                    StopCoroutine(m_oscillation_2);
                    m_oscillation_2 = null;
                }

                RotateTo(m_sprite_1.transform, Vector3.zero,
                    Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION, () => { m_isRotate_1 = true; });
                m_sprite_1.transform.localPosition = new Vector3(m_sprite_1.transform.localPosition.x,m_sprite_1.transform.localPosition.y,m_sprite_1.transform.localPosition.z - 5);
                MoveTo(m_sprite_1.transform, new Vector3(0f, 0f, m_sprite_1.transform.localPosition.z), () =>
                    {
                        m_isPosition_1 = true;
                        if (m_isPosition_1 && m_isPosition_2)
                        {
                            m_isMoveng = true;
                            MoveTo(m_sprite_1.transform,
                                new Vector3(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3,
                                    m_sprite_1.transform.localPosition.z), () => { Destroy(); },Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);

                            MoveTo(m_sprite_2.transform,
                                new Vector3(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3,
                                    m_sprite_2.transform.localPosition.z), () => { Destroy(); },Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                        }
                    }, Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);

                RotateTo(m_sprite_2.transform, Vector3.zero,
                    Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION, () => { m_isRotate_2 = true; });
                m_sprite_2.transform.localPosition = new Vector3(m_sprite_2.transform.localPosition.x,m_sprite_2.transform.localPosition.y,m_sprite_2.transform.localPosition.z - 5);
                MoveTo(m_sprite_2.transform, new Vector3(0f, 0f, m_sprite_2.transform.localPosition.z), () =>
                    {
                        m_isPosition_2 = true;
                        if (m_isPosition_1 && m_isPosition_2)
                        {
                            m_isMoveng = true;
                            MoveTo(m_sprite_1.transform,
                                new Vector3(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3,
                                    m_sprite_1.transform.localPosition.z), () => { Destroy(); },Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);

                            MoveTo(m_sprite_2.transform,
                                new Vector3(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3,
                                    m_sprite_2.transform.localPosition.z), () => { Destroy(); },Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                        }
                    }, Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
            }


            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActive(this);
        }

        /// <summary>
        /// The collider is disabled for the trip and Move re-enables it on arrival, so the
        /// transform must carry a PolygonCollider2D or GetComponent returns null and this throws.
        /// Speed is distance over time so the trip lasts about time seconds: a distance of 4 with
        /// time 0.5 gives 8 units per second.
        /// </summary>
        private Coroutine MoveTo(Transform obj,
            Vector3 endPos, Action onFinish = null, float time = 1f)
        {
            obj.GetComponent<PolygonCollider2D>().enabled = false;

            var distance = Vector3.Distance(obj.transform.localPosition, endPos);
            var moveSped = distance / time;
            return StartCoroutine(Move(obj, endPos,onFinish,moveSped));
        }

        private void RotateTo(Transform obj, Vector3 angle,float time,Action onFinish = null)
        {
            StartCoroutine(Rotate(obj,angle,time,onFinish));
        }

        /// <summary>
        /// Passes factor -1, so the sprite's alpha falls to zero, and onFinish runs on the frame it
        /// gets there.
        /// </summary>
        public void FadeIn(SpriteRenderer sprite,float time,Action onFinish)
        {
            StartCoroutine(Fade(sprite, -1, time, onFinish));
        }
        
        /// <summary>
        /// StartCoroutine runs this up to the first yield at once, so a zero-distance move finishes
        /// and calls onFinish before MoveTo returns. force multiplies the speed every frame, and at
        /// the default of 1 the speed stays constant.
        /// </summary>
        private IEnumerator Move(Transform obj,
            Vector3 endPos, Action onFinish,float moveSped, float force = 1f)
        {
            var move = true;

            while (move)
            {
                moveSped *= force;
                obj.localPosition = Vector3.MoveTowards(obj.localPosition,
                    endPos, Time.deltaTime * moveSped);

                if (obj.localPosition == endPos)
                {
                    move = false;
                    obj.GetComponent<PolygonCollider2D>().enabled = true;
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Speed is the distance between Euler angle vectors divided by time, but RotateTowards
        /// takes the shortest turn. From (0,0,350) to zero with time 1, the step is 350 degrees per
        /// second while the turn is only 10 degrees, so the rotation ends in about 0.03 s.
        /// </summary>
        private IEnumerator Rotate(Transform obj, Vector3 angle, float time, Action onFinish)
        {
            var isRotate = true;
            var distance = Vector3.Distance(obj.rotation.eulerAngles, angle);
            var step = distance / time;
            while (isRotate)
            {
                obj.rotation = Quaternion.RotateTowards(obj.rotation, Quaternion.Euler(angle),
                    step * Time.deltaTime);

                if (obj.rotation == Quaternion.Euler(angle))
                {
                    isRotate = false;
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }

                yield return null;
            }
        }
        
        /// <summary>
        /// Bobs along y until stopped. ismove records which bound to test next, so a half that
        /// overshoots to 1.27 flips once and is not flipped again on later frames while it is still
        /// above 1.25.
        /// </summary>
        private IEnumerator Oscillation(Transform objTransform, float up, float down, int direct, bool ismove)
        {
            while (true)
            {
                if (objTransform.localPosition.y > up && ismove)
                {
                    direct *= -1;
                    ismove = false;
                }

                if (objTransform.localPosition.y < down && !ismove)
                {
                    direct *= -1;
                    ismove = true;
                }

                objTransform.localPosition = new Vector3(objTransform.localPosition.x,
                    objTransform.localPosition.y + direct * Time.deltaTime * m_oscillationSped, objTransform.localPosition.z);

                yield return null;
            }
        }

        /// <summary>
        /// Same scheme as Oscillation, but along x between left and right.
        /// </summary>
        private IEnumerator OscillationBot(Transform objTransform, float right, float left, int direct, bool ismove)
        {
            while (true)
            {
                if (objTransform.localPosition.x > right && ismove)
                {
                    direct *= -1;
                    ismove = false;
                }

                if (objTransform.localPosition.x < left && !ismove)
                {
                    direct *= -1;
                    ismove = true;
                }

                objTransform.localPosition = new Vector3(objTransform.localPosition.x + direct * Time.deltaTime * m_oscillationSped,objTransform.localPosition.y,
                    objTransform.localPosition.z);

                yield return null;
            }
        }

        /// <summary>
        /// When another item activates and neither item is bot-driven, both halves of this item
        /// lose their selection and stop bobbing; IsActive is left unchanged.
        /// </summary>
        private void CheckActiveItem(LevelItem item)
        {
            if (item == this)
                return;
            
            if (m_isActive_1 && item.IsActiveByBot == false && IsActiveByBot == false)
            {
                if (m_oscillation_1 != null)
                {
                    StopCoroutine(m_oscillation_1);
                }

                m_isActive_1 = false;
                m_oscillation_1 = null;
            }

            if (m_isActive_2 && item.IsActiveByBot == false && IsActiveByBot == false)
            {
                if (m_oscillation_2 != null)
                {
                    StopCoroutine(m_oscillation_2);
                }

                m_isActive_2 = false;
                m_oscillation_2 = null;
            }
        }

        /// <summary>
        /// Moves alpha by factor times speed each frame until alpha leaves the range (0,1). Speed
        /// is current alpha over time: alpha 0.8 and time 2 give 0.4 per second, so with factor -1
        /// alpha reaches 0 after 2 s. At alpha 0 the speed is 1/time, and with factor -1 the fade
        /// stops on its first frame.
        /// </summary>
        private IEnumerator Fade(SpriteRenderer sprite, int factor, float time, Action onFinish)
        {
            var spead = sprite.color.a > 0 ? sprite.color.a / time : 1 / time;
            var isWork = true;

            while (isWork)
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b,
                    sprite.color.a + factor * spead * Time.deltaTime);

                if (sprite.color.a <= 0 || sprite.color.a >= 1)
                {
                    isWork = false;
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }

                yield return null;
            }
        }
        
        /// <summary>
        /// Unsubscribes before destroying, so events raised afterwards do not reach this object.
        /// </summary>
        private void Destroy()
        {
            UnInitEvent();
            if (gameObject != null)
            {
                DestroyObject(gameObject);
            }
        }

        /// <summary>
        /// Reacts to another item's bomb: this item stops bobbing and becomes unclickable.
        /// Unmatched halves stop any random move, fly to the bomb item's local x,y at this item's
        /// z, then each flies on to a random screen point. Half 2's arrival at its random point
        /// reports OnBombDone and makes the item clickable again.
        /// </summary>
        private void BombActiva(LevelItem item)
        {
            if(item == this || item == null)
                return;
            IsAvailableForClick = false;

            if (item == null)
            {
                Debug.Log("Item null");
            }

            if (this == null)
            {
                Debug.Log("This Null");
            }
            
            if (m_oscillation_1 != null)
            {
                StopCoroutine(m_oscillation_1);
                m_oscillation_1 = null;
            }

            if (m_oscillation_2 != null)
            {
                StopCoroutine(m_oscillation_2);
                m_oscillation_2 = null;
            }

            // A matched pair is already on its way to its exit, so its halves are left on that
            // path.
            if (m_isMatchItem)
                return;
            
            if(m_move != null) StopCoroutine(m_move);
            
            MoveTo(m_sprite_1.transform,new Vector3(item.transform.localPosition.x,item.transform.localPosition.y,transform.localPosition.z),
                () =>
                {
                    var targetPos = new Vector3( UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x),
                        UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.y), transform.localPosition.z);
                    MoveTo(m_sprite_1.transform,targetPos,() =>
                    {
                    }, Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                }, Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
            
            
            
            MoveTo(m_sprite_2.transform,new Vector3(item.transform.localPosition.x,item.transform.localPosition.y,transform.localPosition.z),
                () =>
                {
                    var targetPos = new Vector3( UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x),
                        UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.y), transform.localPosition.z);
                    MoveTo(m_sprite_2.transform,targetPos,() =>
                    {
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnBombDone();
                        IsAvailableForClick = true;
                    }, Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                }, Singleton<ApplicationContainer>.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
        }
    }
}
