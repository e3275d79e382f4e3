/*
 * A hidden-object level item that reacts to player clicks, bot clicks and global events raised
 * through the shared event holder. A press branches by element type: a crystal flies to the hint
 * button and is destroyed, a bomb raises a bomb event that scatters every other element, a matched
 * staying item jumps to a random screen spot, and anything else is handed to the base class.
 * Releasing an ordinary item toggles a bobbing coroutine that marks it active, and activating one
 * item stops the others unless they are paired by KeyPair. Any Initialize overload subscribes five
 * handlers in InitEvents, and UnInitEvent removes them from MatchItem, DestroySelf and OnDestroy.
 * MatchItem and MatchCardItem animate a found item to its target and then destroy it.
 */
using Assets.Scripts.System.Application;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.HO
{
    public class HO_Element : LevelItem
    {
        [SerializeField] private GameObject m_magicAnimationObject;

        #region VARIABLES
        /// <summary>
        /// Sign of the vertical bobbing step, with +1 for up and -1 for down. Oscillation flips it
        /// at each bound. It is not reset between activations, so a new bobbing run continues in
        /// the last direction used.
        /// </summary>
        private int m_direct = 1;
        private int m_directBot = 1;
        /// <summary>
        /// Tells Oscillation which bound it is heading for, so the sign flips only once per
        /// crossing even while the item is still past the bound on the next frames. The matching
        /// horizontal flag works the same way for BotOscillation.
        /// </summary>
        private bool m_isMoveUp = true;
        private bool m_isMoveRight = true;

        /// <summary>
        /// The up and down bounds are taken from the position when the player activates the item,
        /// and the left and right bounds from the position when the bot does. For example, y = 2
        /// gives a band from 1.85 to 2.15.
        /// </summary>
        private float m_up;
        private float m_down;
        private float m_right;
        private float m_left;

        /// <summary>
        /// Half the bobbing band in local units. The speed is in units per second, so the first
        /// half-leg of 0.15 takes about 0.14 s and each full 0.3 leg takes about 0.27 s.
        /// </summary>
        private float m_offsetOscillation = 0.15f;
        private float m_oscillationSpeed = 1.1f;

        /// <summary>
        /// Handle of the running bobbing coroutine, either vertical or horizontal. It is shared by
        /// both and is null when neither runs.
        /// </summary>
        private Coroutine m_oscillation;

        /// <summary>
        /// -1 means unpaired. CheckActiveItem treats two elements with the same non-negative key as
        /// a pair that may be active together.
        /// </summary>
        private int m_keyInPair = -1;

        private float m_waitTimeForAssociations = 0.25f;

        /// <summary>
        /// Set only by the five-argument Initialize. A staying item is not removed when matched; it
        /// remains on the field and can then be moved by clicking it.
        /// </summary>
        private bool m_isStaying = false;
        private bool m_isActivForStaying = false;

        /// <summary>
        /// Time.time at which another element's bomb event last reached this bomb. A bomb press is
        /// ignored until the duration has passed, so an event at t = 10 blocks presses until t =
        /// 11.
        /// </summary>
        private float m_bombDeativationTime = 0;
        private float m_bombDeativationDuration = 1f;

        /// <summary>
        /// The z that MatchItem restores for staying items, which is supplied through SetStartZ.
        /// </summary>
        private float m_startZ;

        /// <summary>
        /// Makes a crystal count once, even if it is pressed again while it is still flying to the
        /// hint button.
        /// </summary>
        private bool m_isCristalFound = false;
        #endregion

        #region PUBLIC PARAMS
        public int KeyPair
        {
            get => m_keyInPair;
            set => m_keyInPair = value;
        }
        #endregion

        /// <summary>
        /// The base Initialize does not take the box type, so it is stored here. Each Initialize
        /// overload calls InitEvents, so calling more than one on the same instance subscribes the
        /// handlers again.
        /// </summary>
        public override void Initialize(Sprite sprite, ElementType elementType, BoxType boxType, bool isDrugble = false)
        {
            base.Initialize(sprite, elementType, isDrugble);
            Debug.Log("setting boxtype to " + boxType);
            m_boxType = boxType;
            InitEvents();
        }

        public override void Initialize(Sprite sprite, ElementType elementType, BoxType boxType, bool isDrugble = false, bool isStaying = false)
        {
            base.Initialize(sprite, elementType, isDrugble);
            m_isStaying = isStaying;
            m_boxType = boxType;
            InitEvents();
        }

        /// <summary>
        /// Leaves m_boxType and m_isStaying at their current values.
        /// </summary>
        public override void Initialize(Sprite sprite, ElementType elementType)
        {
            base.Initialize(sprite, elementType);
            InitEvents();
        }

        /// <summary>
        /// Branches are checked in order: crystal, then bomb, then a matched staying item, then the
        /// base behaviour for everything else.
        /// </summary>
        public override void OnMouseDown()
        {
            if(m_currentType == ElementType.Cristal)
            {
                if (m_isCristalFound)
                    return;
                m_isCristalFound = true;

                ApplicationContainer.Instance.AudioController.PlaySound("ho/crystal_find_1");
                ApplicationContainer.Instance.EventHolder.OnCristalFaund();

                // This saved tutorial flag marks whether a crystal has ever been found. The first
                // find closes the tutorial step, reloads the in-game panel and resumes the timer,
                // and then stores the flag so this happens only once.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 12))
                {
                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                    ApplicationContainer.Instance.EventHolder.OnReloadIngamePanel();
                    ApplicationContainer.Instance.EventHolder.OnResumTimer();

                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 12, 1);
                }

                // Moves the crystal 10 units along z past the hint button and raises its layer, so
                // it draws over other items during the 0.5 s shrink-and-fly. The scale and move
                // run together, and DestroySelf follows on arrival.
                transform.position = new Vector3(transform.position.x, transform.position.y, ApplicationContainer.Instance.UIController.HintButtonPosition.z - 10);
                SetLayerIndex(10);
                ScaleTo(Vector3.zero, 0.5f);
                MoveTo(new Vector3(ApplicationContainer.Instance.UIController.HintButtonPosition.x, ApplicationContainer.Instance.UIController.HintButtonPosition.y, transform.localPosition.z),
                    () => { DestroySelf();}, 0.5f);
            }
            else if(m_currentType == ElementType.Bomb)
            {
                // Cooldown check against m_bombDeativationTime, which BombActiva sets whenever
                // another bomb goes off.
                if(Time.time > m_bombDeativationTime + m_bombDeativationDuration)
                {
                    ApplicationContainer.Instance.AudioController.PlaySound("ho/bomb_explode");
                    DestroySelf();
                    // Raised after DestroySelf has unsubscribed this bomb. Unity defers Destroy to
                    // the end of the frame, so the other elements can still read its position in
                    // BombActiva.
                    ApplicationContainer.Instance.EventHolder.OnBombActive(this);
                }
            }

            else if(m_isActivForStaying && m_isStaying && IsAvailableForClick)
            {
                ApplicationContainer.Instance.AudioController.PlaySound("ho/leaves_move_1");
                // Picks a random target inset one unit from each screen edge. The four-argument
                // MoveTo call is not the three-argument override below, so it does not stop
                // m_oscillation itself.
                Vector3 moveTo = new Vector3(UnityEngine.Random.Range(ApplicationContainer.Instance.ScrenMinPoint.x + 1, ApplicationContainer.Instance.ScrenMaxPoint.x - 1),
                    UnityEngine.Random.Range(ApplicationContainer.Instance.ScrenMinPoint.y + 1, ApplicationContainer.Instance.ScrenMaxPoint.y - 1), transform.localPosition.z);
                MoveTo(moveTo, null, 1, 1.3f);
            }
            else
            {
                // Integer Random.Range excludes its upper bound, so one of sounds 1 to 3 is
                // played.
                ApplicationContainer.Instance.AudioController.PlaySound("ho/activate_" + UnityEngine.Random.Range(1, 4));
                base.OnMouseDown();
            }
        }
        private void OnBecameVisible()
        {
           
        }

        private void OnBecameInvisible()
        {
            
        }

        public override void OnMouseUp()
        {
            if (IsAvailableForClick)
            {
                // Crystals and bombs are handled entirely on press, so their release does nothing.
                if (m_currentType == ElementType.Cristal || m_currentType == ElementType.Bomb)
                    return;
                base.OnMouseUp();

                if(!IsActiveByBot && IsAvailableForPlayer)
                {
                    // Counts as a pick only if the item ended within 0.1 units of m_startPos, so a
                    // drag that moved it does not activate it. List elements never bob.
                    if(!IsActive && Vector3.Distance(m_startPos, transform.localPosition) < 0.1f && m_currentType != ElementType.List)
                    {
                        m_up = transform.localPosition.y + m_offsetOscillation;
                        m_down = transform.localPosition.y - m_offsetOscillation;
                        IsActive = true;
                        IsTargetedByBot = false;
                        m_oscillation = StartCoroutine(Oscillation());
                        // Every subscribed element receives this in CheckActiveItem and stops its
                        // own bobbing unless it is paired with this one.
                        ApplicationContainer.Instance.EventHolder.OnItemActive(this);
                    }
                    else if(IsActive && m_oscillation != null)
                    {
                        // A second release on an active item stops the bobbing where it is and
                        // clears IsActive.
                        StopCoroutine(m_oscillation);
                        IsActive = false;
                    }
                }
                // Raised on every release of a clickable non-crystal, non-bomb element, including
                // drags.
                ApplicationContainer.Instance.EventHolder.OnBoxClick(-1);
            }
        }

        /// <summary>
        /// Every subscribed element receives the bot click, but only the targeted one reacts. It
        /// bobs horizontally instead of vertically, using bounds of ±0.15 around its current x.
        /// </summary>
        public void OnBotClick(LevelItem hoElement)
        {
            if (hoElement == this && m_currentType != ElementType.Cristal)
            {
                m_right = transform.localPosition.x + m_offsetOscillation;
                m_left = transform.localPosition.x - m_offsetOscillation;

                IsActive = true;

                m_oscillation = StartCoroutine(BotOscillation());

                ApplicationContainer.Instance.EventHolder.OnItemActive(this);
            }
        }

        /// <summary>
        /// The bobbing coroutine writes localPosition every frame and would fight the move, so it
        /// is stopped and cleared first.
        /// </summary>
        public override void MoveTo(Vector3 endPos, Action onFinish = null, float time = 2.0f)
        {
            if (m_oscillation != null)
            {
                StopCoroutine(m_oscillation);
                m_oscillation = null;
            }

            base.MoveTo(endPos, onFinish, time);
        }

        public void SetStartZ(float startZ) 
        {
            m_startZ = startZ;
        }

        /// <summary>
        /// Has two independent parts. An active non-staying item is pulled forward, unsubscribed
        /// and animated out. A staying item is reset instead and kept. m_isMatchItem is set in both
        /// cases.
        /// </summary>
        public void MatchItem(Vector2 endPosition, Vector2? scaleVector = null, Action onFinish = null)
        {
            m_isMatchItem = true;

            if (IsActive && !m_isStaying)
            {
                // Unsubscribes before the animation, so bomb, deactivate and bot events can no
                // longer redirect or stop the item on its way out.
                UnInitEvent();
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - 5);
                m_spriteRenderer.sortingOrder = 5;

                RotateTo(Vector3.zero, ApplicationContainer.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);

                if (m_currentType == ElementType.HoElementBig || m_currentType == ElementType.HoElementSmol)
                {
                    ScaleTo(Vector3.one, ApplicationContainer.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                }

                // First leg: the item moves to local point (0, 0.5). Where it goes next depends on
                // the level mode.
                Vector3 endpos = new Vector3(0, 0.5f, transform.localPosition.z);

                if (m_oscillation != null)
                {
                    StopCoroutine(m_oscillation);
                    m_oscillation = null;
                }

                MoveTo(endpos, () => {

                    if (((LevelHO)ApplicationContainer.Instance.LevelController.CurrentLevel).IsSiluet)
                    {
                        // Finds the card silhouette whose key is this sprite. One must exist,
                        // because a missing match yields a default pair whose Value is null.
                        Vector3 targetSiluet = ApplicationContainer.Instance.UIController.SiluetsInCard.Find(it => it.Key == m_spriteRenderer.sprite).Value.position;
                        ScaleTo(new Vector2(0.5f, 0.5f), ApplicationContainer.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                        m_spriteRenderer.sortingOrder = 110;
                        MoveTo(new Vector3(targetSiluet.x, targetSiluet.y, transform.localPosition.z), () => {
                            ApplicationContainer.Instance.EventHolder.OnChangeImageInSiluet(m_spriteRenderer.sprite, false, KeyPair);
                            DestroySelf();
                        }, ApplicationContainer.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                    }
                    else if (((LevelHO)ApplicationContainer.Instance.LevelController.CurrentLevel).IsWord)
                    {
                        // The text before the first space of the sprite name is the localization
                        // key, so a sprite named "cup big" looks up the term "Tools/cup". If the
                        // translation is null, the raw key is used.
                        string itemKey = m_spriteRenderer.sprite.name.Split(' ')[0];
                        string itemName = I2.Loc.LocalizationManager.GetTranslation("Tools/" + itemKey);

                        if(itemName == null)
                        {
                            itemName = itemKey;
                        }

                        // Falls back to the first panel word, so the panel must not be empty. Find
                        // returns a default pair with a null Value when no word matches, which is
                        // why temp is checked.
                        Vector3 target = ApplicationContainer.Instance.UIController.WordsOnPanel[0].Value.position;
                        Transform temp = ApplicationContainer.Instance.UIController.WordsOnPanel.Find(it => it.Key == itemName).Value;

                        if(temp != null)
                        {
                            target = temp.position;
                        }

                        ScaleTo(new Vector2(0.5f, 0.5f), ApplicationContainer.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);

                        m_spriteRenderer.sortingOrder = 110;

                        MoveTo(new Vector3(target.x, target.y, transform.localPosition.z), () => {
                            ApplicationContainer.Instance.EventHolder.OnChangeStringInWords(itemName, false, KeyPair);
                            DestroySelf();
                        }, ApplicationContainer.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                    }
                    else
                    {
                        // In neither mode, the caller's endPosition, optional scale and callback
                        // are used, and the callback runs before the item is destroyed.
                        if (scaleVector != null)
                        {
                            ScaleTo(scaleVector.Value, ApplicationContainer.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                        }

                        MoveTo(new Vector3(endPosition.x, endPosition.y, transform.localPosition.z),
                        () =>
                        {
                            onFinish?.Invoke();
                            DestroySelf();
                        }, ApplicationContainer.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
                    }
                }, ApplicationContainer.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
            }

            // A staying item drops back to layer 0 and its saved z and stops bobbing. It remains
            // active, with m_isActivForStaying enabling the random jump in OnMouseDown.
            if(m_isStaying)
            {
                SetLayerIndex(0);

                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, m_startZ);

                if(m_oscillation != null)
                {
                    StopCoroutine(m_oscillation);
                    m_oscillation = null;
                }

                IsActive = true;
                m_isActivForStaying = true;
            }
        }

        /// <summary>
        /// Pulls the item one unit along z and signals that a card is moving. It then rotates to
        /// match endTransform and moves to its local position, one unit along z. On arrival it
        /// shows the card effect at the target's world position and destroys itself.
        /// </summary>
        public void MatchCardItem(Transform endTransform, bool isTargetCounter = true, bool isTargetPlayerPortrait = true)
        {
            transform.position += new Vector3(0, 0, -1);
            ApplicationContainer.Instance.EventHolder.OnChangeCardMoving(true);

            RotateTo(endTransform.eulerAngles, ApplicationContainer.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
            MoveTo(endTransform.localPosition + new Vector3(0, 0, -1),
                () => {
                    ApplicationContainer.Instance.EventHolder.ShowMagicForCard(endTransform.position, isTargetCounter, isTargetPlayerPortrait);
                    DestroySelf();
                }, ApplicationContainer.Instance.GlobalConst.MOVE_AND_ROTATE_DURATION);
        }

        private IEnumerator WaitForTransformation(float waitTime, Action onFinish)
        {
            yield return new WaitForSeconds(waitTime);
            onFinish?.Invoke();
        }

        /// <summary>
        /// Reading .material gives this renderer its own material instance. Shader.Find returns
        /// null when the named shader is not available at runtime.
        /// </summary>
        public void SetShader(string shaderName)
        {
            m_spriteRenderer.material.shader = Shader.Find(shaderName);
        }

        /// <summary>
        /// Runs until stopped. It yields first, so the first step happens next frame, and then
        /// moves m_direct × deltaTime × 1.1 per frame. At 60 fps a step is about 0.018, so the item
        /// passes a bound by up to one step before turning back.
        /// </summary>
        private IEnumerator Oscillation()
        {
            while (true)
            {
                yield return null;

                if (transform.localPosition.y > m_up && m_isMoveUp)
                {
                    m_direct *= -1;
                    m_isMoveUp = false;
                }

                if (transform.localPosition.y < m_down && !m_isMoveUp)
                {
                    m_direct *= -1;
                    m_isMoveUp = true;
                }

                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + m_direct * Time.deltaTime * m_oscillationSpeed, transform.localPosition.z);

            }
        }

        /// <summary>
        /// The horizontal counterpart of Oscillation, driven by the bot bounds and its own
        /// direction flags.
        /// </summary>
        private IEnumerator BotOscillation()
        {
            while (true)
            {
                yield return null;

                if (transform.localPosition.x > m_right && m_isMoveRight)
                {
                    m_directBot *= -1;
                    m_isMoveRight = false;
                }

                if (transform.localPosition.x < m_left && !m_isMoveRight)
                {
                    m_directBot *= -1;
                    m_isMoveRight = true;
                }

                transform.localPosition = new Vector3(transform.localPosition.x + m_directBot * Time.deltaTime * m_oscillationSpeed, transform.localPosition.y, transform.localPosition.z);

            }
        }

        /// <summary>
        /// Handler for the all-items-deactivate event. It clears the player and both bot activation
        /// flags and stops any bobbing.
        /// </summary>
        public void DeactivateItem()
        {
            IsActive = false;
            IsActiveByBot = false;
            IsActiveByBotCard = false;
            if (m_oscillation != null)
            {
                StopCoroutine(m_oscillation);
                m_oscillation = null;
            }
        }

        /// <summary>
        /// Runs when any item becomes active. Only another HO_Element matters, and the Unity bool
        /// conversion also rejects destroyed ones.
        /// </summary>
        private void CheckActiveItem(LevelItem item)
        {
            if (item != this)
            {
                var other = item as HO_Element;
                if (other)
                {
                    // The pair rule: with KeyPair 3 on both and different types, this item keeps
                    // bobbing. If both share the same non-default type, or this item is blocked,
                    // they are not treated as a pair.
                    if (other.KeyPair >= 0 && other.KeyPair == KeyPair && !IsBlocked
                        && !(m_currentType != default(ElementType) && other.CurrentType == m_currentType))
                    {
                        return;
                    }
                    else
                    {
                        // Only player activations cancel each other. If either item was activated
                        // by the bot or through a card, this one keeps bobbing.
                        if (IsActive && !item.IsActiveByBot && !item.IsActiveByBotCard && !IsActiveByBot && !IsActiveByBotCard)
                        {
                            if (m_oscillation != null)
                            {
                                StopCoroutine(m_oscillation);
                                IsActive = false;
                                m_oscillation = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every element other than the bomb. The element becomes unclickable and flies to
        /// the bomb's position, then to a random point within the level bounds. Each scattered
        /// element raises OnBombDone on arrival, and only non-bombs are made clickable again. Bombs
        /// remain unclickable, but their press branch checks only the cooldown.
        /// </summary>
        private void BombActiva(LevelItem item)
        {
            if (item != this && item != null)
            {
                IsAvailableForClick = false;

                if(m_currentType == ElementType.Bomb)
                {
                    m_bombDeativationTime = Time.time;
                }

                if (IsActive)
                {
                    if (m_oscillation != null)
                    {
                        StopCoroutine(m_oscillation);
                        // Writes the backing field directly rather than the IsActive property.
                        m_isActive = false;
                        m_oscillation = null;
                    }
                }

                if (m_move != null)
                {
                    // Stops the base class's current move so that the scatter move is the only one
                    // driving the position.
                    StopCoroutine(m_move);
                }

                MoveTo(new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, transform.localPosition.z), 
                    () =>
                {
                    Vector3 pos = new Vector3(UnityEngine.Random.Range(ApplicationContainer.Instance.LevelController.CurrentLevel.MinPoint.x, ApplicationContainer.Instance.LevelController.CurrentLevel.MaxPoint.x),
                    UnityEngine.Random.Range(ApplicationContainer.Instance.LevelController.CurrentLevel.MinPoint.y, ApplicationContainer.Instance.LevelController.CurrentLevel.MaxPoint.y), transform.localPosition.z);

                    MoveTo(pos, () => { ApplicationContainer.Instance.EventHolder.OnBombDone();
                        if (m_currentType != ElementType.Bomb)
                        {
                            IsAvailableForClick = true;
                        }
                    }, 3, 1.5f);

                }, 3, 1.5f);
            }

          
        }

        #region EVENTS
        private void InitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnItemActiveEvent += CheckActiveItem;
            ApplicationContainer.Instance.EventHolder.OnAllItemsDeactivateEvent += DeactivateItem;
            ApplicationContainer.Instance.EventHolder.OnBombActiveEvent += BombActiva;
            ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent += DestroySelf;
            ApplicationContainer.Instance.EventHolder.OnBotClickEvent += OnBotClick;
        }

        /// <summary>
        /// Removing a handler that is not subscribed does nothing, so repeated calls from
        /// MatchItem, DestroySelf and OnDestroy do not fail.
        /// </summary>
        private void UnInitEvent()
        {
            ApplicationContainer.Instance.EventHolder.OnItemActiveEvent -= CheckActiveItem;
            ApplicationContainer.Instance.EventHolder.OnAllItemsDeactivateEvent -= DeactivateItem;
            ApplicationContainer.Instance.EventHolder.OnBombActiveEvent -= BombActiva;
            ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent -= DestroySelf;
            ApplicationContainer.Instance.EventHolder.OnBotClickEvent -= OnBotClick;
        }

        /// <summary>
        /// Unity defers Destroy to the end of the frame, so callers can still use this object for
        /// the rest of the frame.
        /// </summary>
        public void DestroySelf()
        {
            UnInitEvent();
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            // Also unsubscribes when the object is destroyed by other means, so the event holder
            // keeps no handlers of a destroyed element.
            UnInitEvent();
        }
        #endregion
    }
}
