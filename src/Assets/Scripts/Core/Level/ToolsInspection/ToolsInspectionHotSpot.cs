/*
 * A clickable inspection point on a tool. A handled click marks it inspected, hides its particle
 * effect, and then either raises the hot-spot-inspected event or saves a "<name>_inspected" flag
 * in game state. Whether a click is handled depends on a loupe flag driven by the rotate-tool
 * event, so Initialize must subscribe before that flag means anything, and OnDestroy unsubscribes.
 * Each handled click also advances a chain of tutorial steps kept in game state, showing at most
 * one step per click. IsVisible decides whether the spot faces a given direction, using a
 * serialized direction list or the world axis nearest its forward vector.
 */
namespace Assets.Scripts.Core.Level.ToolsInspection
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using Assets.Scripts.DataTools;
    using Assets.Scripts.System.Application;
    using UnityEngine;

    public class ToolsInspectionHotSpot : MonoBehaviour
    {
        /// <summary>
        /// Disabled by a handled click, so the spot ignores further clicks until ActivColider turns
        /// it back on.
        /// </summary>
        [SerializeField] private BoxCollider m_boxCollider;
        [SerializeField] private Vector3 m_rotation = Vector3.zero;
        /// <summary>
        /// Must be assigned before a click reaches HotSpotClickAction, which deactivates it.
        /// </summary>
        [SerializeField] private GameObject m_particalsObject;

        /// <summary>
        /// IsVisible uses this list only when it holds at least two entries; a single entry never
        /// makes the spot visible through this path.
        /// </summary>
        [SerializeField] private List<Vector3> m_directVisible;
        /// <summary>
        /// When true, clicks are handled only while m_isLoupeActive is true.
        /// </summary>
        [SerializeField] private bool m_isLoupeSearch;

        private bool m_isInspected;
        /// <summary>
        /// Set by SetCanClicked as the inverse of the rotate-tool event argument. It stays false
        /// until Initialize has subscribed and an event has arrived.
        /// </summary>
        private bool m_isLoupeActive;
        /// <summary>
        /// Starts at 90. CheckCurrentDirection overwrites it whenever Vector3.back is closer to
        /// forward than Vector3.forward is, even if a later axis then wins.
        /// </summary>
        private float m_maxMinDinst = 90;

        public bool IsInspected
        {
            get { return m_isInspected; }
            set { m_isInspected = value; }
        }

        public Vector3 Rotate
        {
            get { return m_rotation; }
        }

        public GameObject ParticalsObject
        {
            get { return m_particalsObject; }
            set { m_particalsObject = value; }
        }

        public float MaxMinDinst
        {
            get { return m_maxMinDinst; }
            set { m_maxMinDinst = value; }
        }

        /// <summary>
        /// Subscribes SetCanClicked to the rotate-tool event so m_isLoupeActive follows it;
        /// OnDestroy removes that subscription.
        /// </summary>
        public void Initialize()
        {
            InitEvent();
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this reads as (listed &amp;&amp; active &amp;&amp;
        /// Count &gt; 1) || nearest axis is back. CheckCurrentDirection runs only when the first
        /// part is false, so only then can it update m_maxMinDinst. For example, with two listed
        /// directions including Vector3.up on an active object, IsVisible(Vector3.up) is true
        /// without checking the axis.
        /// </summary>
        public bool IsVisible(Vector3 direction)
        {
            return (m_directVisible.Contains(direction) && this.gameObject.activeSelf && (m_directVisible.Count > 1) ||
                    (CheckCurrentDirection() == Vector3.back));
        }

        private void OnDestroy()
        {
            UnInitEvent();
        }

        private void InitEvent()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetActiveCanRotateToolEvent += SetCanClicked;
        }

        private void UnInitEvent()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetActiveCanRotateToolEvent -= SetCanClicked;
        }

        /// <summary>
        /// The sound plays on every call, even when the click is then ignored. The two branches
        /// together accept the click when the loupe is active, or when this spot is not a
        /// loupe-search spot. A loupe-search spot with the loupe off only plays the sound.
        /// </summary>
        public void OnClickHotSpot(bool isShowConclusion)
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("TI_SOUND/tool_inspector_particle");
            if (m_isLoupeActive)
            {
                HotSpotClickAction(isShowConclusion);
            }
            else if (!m_isLoupeActive && !m_isLoupeSearch)
            {
                HotSpotClickAction(isShowConclusion);
            }
        }

        /// <summary>
        /// Undoes the collider disabling done by HotSpotClickAction so the spot can be clicked
        /// again.
        /// </summary>
        public void ActivColider()
        {
            m_boxCollider.enabled = true;
        }

        private void HotSpotClickAction(bool isShowConclusion)
        {
            // Turned off first so that repeat clicks cannot re-run this method while the spot is
            // already inspected.
            m_boxCollider.enabled = false;

            m_isInspected = true;
            m_particalsObject.SetActive(false);
            // Only the conclusion path writes the "<name>_inspected" key that
            // ToolsInspectionPreset.Initialize reads on the next load. The other path only raises
            // the event with the GameObject name.
            if (!isShowConclusion)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnHotSpotInspected(this.gameObject.name);
            }
            else
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                    this.gameObject.name + "_inspected", 1);
            }
            // The tutorial branches are tested in order, and only the first matching one runs.
            // Each branch records its step key, so successive clicks show step 185, then 187, then
            // 190, each from its own click.
            if (
                !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                    Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 185))
            {
                // The key is written before the tutorial is shown, so the next click skips this
                // branch and moves to the following one.
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                    Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 185, 1);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyTutorialArrow();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyNeonTutorialArrow();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                var step = 185;
                Debug.Log("call step " + step);

                var tutorialData = new TutorialData
                    {
                        NeedOkBtn = false,
                        Step = step,
                        IsHidPanel = true,
                        Texts = new List<string> { I2.Loc.LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step) }
                    };


                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
                // Raises the comments-panel-close event after 3 seconds through a coroutine on
                // this behaviour. If this GameObject is deactivated or destroyed first, Unity
                // stops the coroutine and the event is not raised.
                SetTimer(
                    3f,
                    () => { Singleton<ApplicationContainer>.Instance.EventHolder.OnTIComentsPanelClose(); });
            }
            else if (
                !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                    Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 187))
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                    Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 187, 1);

                Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyTutorialArrow();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyNeonTutorialArrow();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                var step = 187;
                Debug.Log("call step " + step);

                var tutorialData = new TutorialData
                    {
                        NeedOkBtn = false,
                        Step = step,
                        IsHidPanel = true,
                        Texts = new List<string> { I2.Loc.LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step) }
                    };

                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
                SetTimer(
                    3f,
                    () => { Singleton<ApplicationContainer>.Instance.EventHolder.OnTIComentsPanelClose(); });
            }
            else if (
                !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                    Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 190))
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                    Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 190, 1);

                Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyTutorialArrow();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyNeonTutorialArrow();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                var step = 190;
                Debug.Log("call step " + step);

                var tutorialData = new TutorialData
                    {
                        NeedOkBtn = false,
                        Step = step,
                        IsHidPanel = true,
                        Texts = new List<string> { I2.Loc.LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step) }
                    };

                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
                SetTimer(
                    3f,
                    () => { Singleton<ApplicationContainer>.Instance.EventHolder.OnTIComentsPanelClose(); });
            }
            else if (
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                    Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 191)
                &&
                !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                    Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 192))
            {
                // Runs only when the key for 191 already exists and the key for 192 does not.
                // Unlike the earlier steps, no timer closes the comments panel afterwards.
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                    Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 192, 1);

                Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyTutorialArrow();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyNeonTutorialArrow();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                var step = 192;
                Debug.Log("call step " + step);

                var tutorialData = new TutorialData
                {
                    NeedOkBtn = false,
                    Step = step,
                    IsHidPanel = true,
                    Texts = new List<string> { I2.Loc.LocalizationManager.GetTranslation("Tutorial/Tutorial_step_" + step) }
                };

                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                    Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 147))
            {
                // Reached once all the earlier step keys are set. It only closes the current step,
                // and only while the key for 147 is missing; otherwise the click ends with no
                // tutorial action.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
            }
        }

        /// <summary>
        /// The event argument is inverted: active == false turns the loupe flag on.
        /// </summary>
        private void SetCanClicked(bool active)
        {
            m_isLoupeActive = !active;
        }

        /// <summary>
        /// Returns the world axis closest to transform.forward among six candidates, or
        /// Vector3.zero when the object is inactive. Because the comparisons use strict &lt;, a tie
        /// keeps the axis tested earlier. For example, forward (0,-0.8,-0.6) is 1.789 from forward,
        /// 0.894 from back and 0.632 from down, so it returns Vector3.down.
        /// </summary>
        private Vector3 CheckCurrentDirection()
        {
            // 1000 exceeds 2, the largest distance between two unit vectors, so the first test
            // always passes and an active object never returns zero.
            var currentDist = 1000f;
            var direction = Vector3.zero;
            if (!this.gameObject.activeSelf)
            {
                return Vector3.zero;
            }
            if (Vector3.Distance(this.transform.forward, Vector3.forward) < currentDist)
            {
                currentDist = Vector3.Distance(this.transform.forward, Vector3.forward);
                direction = Vector3.forward;
            }
            if (Vector3.Distance(this.transform.forward, Vector3.back) < currentDist)
            {
                currentDist = Vector3.Distance(this.transform.forward, Vector3.back);
                direction = Vector3.back;
                // In the example above, this stores 0.894 even though Vector3.down is returned.
                m_maxMinDinst = currentDist;
            }
            if (Vector3.Distance(this.transform.forward, Vector3.down) < currentDist)
            {
                currentDist = Vector3.Distance(this.transform.forward, Vector3.down);
                direction = Vector3.down;
            }
            if (Vector3.Distance(this.transform.forward, Vector3.up) < currentDist)
            {
                currentDist = Vector3.Distance(this.transform.forward, Vector3.up);
                direction = Vector3.up;
            }
            if (Vector3.Distance(this.transform.forward, Vector3.left) < currentDist)
            {
                currentDist = Vector3.Distance(this.transform.forward, Vector3.left);
                direction = Vector3.left;
            }
            if (Vector3.Distance(this.transform.forward, Vector3.right) < currentDist)
            {
                currentDist = Vector3.Distance(this.transform.forward, Vector3.right);
                direction = Vector3.right;
            }

            return direction;
        }

        /// <summary>
        /// Runs done after the given number of seconds via a coroutine tied to this MonoBehaviour.
        /// </summary>
        protected void SetTimer(float time, Action done)
        {
            StartCoroutine(Timer(time, done));
        }

        private IEnumerator Timer(float time, Action done)
        {
            yield return new WaitForSeconds(time);
            // A null callback just ends the wait without error.
            if (done != null)
            {
                done();
            }
        }
    }
}
