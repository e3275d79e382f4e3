/*
 * Drives one person's file card in the fingerprint minigame: tapping it pulls it out of the
 * folder, dragging moves it across the screen, and releasing it hands it to the owning panel for
 * comparison. Initialize must run first, since it stores the panel and the card's home position
 * that both animations aim at. MoveFromFolder sends any other card on the table back, marks this
 * one as the table card and blocks further taps until its animation ends, after which the card
 * becomes draggable. SetStatus locks the card after it has been judged, and MoveToFolder returns
 * it home.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.UI.Tools;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.FingerprintComparisonPanel
{
    public class PersonFingerprintFile : MonoBehaviour, IInitializePotentialDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private CharacterId m_character;
        [SerializeField] private Image m_photo;
        [SerializeField] private Image m_fingerprint;
        [SerializeField] private Image m_comparisonStatus;
        [SerializeField] private Image m_back = null;

        /// <summary>
        /// The owning panel, shared with the other cards; used to swap the table card, check the
        /// animation flag and report drops.
        /// </summary>
        private FingerprintComparisonPanel m_parent;
        private Vector2 m_pointerOffset = Vector2.zero;
        /// <summary>
        /// True only between the end of the pull-out animation and the next MoveToFolder or
        /// SetStatus; drag handlers move the card only while it is set.
        /// </summary>
        private bool m_isDragable;
        /// <summary>
        /// The local position at Initialize, used as the folder home: pulling out ends 50 units
        /// below it and returning ends on it.
        /// </summary>
        private Vector3 m_positionNormal;
        /// <summary>
        /// Set by SetStatus once the card has been judged and cleared only by Initialize, so a
        /// judged card cannot be pulled out again.
        /// </summary>
        private bool m_isLocked;
        private static Action ads;

        public CharacterId Character => m_character;
        public Image Photo => m_photo;
        public Image Fingerprint => m_fingerprint;
        public Image Back { get => m_back; set => m_back = value; }

        #region Lifecycle

        /// <summary>
        /// Resets the card for a new round: not draggable, not locked, status icon hidden, and the
        /// current local position taken as home.
        /// </summary>
        public void Initialize(FingerprintComparisonPanel parent)
        {
            m_parent = parent;
            m_isDragable = false;
            m_isLocked = false;
            m_comparisonStatus.gameObject.SetActive(false);
            m_positionNormal = transform.localPosition;
        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (m_isDragable)
            {
                // Keeps the grab point under the pointer: with the card at (100, 0) and the
                // pointer at (120, 10) in canvas space the offset is (-20, -10), so moving the
                // pointer to (200, 50) puts the card at (180, 40).
                m_pointerOffset = new Vector2(transform.localPosition.x, transform.localPosition.y) -
                    Singleton<ApplicationContainer>.Instance.Utility.VectorMath.ScreenToCanvasPoint(eventData.position);
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("fingerprintComparison/FingerCompare_up");
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (m_isDragable)
            {
                var pt = Singleton<ApplicationContainer>.Instance.Utility.VectorMath.ScreenToCanvasPoint(eventData.position) + m_pointerOffset;
                transform.localPosition = pt;

                // After following the pointer, the world position is clamped to the application's
                // screen bounds so the card cannot be dragged off screen.
                transform.position = new Vector3(
                Mathf.Clamp(transform.position.x, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x),
                Mathf.Clamp(transform.position.y, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.y),
                transform.position.z);
            }
            //убираем стрелку пока драгается
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.
                HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 222))
            {
                // Removes the tutorial arrow on every drag event, even on cards that are not
                // draggable, until step 222 is recorded.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyTutorialArrow();
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Every end of drag is reported; the panel decides by distance to the inspected print
            // whether anything happens.
            m_parent.OnEndFileDrag(this);
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("fingerprintComparison/FingerCompare_down");
        }

        #endregion


        /// <summary>
        /// Stops dragging and animates the card home over 1 s, passing the point 450 units above
        /// it; the final callback puts it first among its siblings so the other cards draw over it.
        /// </summary>
        public void MoveToFolder()
        {
            m_isDragable = false;
            StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusMove(
                transform, transform.localPosition, m_positionNormal + new Vector3(0, 450, 0), m_positionNormal, 1f,
            () => 
            {
            },
            () =>
            {
                transform.SetAsFirstSibling();
            }));

        }

        public void MoveFromFolder()
        {
            m_isDragable = false;
            m_parent.FileAnimationInProgress = true;

            // Only one card may be on the table: a card already out is sent back, and the sound
            // differs between swapping cards and pulling out a single card.
            if (m_parent.m_onTableFile != null)
            {
                m_parent.m_onTableFile.MoveToFolder();
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("fingerprintComparison/FingerCompare_chenge_card");
            }
            else
            {
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("fingerprintComparison/FingerCompare_single_card");
            }

            // Set at once rather than after the animation; FileAnimationInProgress keeps other
            // taps out until then.
            m_parent.m_onTableFile = this;

            StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusMove(
                transform, transform.localPosition, m_positionNormal + new Vector3(0, 450, 0),
                m_positionNormal + new Vector3(0, -50f, 0), 1f,
            () => 
            {
                    //проигряваем тутор шаг 221
                    m_isDragable = true;
                // Dragging is enabled and other cards become tappable only when the pull-out
                // animation reports its end, which also shows tutorial step 221 once and stores
                // its key.
                m_parent.FileAnimationInProgress = false;

                    if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.
                HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 221))
                    {
                        Debug.Log("Tutorial step = " + 221);
                        int step = 221;
                        TutorialData data = new TutorialData()
                        {
                            NeedOkBtn = false,
                            Z = 50f,
                            Step = step,
                            Texts = new List<string>() { I2.Loc.LocalizationManager.GetTranslation($"Tutorial/Tutorial_step_{step}") },
                            IsHidPanel = true
                        };
                        Singleton<ApplicationContainer>.Instance.EventHolder.
                        OnShowTutorial(data);

                        Singleton<ApplicationContainer>.Instance.EventHolder.
                        OnCreateTutorialArrow(new Vector3(270, 60, 0), "isPlayLeft", transform);

                        NeonTutorialArrow arrow = new NeonTutorialArrow();
                        arrow.ArrowIndex = 0;
                        arrow.ArrowLayer = "UI";
                        arrow.ArrowParent = transform.parent;
                        arrow.ArrowPosition = new Vector3(-140, -150, 100);
                        arrow.ArrowScale = new Vector3(100, 100, 1);
                        arrow.ArrowRotation = new Vector3(0, 0, 180);
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCreateNeonTutorialArrow(arrow);

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState
                    (Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 221);
                    }

                   

            },
            () =>
            {
                // Drawn last among its siblings so the card on the table sits over the cards still
                // in the folder.
                transform.SetAsLastSibling();
            }));

        }

        /// <summary>
        /// Shows the given right or wrong icon and locks the card so it can no longer be dragged or
        /// pulled out.
        /// </summary>
        public void SetStatus(Sprite statusSprite)
        {
            m_comparisonStatus.gameObject.SetActive(true);
            m_comparisonStatus.sprite = statusSprite;
            m_isDragable = false;
            m_isLocked = true;
        }

        #region 3D Picking

        /// <summary>
        /// Called from outside the UI event handlers; acts only on a card that is in the folder,
        /// not yet judged, and only while no other card is animating.
        /// </summary>
        public void OnPointerDown()
        {
            if (!m_isDragable && !m_isLocked && !m_parent.FileAnimationInProgress)
            {
                //тутор
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.
                    HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 221))
                {
                    Debug.Log("Tutorial step = " + 221);
                    // While step 221 is unrecorded, file 7 is moved under the folder and its back
                    // and print images under the file itself, then file 7 and the folder front go
                    // last so they draw on top.
                    Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.
                        PersonFiles[7].transform.parent = Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.FileFolder.transform;
                    Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.
                        PersonFiles[7].Back.transform.parent = Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.PersonFiles[7].transform;
                    Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.
                        PersonFiles[7].Fingerprint.transform.parent = Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.PersonFiles[7].transform;

                    Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.
                        PersonFiles[7].transform.SetAsLastSibling();
                    Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.
                        FolderFront.transform.SetAsLastSibling();
                }
                MoveFromFolder();
            }
        }

        #endregion
    }
}
