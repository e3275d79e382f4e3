/*
 * Controls one match-three piece on the board: it handles clicks and hovering, selects pieces,
 * runs the hammer erase and animates swaps with a neighbouring piece. Initialize subscribes the
 * piece to shared events on the ApplicationContainer singleton's EventHolder, so every live piece
 * receives each OnMatchThreeItemActive broadcast. A click either uses the hammer, when
 * IsReadyForErase is set, or toggles this piece's selection and broadcasts its cell. On that
 * broadcast, a piece that was already selected animates the swap in the Move coroutine, then
 * exchanges cell data in SuperSwap and raises OnSwapCollapse. Tutorial progress is stored as keys
 * in GameState and read from it, and OnDestroy removes the subscriptions added by Initialize.
 */
namespace Assets.Scripts.Core.Level.MatchThree
{
    using Assets.Scripts.System.Application;
    using MorfingSystem.Scripts;
    using global::System.Collections;
    using UnityEngine;

    /// <summary>
    /// Piece behaviour on top of MatchThreeElement, which supplies CurrentCell, IsActive,
    /// IsReadyForErase, ErasePending, IsMouseDown and m_spriteRenderer as they are used below.
    /// </summary>
    public class MatchThreeItem : MatchThreeElement
    {       
        /// <summary>
        /// Stays -1 until Initialize reads the current level. -1 matches none of the level branches
        /// in OnClick or OnActiveItem, so a piece that was never initialized fires no tutorial
        /// step.
        /// </summary>
        private int m_currentLevel = -1;
        /// <summary>
        /// Read in OnActiveItem. A pair of pieces that both hold Item_Can_Move_Diagonal is refused
        /// a swap unless they are orthogonal neighbours.
        /// </summary>
        private ItemHoldType m_chipHoldType;
        /// <summary>
        /// Set only for bomb pieces, just before a swap, from the cell the bomb is about to leave.
        /// Nothing in this class reads it afterwards.
        /// </summary>
        private bool _stayOnCloud;
        /// <summary>
        /// Assigned in the Unity inspector and exposed through the MorphingRenderer property. No
        /// method here uses it.
        /// </summary>
        [SerializeField]
        private MorphingRenderer m_morphingRenderer;
        /// <summary>
        /// Only stored and exposed through IsBalloonMoveEnd. No code in this class sets or tests
        /// it.
        /// </summary>
        private bool _isBalloonMoveEnd;

        /// <summary>
        /// Plain accessor over m_chipHoldType. Whatever sets it decides whether the diagonal rule
        /// in OnActiveItem applies to this piece.
        /// </summary>
        public ItemHoldType ItemHoldType { get => m_chipHoldType; set => m_chipHoldType = value; }
        public MorphingRenderer MorphingRenderer { get => m_morphingRenderer; set => m_morphingRenderer = value; }
        public bool StayOnCloud { get => _stayOnCloud; set => _stayOnCloud = value; }
        public bool IsBalloonMoveEnd { get => _isBalloonMoveEnd; set => _isBalloonMoveEnd = value; }
        
        // initialization
        public override void Initialize(Sprite sprite)
        {
            // Base setup runs first, then the level is cached, and the event handlers are added
            // last, so any handler that fires already sees a real level number.
            base.Initialize(sprite);
            // The level is read only once here. If the level changes without another call to
            // Initialize, the tutorial checks keep using this stored number.
            m_currentLevel = Singleton<ApplicationContainer>.Instance.EventHolder.OnGetCurrentLevel();
            // InitEvents adds handlers with += and has no guard. Calling Initialize twice on the
            // same piece subscribes each handler twice, and OnActiveItem then runs twice per
            // broadcast.
            InitEvents();
        }

        // init events
        void InitEvents()
        {
            // Every initialized piece subscribes here, so one OnMatchThreeItemActive call reaches
            // all of them. Each piece then decides in OnActiveItem whether it takes part in the
            // swap.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemActiveEvent += OnActiveItem;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStopFadeEvent += StopFade;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStopScaleEvent += StopScale;
            // OnDestroyItemEvent is shared by all subscribed pieces, so a single raise destroys
            // every one of them.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent += Destroy;
        }

        // uninit events
        void UnInitEvents()
        {
            // Must remove exactly the four handlers added in InitEvents. Otherwise the event keeps
            // a reference to a destroyed piece and keeps calling it.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemActiveEvent -= OnActiveItem;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStopFadeEvent -= StopFade;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStopScaleEvent -= StopScale;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent -= Destroy;
        }

        #region Actions

        // on item click
        public override void OnClick()
        {
            // Stopped before any early return, so even an ignored click, on a cell piece or a
            // factory cell, halts the potential-match check.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStopCheckForPotentialMatches();
            // Pieces whose own type is M3_Cell, and any piece on a Cell_Factory cell, react to no
            // click at all, neither selection nor hammer.
            if (CurrentCell.CurrentMatchThreeType == MatchThreeElementType.M3_Cell || CurrentCell.CellModel.CellType == TypeOfCell.Cell_Factory)
                return;

            // A pending erase swallows the click before the click sound plays, so the hammer
            // cannot be applied again to the same piece meanwhile.
            if (ErasePending == true)
                return;

            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/klik_po_fishke");

            // Hammer mode. IsReadyForErase takes priority over selection, so a click never selects
            // a piece while the hammer is armed.
            if (IsReadyForErase)
            {
                // The outer if has no braces, so it governs only the nested if. On level 10 the
                // first hammer use sets key TUTORIAL_STEP_NUMBER + 118 to 1 and closes the
                // tutorial step. Later uses find the key and skip the block.
                if (m_currentLevel == 10)
                    if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 118))
                    {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 118, 1);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                    }                

                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/use_hint");
                // Erase mode is turned off before the effect runs, even for Rainbow and Anchor
                // pieces, which get no effect. Each armed hammer is therefore spent by exactly one
                // click.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseDeactivate();
                switch (CurrentMatchThreeType)
                {
                    // Each of the four bomb types detonates in place. OnBombCollaps gets this cell
                    // and no partner cell.
                    case MatchThreeElementType.M3_Bomb_1:
                    case MatchThreeElementType.M3_Bomb_2:
                    case MatchThreeElementType.M3_Bomb_3:
                    case MatchThreeElementType.M3_Bomb_4:
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMoveStart(true);
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnBombCollaps(CurrentCell, null);
                        break;
                    // Rainbow and Anchor pieces only play the hint sound and use up the hammer.
                    // They are not erased.
                    case MatchThreeElementType.M3_Rainbow:
                    case MatchThreeElementType.M3_Anchor:
                        break;
                    default:
                        // Ordinary pieces are erased only on Cell_Full or Cell_Emty cells. Other
                        // cell types still use up the hammer without erasing anything.
                        if (CurrentCell.CellModel.CellType == TypeOfCell.Cell_Full || CurrentCell.CellModel.CellType == TypeOfCell.Cell_Emty)
                        {
                            // Passing Vector3.zero with true is the same call OnMouseExit uses to
                            // hide the hover highlight. It is done before the cell is erased.
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowHammerHighLight(Vector3.zero, true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseCell(CurrentCell);
                        }
                        break;
                }
            }
            else
            {
                // Selection toggle. The first click marks the piece active and enlarges it. A
                // second click on the same piece deselects it.
                if (!IsActive)
                {
                    IsActive = true;
                    // ReScaleItem grows the piece only if it is exactly at the resting scale.
                    // Otherwise it puts it back to the resting scale.
                    ReScaleItem(gameObject);
                    // This broadcast reaches this piece too. In its own OnActiveItem call A_object
                    // equals B_object, so nothing more happens unless its cell is Cell_Emty. In
                    // that case IsActive is cleared again right away while the enlarged scale
                    // stays.
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemActive(CurrentCell);
                }
                else
                {
                    // Clicking a selected piece again unselects it and restores its scale. Only
                    // bombs act further.
                    IsActive = false;
                    ResetScaleForItem(gameObject);
                    switch (CurrentMatchThreeType)
                    {
                        case MatchThreeElementType.M3_Bomb_1:
                        case MatchThreeElementType.M3_Bomb_2:
                        case MatchThreeElementType.M3_Bomb_3:
                        case MatchThreeElementType.M3_Bomb_4:
                            // A bomb clicked twice is detonated through OnSwapCollapse with only
                            // its own cell. The true and false flags match the ones passed after a
                            // normal swap.
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMoveStart(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnSwapCollapse(CurrentCell, null, true, false);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        // on mouse downn
        public override void OnMouseDown()
        {
            // Only forwards to MatchThreeElement. The press state it keeps there is the
            // IsMouseDown that OnMouseEnter reads.
            base.OnMouseDown();
        }

        // on mouseup
        public override void OnMouseUp()
        {
            // Only forwards to the base class, where the press state is presumably cleared for
            // OnMouseEnter.
            base.OnMouseUp();            
        }

        // on mouse enter
        public void OnMouseEnter()
        {
            // Hover in hammer mode moves the highlight to this cell, with z lowered by 8. Factory
            // cells get no highlight, matching OnClick, which ignores them.
            if (IsReadyForErase)
                if (CurrentCell.CellModel.CellType != TypeOfCell.Cell_Factory)
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowHammerHighLight(CurrentCell.transform.localPosition + new Vector3(0, 0, -8), false);

            // Dragging onto this piece with the button held broadcasts this cell as if it were
            // clicked. A piece already selected then swaps with it through OnActiveItem, while
            // this piece's own IsActive flag is never set.
            if (IsMouseDown)
                Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemActive(CurrentCell);
        }

        // on mouse exit
        public void OnMouseExit()
        {
            // Hides the highlight with the same zero position and true flag used in OnClick. This
            // runs only while hammer mode is on.
            if (IsReadyForErase)
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowHammerHighLight(Vector3.zero, true);
        }

        // on item active
        void OnActiveItem(MatchThreeCell item)
        {
            // item is the cell that was just activated, so A_object is the newly selected piece
            // and B_object is the piece handling the broadcast. Every subscriber runs this with
            // the same A_object.
            MatchThreeItem A_object = item.CellModel.ItemOnCell;
            MatchThreeItem B_object = this;

            // A newly activated piece on a Cell_Emty cell is reset to inactive by every
            // subscriber's call, so it never stays selected.
            if(A_object.CurrentCell.CellModel.CellType == TypeOfCell.Cell_Emty && A_object.IsActive == true)
            {
                A_object.IsActive = false;
                return;
            }

            // When the handler runs on the piece that was just activated, A_object equals B_object
            // and nothing below runs.
            if (A_object != B_object)
            {
                // AreVerticalOrHorizontalNeighbors rejects diagonal cells. A pair of pieces that
                // both hold Item_Can_Move_Diagonal but are not orthogonally adjacent leaves this
                // subscriber unselected. If either piece has another hold type, this test is
                // skipped and the swap below runs whatever the distance.
                if (!AreVerticalOrHorizontalNeighbors(item, B_object.CurrentCell) &&
                    A_object.ItemHoldType == ItemHoldType.Item_Can_Move_Diagonal &&
                    B_object.ItemHoldType == ItemHoldType.Item_Can_Move_Diagonal)
                {
                    // Only a piece that was selected gets its scale reset. IsActive is then
                    // cleared either way.
                    if (IsActive)
                        ResetScaleForItem(gameObject);

                    IsActive = false;                    
                    return;
                }
                else if (IsActive && A_object.CurrentCell.CellModel.CellType != TypeOfCell.Cell_Factory)
                {
                    // Both flags are cleared before the swap animation, so after the move neither
                    // piece counts as selected. Only the subscriber that was already active gets
                    // here, because the branch requires IsActive.
                    A_object.IsActive = false;
                    B_object.IsActive = false;

                    // Tutorial keys are marked once per swap. Within a level the first key not yet
                    // present is set to 1. On level 1, the first swap sets key
                    // TUTORIAL_STEP_NUMBER + 101, the second sets +102, and later swaps set
                    // nothing.
                    if (m_currentLevel == 1)
                    {
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 101))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 101, 1);
                            // Colliders on all pieces are switched off through the event before
                            // the step is closed and the game panel is shown.
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            // Restarts the potential-match check that OnClick stopped. It restarts
                            // only when a tutorial step closes here.
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                        else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 102))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 102, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 2)
                    {
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 105))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 105, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 3)
                    {
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 107))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 107, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 4)
                    {
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 110))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 110, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 7)
                    {
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 113))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 113, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 9)
                    {
                        // Level 9 sets the key at TUTORIAL_STEP_NUMBER + 106, then the one at
                        // +107. It only closes the step and restarts checking, without changing
                        // colliders or toggling the panel. Key +107 is also the one level 3 sets,
                        // so finishing one of those levels' step marks it done for the other.
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 106))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 106, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                        else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 107))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 107, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 11)
                    {
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 119))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 119, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 12)
                    {
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 120))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 120, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 14)
                    {
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 122))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 122, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 19)
                    {
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 111))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 111, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 23)
                    {
                        // Level 23 works like level 1, with two keys in a row:
                        // TUTORIAL_STEP_NUMBER + 124 on the first swap and +125 on the second.
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 124))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 124, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                        else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 125))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 125, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 29)
                    {
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 126))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 126, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                        else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 127))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 127, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 33)
                    {
                        // Key TUTORIAL_STEP_NUMBER + 128 is shared by levels 33, 36 and 49. Once
                        // any of them sets it, the steps here on the other two levels never fire.
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 128))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 128, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 121)
                    {
                        // Level 121 and level 42 share key TUTORIAL_STEP_NUMBER + 130, so
                        // whichever level is played first consumes it.
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 130))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 130, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 21)
                    {
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 132))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 132, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 36)
                    {
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 128))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 128, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 39)
                    {
                        // Key TUTORIAL_STEP_NUMBER + 127 is also the second key of level 29. On
                        // level 39 this step fires only if that key is still absent.
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 127))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 127, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 42)
                    {
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 130))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 130, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                        else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 131))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 131, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 49)
                    {
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 128))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 128, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 50)
                    {
                        // Level 50 works the same two-step way, with keys TUTORIAL_STEP_NUMBER +
                        // 133 and +134.
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 133))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 133, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                        else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 134))
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 134, 1);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                        }
                    }
                    else if (m_currentLevel == 57)
                        if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 136))
                    {
                        // On level 57 the if above has no braces, so this block belongs to the
                        // HasKey test. It runs once, when key TUTORIAL_STEP_NUMBER + 136 is
                        // absent.
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 136, 1);
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnToggleGamePanel(true);
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                    }
                        

                    // Both pieces stop taking clicks for the move. Nothing in this method turns
                    // their colliders back on.
                    A_object.SetCollider(false);
                    B_object.SetCollider(false);

                    // Both cells are flagged as swapping before the animation starts. This method
                    // never clears the flag.
                    A_object.CurrentCell.IsSwap = true;
                    B_object.CurrentCell.IsSwap = true;

                    // A bomb is recognised by its type name containing "Bomb", which covers
                    // M3_Bomb_1 to M3_Bomb_4. The cloud check reads the cell before SuperSwap
                    // reassigns CurrentCell, so it describes the cell the bomb is leaving.
                    if(A_object != null)
                                if (A_object.CurrentMatchThreeType.ToString().Contains("Bomb"))
                                {
                                    A_object.StayOnCloud = MatchThreeLineModel.CheckCellForClouds(A_object.CurrentCell);
                                }
                    if (B_object != null)
                         if (B_object.CurrentMatchThreeType.ToString().Contains("Bomb"))
                         {
                             B_object.StayOnCloud = MatchThreeLineModel.CheckCellForClouds(B_object.CurrentCell);
                         }
                    // The coroutine starts on this piece, B_object. Speed 5 with force 1 means a
                    // constant 5 units per second. When both pieces arrive, SuperSwap must run
                    // before OnSwapCollapse, so that the collapse receives the cells each piece
                    // now occupies: first B's new cell, which was A's, then A's new cell.
                    SwapMove(A_object, B_object, () =>
                       {
                           SuperSwap(A_object, B_object);
                           Singleton<ApplicationContainer>.Instance.EventHolder.OnSwapCollapse(B_object.CurrentCell, A_object.CurrentCell, true, false);
                           ResetScaleForItem(A_object.gameObject);
                           ResetScaleForItem(B_object.gameObject);
                       }, 5, 1);
                }
            }
        }
        #endregion

        #region Swap

        // is vertical or hoizontal neightboard cell
        private bool AreVerticalOrHorizontalNeighbors(MatchThreeCell a, MatchThreeCell b)
        {
            // True for orthogonal neighbours and for a cell compared with itself. For example,
            // column 2 row 3 against column 3 row 3 is true (same row, gap 1). Column 2 row 3
            // against column 3 row 4 is false (diagonal). Column 2 row 3 against column 2 row 5 is
            // false (gap 2).
            return (a.Column == b.Column || a.Row == b.Row)
                && Mathf.Abs(a.Column - b.Column) <= 1
                && Mathf.Abs(a.Row - b.Row) <= 1;
        }

        // super swap
        public void SuperSwap(MatchThreeItem AObject, MatchThreeItem BObject)
        {
            // objects cells
            MatchThreeCell A_object_cell = AObject.CurrentCell;
            // Every value is read before any write, because the assignments below change the two
            // cell models in place. Reading them later would pick up the values already swapped.
            TypeOfCell A_object_type = AObject.CurrentCell.CellModel.CellType;

            MatchThreeCell B_object_cell = BObject.CurrentCell;
            TypeOfCell B_object_type = BObject.CurrentCell.CellModel.CellType;

            // Bomb, rainbow, balloon and cell type travel with the piece. If A sat on cell X with
            // a bomb and B on cell Y with none, then afterwards Y holds A and the bomb, and X
            // holds B and no bomb.
            GameObject A_object_bomb = AObject.CurrentCell.CellModel.BombOnCell;
            GameObject B_object_bomb = BObject.CurrentCell.CellModel.BombOnCell;

            GameObject A_object_rainbow = AObject.CurrentCell.CellModel.RainbowOnCell;
            GameObject B_object_rainbow = BObject.CurrentCell.CellModel.RainbowOnCell;

            GameObject A_object_balloon = AObject.CurrentCell.CellModel.BalloonOnCell;
            GameObject B_object_balloon = BObject.CurrentCell.CellModel.BalloonOnCell;

            // A current cell
            AObject.CurrentCell = B_object_cell;
            // CurrentCell already points at B's former cell, so these writes go to that cell's
            // model.
            AObject.CurrentCell.CellModel.BombOnCell = A_object_bomb;
            AObject.CurrentCell.CellModel.RainbowOnCell = A_object_rainbow;
            AObject.CurrentCell.CellModel.CellType = A_object_type;
            AObject.CurrentCell.CellModel.BalloonOnCell = A_object_balloon;

            // B current cell
            BObject.CurrentCell = A_object_cell;
            // Same as for A, in the other direction: these writes go to A's former cell.
            BObject.CurrentCell.CellModel.BombOnCell = B_object_bomb;
            BObject.CurrentCell.CellModel.RainbowOnCell = B_object_rainbow;
            BObject.CurrentCell.CellModel.CellType = B_object_type;
            BObject.CurrentCell.CellModel.BalloonOnCell = B_object_balloon;

            // A object cell
            AObject.CurrentCell.CellModel.ItemOnCell = AObject;

            // B object cell
            BObject.CurrentCell.CellModel.ItemOnCell = BObject;
        }

        // rescale item on active
        void ReScaleItem(GameObject go)
        {
            // Exact float comparison. Only a piece whose x scale is exactly 0.7 grows to 0.85,
            // with z set to 1. Any other scale, including the enlarged 0.85, goes back to the
            // resting scale, so repeated calls toggle between the two.
            if (go.transform.localScale.x == 0.7f)
                go.transform.localScale = new Vector3(0.85f, 0.85f, 1);
            else
                ResetScaleForItem(go);
        }

        // reset item scale
        void ResetScaleForItem(GameObject go)
        {
            // MATCHTHREE_NORMAL_ITEM_SCALE (0.7) is the resting scale that ReScaleItem compares
            // against. Changing it requires changing both places.
            go.transform.localScale = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_NORMAL_ITEM_SCALE;
        }

        // SWAP A_OBJECT WITH B_OBJECT
        public void SwapMove(MatchThreeItem A_object, MatchThreeItem B_object, global::System.Action onFinish = null, float moveSped = 2f, float force = 1f)
        {
            // The coroutine belongs to the piece this is called on. If that GameObject is
            // destroyed or deactivated mid-move, Unity stops the coroutine and onFinish never
            // runs.
            StartCoroutine(Move(A_object, B_object,onFinish, moveSped,force));
        }

        /// <summary>
        /// Runs the same Move coroutine as SwapMove. Each piece heads to the other's current cell,
        /// so this path cannot undo a swap on its own after SuperSwap has already exchanged cells.
        /// </summary>
        public void UndoSwapMove(MatchThreeItem A_object, MatchThreeItem B_object, global::System.Action onFinish = null, float moveSped = 2f, float force = 1f)
        {
            StartCoroutine(Move(A_object, B_object,onFinish,moveSped,force));
        }

        // SWAP WITH DELAY
        IEnumerator Move(MatchThreeItem A_item, MatchThreeItem B_item, global::System.Action onFinish, float moveSped, float force)
        {
            // Loop flag. It is cleared only once both pieces have arrived, so the coroutine runs
            // until both targets are reached.
            bool move = true;

            // The -3 on z of MATCHTHREE_ITEM_CORRECT_POSITION keeps the moving pieces drawn in front
            // of the board cells.
            Vector3 A_start_pos = A_item.CurrentCell.transform.position + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_ITEM_CORRECT_POSITION;
            // Both targets are computed once, before any movement, from the cells the pieces hold
            // now. Each piece heads to the other's cell position plus the same offset, which is
            // where it rests after SuperSwap gives it that cell.
            Vector3 B_start_pos = B_item.CurrentCell.transform.position + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_ITEM_CORRECT_POSITION;
            while (move)
            {
                // Speed is multiplied every frame. Force 1 keeps it constant. With speed 2 and
                // force 1.1 it becomes 2.2, then 2.42. With force below 1 each step shrinks, so
                // the total distance covered is bounded and a far enough target is never reached.
                moveSped *= force;
                // MoveTowards never overshoots, so each piece lands exactly on its target. With a
                // positive speed and force of at least 1, the equality test below eventually
                // becomes true.
                A_item.transform.position = Vector3.MoveTowards(A_item.transform.position, B_start_pos, Time.deltaTime * moveSped);
                B_item.transform.position = Vector3.MoveTowards(B_item.transform.position, A_start_pos, Time.deltaTime * moveSped);
                if(A_item.transform.position == B_start_pos && B_item.transform.position == A_start_pos)
                {
                    // onFinish runs once, in the same frame as the arrival and before the yield.
                    // The loop then ends on the next resume.
                    move = false;
                    if (onFinish != null)
                        onFinish();
                }
                yield return null;
            }
        }

        /// <summary>
        /// Uses the same straight-line Move as SwapMove. The diagonal case only changes which two
        /// pieces are passed in.
        /// </summary>
        public void DiagonalSwapMove(MatchThreeItem A_object, MatchThreeItem B_object, global::System.Action onFinish = null, float moveSped = 2f, float force = 1f)
        {
            StartCoroutine(Move(A_object, B_object, onFinish, moveSped, force));
        }        
        #endregion

        #region Life cycle

        // destroy item
        void OnDestroy()
        {            
           // Unity calls OnDestroy when the object is destroyed. Removing the handlers here keeps
           // the shared events from calling a destroyed piece.
           UnInitEvents();
        }

        // destroy on game object
        void Destroy()
        {
            // Raised through OnDestroyItemEvent. Destroying the GameObject leads to OnDestroy,
            // which then removes the handlers.
            DestroyObject(gameObject);
        }

        #endregion

        /// <summary>
        /// Looks for a BoxCollider2D on the sprite renderer's GameObject. If either the renderer or
        /// the collider is missing, the call does nothing.
        /// </summary>
        public void SetCollider(bool state)
        {
            // Both the renderer and its collider are checked before use, so pieces set up without
            // them do not throw here.
            if (m_spriteRenderer != null)
                if (m_spriteRenderer.GetComponent<BoxCollider2D>() != null) 
                    m_spriteRenderer.GetComponent<BoxCollider2D>().enabled = state;
        }
    }
}
