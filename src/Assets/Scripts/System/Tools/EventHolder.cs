/*
 * Routes messages between game components that hold no references to each other. A listener
 * attaches a handler to one of the public Action or Func fields, and a sender calls the matching
 * wrapper method. The wrapper checks the field for null and then invokes every attached handler in
 * the order they were added. Nothing is queued: a call made while no handler is attached does
 * nothing, and each Func-backed wrapper returns a fixed fallback value instead. Initialize must
 * run once so the hosting GameObject, and with it every subscriber list, survives scene loads.
 * Fields and wrappers are grouped into menu and profile, in-level, map and dialog, and hub
 * sections.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.LocationOverview;
using Assets.Scripts.Core.Level.Memory;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.Core.Level.Pepline;
using Assets.Scripts.Core.Storyline;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.UI.Panel;
using Assets.Scripts.UI.Tools;
using Assets.Scripts.UI.Window;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.System.Tools
{
    /// <summary>
    /// Its only state is the delegate fields, and each one is null until a handler is added. These
    /// are plain public fields rather than C# events, so any component can add with +=, remove with
    /// -=, replace the whole list with =, or invoke a field directly without going through its
    /// wrapper. A handler whose owner is destroyed without removing itself stays in the list and is
    /// still called.
    /// </summary>
    public class EventHolder : MonoBehaviour
    {
        #region Level events
        /// <summary>
        /// Raised by OnPlayButtonClick. Handlers run synchronously inside that call, so the code
        /// that raised it resumes only after every handler has returned. If a handler throws, the
        /// handlers after it are skipped and the exception reaches the caller.
        /// </summary>
        public Action OnPlayButtonClickEvent;
        /// <summary>
        /// Receives the puzzle id passed to LoadPuzzle unchanged. The decryption and assembly
        /// variants below are separate fields, so a handler on this one is not called for those
        /// puzzle kinds.
        /// </summary>
        public Action<string> OnLoadPuzzleEvent;
        public Action<string> OnLoadDecryptionPuzzleEvent;
        public Action<string> OnLoadAssemblyPuzzleEvent;
        /// <summary>
        /// Raised only by OnFirstPlay. It is independent of OnPlayButtonClickEvent and
        /// OnPlayButtonClickEventFirst, so raising one of these three never triggers the others.
        /// </summary>
        public Action OnFirstPlayEvent;
        /// <summary>
        /// A separate list from OnPlayButtonClickEvent. OnPlayButtonClickFirst invokes only this
        /// field.
        /// </summary>
        public Action OnPlayButtonClickEventFirst;
        public Action OnOKGameModeSelected;
        public Action OnSettingButtonClickEvent;
        public Action OnCreditsButtonClickEvent;
        public Action OnProfileButtonClickEvent;
        public Action OnExitButtonClickEvent;

        /// <summary>
        /// Despite the plural name this is a single delegate field. Its invocation list can hold
        /// several handlers, and each receives the same profile name string.
        /// </summary>
        public Action<string> OnChangeProfileEvents;

        public Action OnProfileChangedEvents;
        /// <summary>
        /// A Func, so when several handlers are attached all of them run but only the last one's
        /// bool comes back through OnAddNewProfile. The earlier results are discarded.
        /// </summary>
        public Func<string, bool> OnAddNewProfileEvent;
        /// <summary>
        /// Same last-handler-wins rule as OnAddNewProfileEvent. CloneProfile returns false when the
        /// list is empty.
        /// </summary>
        public Func<bool> OnCloneProfileEvent;
        public Action<string> OnDeleteProfileEvent;
        /// <summary>
        /// Receives the IWindow reference the sender passes in. The wrapper does not check it for
        /// null.
        /// </summary>
        public Action<IWindow> OnChangeStateWindowEvent;
        public Action OnShowCreateProfileWindowEvent;
        public Action OnShowEndLevelPanelEvent;
        /// <summary>
        /// Carries the IPanel being closed. OnWindowCloseEvent below is a different list for
        /// IWindow objects, so window and panel listeners do not hear each other.
        /// </summary>
        public Action<IPanel> OnClosePanelEvent;

        public Action<IWindow> OnWindowCloseEvent;
        public Action OnIngamePanelCloseBottomTabsEvent;

        /// <summary>
        /// Receives a ProgresType value passed through OnChangeProgressType without any check on
        /// which value it is.
        /// </summary>
        public Action<ProgresType> OnChangeProgressTypeEvent;
        public Action OnSaveProfileEvent;
        public Action<string> OnSetNewProfileNameEvent;
        public Action OnReloadProfileLisEvent;
        public Action<string> OnSelectProfileEvent;
        public Action OnChangeStarBuildingLocationEvent;

        public Action OnStarBuildingOpenEvent;
        /// <summary>
        /// Gets the chapter index and a flag. OnNextChapter fills the flag with false when the
        /// caller omits it.
        /// </summary>
        public Action<int, bool> OnNextChapterEvent;
        /// <summary>
        /// The string may be null, because OnLevelLoad's chapter parameter defaults to null.
        /// </summary>
        public Action<int, string> OnLevelLoadEvent;
        public Action OnUnloadMapEvent;
        public Action OnUnloadPuzzleEvent;
        /// <summary>
        /// Handed the LevelModel object itself, so a handler that changes it changes what every
        /// later handler in the list sees.
        /// </summary>
        public Action<LevelModel> OnLevelStartEvent;
        public Action OnMapActiveEvent;
        /// <summary>
        /// Argument order is the flag first, then the puzzle number. This is the reverse of
        /// OnNextChapterEvent's (int, bool) order.
        /// </summary>
        public Action<bool, int> OnCurrentPuzzleSetEvent;
        public Action OnAssemblyPuzzleActiveEvent;
        public Action OnDecryptionPuzzleActiveEvent;
        /// <summary>
        /// Carries a word and an int index, forwarded unchanged by ShowDecryptionWord.
        /// </summary>
        public Action<string, int> OnShowDecryptionWordEvent;
        #endregion Level events



        #region Ingame events
        public Action OnAllItemsDeactivateEvent;
        /// <summary>
        /// Raised for player activation. Bot activation uses OnItemActiveByBotEvent, so a handler
        /// that must react to both has to be attached to both fields.
        /// </summary>
        public Action<LevelItem> OnItemActiveEvent;
        public Action<LevelItem> OnItemActiveByBotEvent;
        public Action<MatchThreeCell> OnMatchThreeItemActiveEvent;
        public Action<LevelItem> OnStopFadeEvent;
        public Action<LevelItem> OnStopScaleEvent;
        /// <summary>
        /// The list is passed by reference, so changes a handler makes to it are visible to the
        /// handlers after it and to the sender.
        /// </summary>
        public Action<List<MemoryItem>> OnItemMatchEvent;

        /// <summary>
        /// The float is the score amount. The bool is false unless OnAddScore's caller sets it.
        /// </summary>
        public Action<float, bool> OnAddScoreEvent;

        public Action<string> OnChangeTimInIngamePanelEvent;
        public Action<int> OnChangePairInIngamePanelEvent;

        public Action<int> OnChangePlayerScoreEvent;
        public Action<int> OnChangeBotScoreEvent;
        public Action OnDestroyItemEvent;

        public Action OnMenuButtonClickEvent;

        public Action OnWotchButtonClickEvent;
        public Action OnHintButtonClickEvent;
        public Action OnEraseButtonClickEvent;
        public Action OnReloadButtonClickEvent;

        /// <summary>
        /// Receives a LevelData object. Card levels use the separate parameterless
        /// OnCardLevelCompleteEvent and OnCardLevelLoseEvent instead.
        /// </summary>
        public Action<LevelData> OnLevelCompleteEvent;

        public Action OnCardLevelCompleteEvent;
        public Action OnCardLevelLoseEvent;

        public Action OnConstraintCloseEvent;

        public Action<string> OnShowHistoryScrenEvent;

        /// <summary>
        /// OnWinLevelCommandEvent and OnWinLevelWithScoreCommandEvent are independent lists.
        /// Calling one wrapper does not invoke the other's handlers.
        /// </summary>
        public Action OnWinLevelCommandEvent;
        public Action<int> OnWinLevelWithScoreCommandEvent;

        /// <summary>
        /// Four values in this fixed order: hint count, erase count, wotch count, then the float
        /// score.
        /// </summary>
        public Action<int, int, int, float> OnSaveProfileNewDataEvent;

        public Action<int> OnChangeHintCountEvent;
        public Action<int> OnChangeEraseCountEvent;

        public Action<int> OnWotchCountChangeEvent;

        public Action OnCristalFaundEvent;

        /// <summary>
        /// Three values in order: level number, chapter string, then an index.
        /// </summary>
        public Action<int, string, int> OnBonuselevelLoadEvent;

        /// <summary>
        /// Gets two cells and a flag. OnMatchThreeItemMoveFinish sends false for the flag when the
        /// caller omits it.
        /// </summary>
        public Action<MatchThreeCell, MatchThreeCell, bool> OnMatchThreeItemMoveFinishEvent;

        public Action OnMatchThreeLevelBuildCompleteEvent;

        /// <summary>
        /// Row first, then column, as passed to OnCellEmpty.
        /// </summary>
        public Action<int, int> OnCellEmptyEvent;

        public Action<LevelItem> OnBombActiveEvent;

        /// <summary>
        /// A Func that maps a drop position to a result position. Only the last attached handler's
        /// return value is used, and OnLeavesEndDrag returns the input unchanged when the list is
        /// empty.
        /// </summary>
        public Func<Vector2, Vector2> OnLeavesEndDragEvent;
        public Action<MatchThreeCell, MatchThreeCell> OnCellsStateCheckEvent;

        /// <summary>
        /// Takes a raw byte. Nothing here checks the range, so each handler decides how to treat
        /// any of the 256 possible values.
        /// </summary>
        public Action<byte> OnSetModeEvent;
        public Action<float> OnSetMusicVolumeEvent;
        public Action<float> OnSetSoundVolumeEvent;
        public Action<float> OnSetVSDifficultyEvent;
        public Action<bool> OnSetFullScreenEvent;
        public Action<bool> OnSetSystemCursorEvent;

        public Action<int> OnAddHintEvent;
        public Action<int> OnAddWatchEvent;

        public Action OnLoadMapControllerEvent;

        public Action OnShowMainMenuEvent;
        public Action<string> OnChangeMovesInIngamePanelEvent;

        public Action OnRotatePepletEvent;
        public Action OnRotatePepletStartEvent;
        public Action<PeplineItem, bool> OnCheckFinishEvent;
        public Action<int, int> OnMirrorFragmentEvent;
        public Action<int, bool> OnLoadMapEvent;
        public Action OnExitToMapEvent;
        public Action<int> OnSetStarCountEvent;
        public Action OnRfreshMirrorFragmentEvent;

        public Action OnSplashScreenCompleteEvent;
        public Action<MatchThreeCell, int> OnFactoryActionEvent;
        public Action<MatchThreeCell, MatchThreeCell> OnSwapTwoCellsEnvent;
        /// <summary>
        /// A Func whose bool result comes from the last attached handler. The wrapper returns false
        /// when no handler exists.
        /// </summary>
        public Func<MatchThreeCell, bool> OnAnalyzAllCellsInColumnEvent;

        /// <summary>
        /// A Func returning a cell. With no handler the wrapper builds a new MatchThreeCell rather
        /// than returning null.
        /// </summary>
        public Func<MatchThreeCell, int, MatchThreeCell> OnCheckBottomEvent;


        public Action OnEraseActivateEvent;
        public Action<TutorialData> OnShowTutorialEvent;
        public Action OnCloseStepTutorialEvent;
        /// <summary>
        /// A Func. OnGetTutorialStep returns -1 when nothing is attached.
        /// </summary>
        public Func<int> OnGetTutorialStepEvent;
        /// <summary>
        /// Arguments are the text list, the step number and whether an OK button is wanted,
        /// forwarded in that order.
        /// </summary>
        public Action<List<string>, int, bool> OnShowTutorialTextEvent;
        public Action OnSetTutorialStepEvent;
        public Action OnEraseDeactivateEvent;
        public Action OnReloadProgresEvent;

        public Action<bool> OnEraseChangeEvent;
        public Action<bool> OnActionPendingEvent;
        public Action<MatchThreeCell> OnEraseCellEvent;
        public Action<MatchThreeCell, MatchThreeCell> OnBombCollapsEvent;
        public Action OnUnloadLevelEvent;

        /// <summary>
        /// The third argument is a completion callback passed through untouched. Only a handler can
        /// invoke it, so with no handler it never runs.
        /// </summary>
        public Action<string, List<string>, Action> OnShowLevelBeginEvent;
        /// <summary>
        /// Two parallel arrays, counts then sprites. The wrapper checks neither for null nor for
        /// matching lengths.
        /// </summary>
        public Action<int[], Sprite[]> OnSetTaskMatchThreeEvent;
        /// <summary>
        /// The Vector3 defaults to (0, 0, 0) when OnM3CollectTaskItem's caller leaves it out.
        /// </summary>
        public Action<ItemData, int, Vector3> OnM3CollectTaskItemEvent;
        public Action<int> OnM3ChangeTaskCounterEvent;

        public Action OnReloadIngamePanelEvent;
        public Action<float> OnRainbowProgressLineChangeEvent;

        public Action OnLOadMirrorRoomEvent;


        /// <summary>
        /// Both arguments may arrive as defaults: a null list and false, when
        /// OnShowMatchThreeTutorial is called with no arguments.
        /// </summary>
        public Action<List<GameObject>, bool> OnShowMatchThreeTutorialEvent;
        /// <summary>
        /// A Func. OnGetCurrentLevel falls back to -1 when no handler answers.
        /// </summary>
        public Func<int> OnGetCurrentLevelEvent;
        public Action<int> OnChangeNeedAnchorBoolEvent;
        public Action OnStartCheckForPotentialMatchesEvent;
        public Action OnStopCheckForPotentialMatchesEvent;
        public Action OnMoveEndEvent;
        public Action OnResumTimerEvent;
        public Action OnBuildLevelCompliteEvent;
        /// <summary>
        /// Carries a callback that may be null, since OnShowLoadingScreen's parameter defaults to
        /// null.
        /// </summary>
        public Action<Action> OnShowLoadingScreenEvent;
        public Action OnGrassTextCounterChangeEvent;
        public Action OnCloseAllWindowsEvent;

        public Action<string> OnNetClickEvent;
        public Action OnPepletClickEvent;

        public Action<bool> OnShowHidBlockEvent;
        public Action OnAnimUnlockCompliteEvent;
        public Action OnPuzzleFadeFinishEvent;

        public Action OnAnimUnlockStartEvent;
        public Action<bool> OnRestartButtonChangeInteractableEvent;
        public Action<bool> OnMatchThreeItemsActivityChangeColidersEvent;
        /// <summary>
        /// Chapter number, fragment count, and a completion callback that runs only if a handler
        /// calls it.
        /// </summary>
        public Action<int, int, Action> OnShowBuyWindowEvent;
        public Action<int> OnShowPuzzleWindowEvent;
        public Action OnShowStarMenuEvent;
        /// <summary>
        /// OnShowStarMenuWindow supplies TaskWindowTab.Quest and false when its caller passes
        /// nothing.
        /// </summary>
        public Action<TaskWindowTab, bool> OnShowStarMenuWindowEvent;

        public Action<bool> OnMouseDownActionEvent;
        public Action<Vector3, bool> OnShowHammerHighLightEvent;

        public Action OnItemMatchFactoryEvent;
        public Action<LevelItem> OnBotClickEvent;
        public Action<Vector3> OnBotClickHalvesEvent;
        public Action OnRestartBotEvent;

        /// <summary>
        /// The int is -1 when OnChangeSiluetItems is called without it. OnChangeWordsEvent's
        /// wrapper has no such default, so its callers must always pass the int.
        /// </summary>
        public Action<List<Sprite>, bool, int> OnChangeSiluetItemsEvent;
        public Action<List<string>, bool, int> OnChangeWordsEvent;
        /// <summary>
        /// A Func returning a sprite list. The wrapper yields null when nothing is attached, so
        /// callers receive null rather than an empty list.
        /// </summary>
        public Func<string, MatchThreeElementType, List<Sprite>> OnGenerateSquareTileEvent;

        public Action OnHelpButtonClickEvent;

        public Action<int, int> OnChangeTaskCounterOnM3Event;
        public Action OnBombDoneEvent;


        public Action OnSkipCardButtonClickEvent;
        public Action UpdateStarCountEvent;
        public Action BlockAllCardsEvent;

        public Action OnBotStopEvent;
        public Action OnBotWaitEvent;
        public Action OnBotResumeEvent;
        public Action<Vector3, bool, bool> ShowMagicForCardEvent;
        public Action ShowBattleAnimationEvent;
        public Action OnStartBotEvent;

        /// <summary>
        /// Single-item replacements, separate from the whole-list OnChangeSiluetItemsEvent and
        /// OnChangeWordsEvent above.
        /// </summary>
        public Action<Sprite, bool, int> OnChangeImageInSiluetEvent;
        public Action<string, bool, int> OnChangeStringInWordsEvent;

        public Action<bool> OnChangeEraseClickableEvent;

        /// <summary>
        /// Two cells plus two flags, both false unless OnSwapCollapse's caller sets them.
        /// </summary>
        public Action<MatchThreeCell, MatchThreeCell, bool, bool> OnSwapCollapseEvent;

        /// <summary>
        /// OnSetIsFallingEvent and OnSetMoveStartEvent are separate lists, each fed only by its own
        /// wrapper.
        /// </summary>
        public Action<bool> OnSetIsFallingEvent;
        public Action<bool> OnSetMoveStartEvent;

        public Action OnShowAutoHintEvent;
        public Action OnShowAutoHintForFalseCardEvent;

        public Action<int, int> OnScrollSBLocationEvent;
        public Action<int, bool> OnSetActivateButtonEvent;
        public Action<bool> OnSetIsMouseOverEvent;
        public Action OnShowSBTutorialEvent;
        public Action OnFinishUpgradeEvent;

        public Action<int> OnSetAvatarIndexEvent;
        public Action<int> OnSetBotAvatarEvent;
        public Action OnShowChoiceAvatarWindowEvent;
        public Action<bool> SetHintActiveEvent;
        public Action OnShowStarBuyTutorialEvent;
        public Action OnShowDecryptionPuzzleTutorialEvent;
        public Action OnShowAssemblyPuzzleTutorialEvent;
        public Action<int, bool> OnSetActiveRightPuzzlePanelEvent;
        public Action<int> OnSetCurrentCHapterNumberEvent;
        public Action<bool> OnSetActiveMainMenuEffectsEvent;
        public Action<bool> OnSetActiveSkipPuzzleButtonEvent;
        public Action OnSkipPuzzleButtonActionEvent;
        public Action<bool> OnSetActiveStarBuildingControlsEvent;
        public Action<bool> OnSetActiveHubButtonEvent;
        public Action OnDestroyM3LevelEvent;
        public Action OnResumePipelineTimerEvent;
        /// <summary>
        /// A Func. OnRequestCurrentOpenedChapter returns -1 if nobody answers.
        /// </summary>
        public Func<int> OnRequestCurrentOpenedChapterEvent;
        public Action<bool> OnSetActiveToStarBuildingMenuEvent;
        public Action<bool> OnChangeCardMovingEvent;
        public Action<int> OnBoxClickEvent;
        public Action<int> OnBoxEnterEvent;
        /// <summary>
        /// A Func from an int to a position. With no handler the wrapper returns Vector3.zero.
        /// </summary>
        public Func<int, Vector3> OnGetBoxPositionEvent;
        public Action<int> OnDecreaseBoxCountEvent;
        public Action<bool> OnSetEraseInteractableEvent;
        public Action<bool> OnSetGamePausedEvent;
        public Action<Sprite> OnSetBackgroundEvent;
        /// <summary>
        /// A Func returning a prefab. The wrapper returns null when no handler exists.
        /// </summary>
        public Func<MatchThreeElementType, GameObject> OnGetMatchTheeElementPrefabEvent;
        public Action<bool> OnToggleGamePanelEvent;

        /// <summary>
        /// Raised by DoFlyCoin, whose name does not follow the On-prefix pattern of the other
        /// wrappers.
        /// </summary>
        public Action<Vector3, int> OnCoinFlyEvent;
        /// <summary>
        /// A sprite array plus two flags, in the order given to OnShowOutOfMovesWindow.
        /// </summary>
        public Action<Sprite[], bool, bool> OnShowOutOfMovesWindowEvent;
        public Action<bool> OnToggleMatchControlsEvent;
        public Action OnOutOfMovesEvent;
        public Action OnLevelLosePostActionEvent;
        #endregion Ingame events




        #region Map Events
        /// <summary>
        /// Carries the int passed to OnDialogBegin.
        /// </summary>
        public Action<int> OnDialogBeginEvent;
        public Action OnDialogReadyEvent;
        public Action OnCloseDialogPanelEvent;
        public Action OnDialogPanelClosedEvent;

        public Action OnDialogClickEvent;
        public Action OnDialogSkipEvent;

        /// <summary>
        /// A list of ISpeech items and a speaker string. The list reference is shared by every
        /// handler.
        /// </summary>
        public Action<List<ISpeech>, string> OnSpeechesAvailableEvent;

        public Action<string> OnShowMapHubChapterWindowEvent;
        public Action OnDeactiveMapHubControllerEvent;

        public Action OnShowIngamePanelEvent;
        public Action OnActiveElementsForStarBuildingEvent;

        public Action OnShowDialogPanelEvent;

        public Action<string> OnShowDialogEvent;
        public Action<string> OnQuestCompleteEvent;
        public Action<string, Sprite, float> OnShowNewTaskWindowEvent;
        public Action OnCloseNewTaskWindowEvent;

        /// <summary>
        /// Gets the string array passed to SetUpDialog. The wrapper does not check it for null or
        /// empty.
        /// </summary>
        public Action<string[]> OnSetUpDialogEvent;
        /// <summary>
        /// Two strings. They are filled by SetUpChioce, whose name differs from this field's.
        /// </summary>
        public Action<string, string> OnSetUpShoiceEvent;

        /// <summary>
        /// A question list and two strings, forwarded unchanged by SetUpExamination.
        /// </summary>
        public Action<List<ExaminationQuestionData>, string, string> OnSetUpExaminationEvent;

        public Action<string, string> OnInitNewTaskWindowEvent;

        public Action OnChapterChangedEvent;
        /// <summary>
        /// A Func from string to string. GetLevelBlockId returns null when no handler is attached.
        /// </summary>
        public Func<string, string> OnGetLevelBlockIdEvent;
        public Action<int, string> OnShowLevelPreviewEvent;

        /// <summary>
        /// The two dialog-background fields back the two SetDialogBackground overloads. Which one
        /// is invoked depends only on the argument types at the call site.
        /// </summary>
        public Action<string> OnSetDialogBackgroundByKeyEvent;
        public Action<Action, bool> OnSetDialogBackgroundByActionEvent;

        public Action<string> OnDialogSpeakerInEvent;
        public Action<string> OnDialogSetSpeakerPositionEvent;
        public Action<string> OnDialogSpeakerOutEvent;
        /// <summary>
        /// A byte and a completion callback. The byte is passed through with no check on its value.
        /// </summary>
        public Action<byte, Action> OnFadeDilogCurtainsEvent;

        /// <summary>
        /// The temporary variant below is a separate list, so a handler on one is not notified
        /// through the other's wrapper.
        /// </summary>
        public Action<bool> OnCameraTouchHandlerSetActiveEvent;
        public Action<bool> OnCameraTouchHandlerSetActiveTemporaryEvent;

        public Action<bool> OnMultiTouchSetActiveEvent;

        public Action OnCameraZoomInEvent;
        public Action OnCameraZoomOutEvent;
        /// <summary>
        /// The clamped and unclamped zoom setters use separate lists. Each wrapper invokes only its
        /// own field.
        /// </summary>
        public Action<float> OnSetCameraZoomClampedEvent;
        public Action<float> OnSetCameraZoomEvent;
        public Action OnCameraRestoreDefaultZoomEvent;
        /// <summary>
        /// The destination, a duration that the wrapper defaults to 1, and an optional finish
        /// callback that defaults to null.
        /// </summary>
        public Action<Vector3, float, Action> OnCameraMoveToEvent;
        /// <summary>
        /// Two vectors, a duration and a callback. The second vector is forwarded as the normal by
        /// CameraMoveToOnSurface.
        /// </summary>
        public Action<Vector3, Vector3, float, Action> OnCameraMoveToOnSurfaceEvent;
        public Action<Vector3, Vector3, float, Action> OnCameraMoveToAlongAxisEvent;
        public Action<float, float, Action> OnCameraZoomToEvent;

        public Action<string> OnLoadLocationOverviewEvent;
        public Action OnCloseLocationOverviewEvent;
        /// <summary>
        /// Receives the list passed to OnInitializeLocationOverview, whose name differs from this
        /// field's.
        /// </summary>
        public Action<List<LocationOverviewToolBase>> OnInitializationLocationOverviewEvent;
        public Action<string, bool> OnCollectToolLocOverEvent;
        /// <summary>
        /// An index, a target GameObject, and a completion callback passed through untouched.
        /// </summary>
        public Action<int, GameObject, Action> OnScrollLocationOverviewEvent;
        public Action<string, bool, bool> OnCollectToolUiEvent;
        public Action<int> OnSetHintCountEvent;
        /// <summary>
        /// A position, an int and a callback. The callback may be null by default.
        /// </summary>
        public Action<Vector3, int, Action> OnShowHintAnimationEvent;
        public Action<string> OnHotSpotInspectedEvent;
        public Action OnAllHotSpotInspectedEvent;

        public Action<string> OnLoadToolsInspectionPresetEvent;
        public Action<string, bool> OnSetActiveFindToolCommentEvent;
        public Action<float> OnSetProgressLineTIEvent;
        public Action OnCloseToolsInspectionPresetEvent;
        /// <summary>
        /// Raised by OnAllToolsInspected. Note the field's spelling when subscribing, because a
        /// different spelling is a compile error.
        /// </summary>
        public Action OnAllToolsInspectedEvenet;
        public Action<bool> OnSetActiveCanRotateToolEvent;
        public Action<bool> OnSetActiveParticalsObjectsEvent;

        public Action<int> OnShowMapHubTutorialEvent;
        public Action OnShowNewMapPinVisibleEvent;
        public Action<bool> OnSetActiveElementsForCameraMoveEvent;
        /// <summary>
        /// No wrapper calls this field by name. MapPinsSetActive selects it when its flag is false.
        /// </summary>
        public Action OnDeactivateMapPinsEvent;
        /// <summary>
        /// Also reached only through MapPinsSetActive, which selects it when its flag is true.
        /// </summary>
        public Action OnSwitchMapPinsEvents;

        public Action<string> OnLoadFingerprintingToolEvent;
        public Action<string> OnLoadFingerprintingToolUIEvent;
        public Action<string> OnActiveButtonFPEvent;
        public Action OnAllFingerZoneCheckedEvent;
        public Action<string> OnActiveFPButtonsEvent;
        public Action<bool> OnSetActiveCompleteFPButtonEvent;
        public Action OnCloseFingerprintingEvent;
        /// <summary>
        /// Raised by OnCryptwriterPressDown, whose name is shorter than this field's.
        /// </summary>
        public Action OnCryptwriterPressDownAnimationEvent;
        public Action<string> OnShowFingerprintComparisonPanelEvent;

        /// <summary>
        /// A flag and two floats, forwarded in the order given to InintialzeCameraShaker.
        /// </summary>
        public Action<bool, float, float> OnInintialzeCameraShakerEvent;
        public Action<bool> OnSetActiveCameraVibrationEvent;

        public Action<Vector2> OnSetWorldCameraPositionEvent;

        /// <summary>
        /// A position and a completion callback. The callback runs only if a handler invokes it.
        /// </summary>
        public Action<Vector3, Action> OnRotateToolEvent;

        /// <summary>
        /// The Transform argument is null when OnCreateTutorialArrow's caller omits it.
        /// </summary>
        public Action<Vector3, string, Transform> OnCreateTutorialArrowEvent;
        public Action OnDestroyTutorialArrowEvent;
        public Action<NeonTutorialArrow> OnCreateNeonTutorialArrowEvent;
        public Action OnDestroyNeonTutorialArrowEvent;

        public Action<bool> OnDialogBackAmbientSetActiveEvent;

        /// <summary>
        /// A string key and a completion callback. With no handler the callback is never called.
        /// </summary>
        public Action<string, Action> OnShowDialogZoomEvent;
        public Action OnCloseDialogZoomEvent;

        public Action<bool> OnSetActiveHoTimerModifingEvent;
        public Action<float> OnHoTimerFillImageEvent;


        #endregion Map Events





        #region StarBuilding Events
        public Action OnShowMainHubEvent;
        public Action OnShowInventoryWindowEvent;
        public Action OnCloseInventoryWindowEvent;
        public Action OnShowDocumentsWindowEvent;
        public Action OnCloseDocumentsWindowEvent;
        public Action OnShowCharactersPanelEvent;
        public Action OnCloseCharactersPanelEvent;

        public Action<bool> OnShowCharactersEvent;
        /// <summary>
        /// A name, a string list, and two sprites, forwarded unchanged by
        /// ShowCharacterProfileWindow.
        /// </summary>
        public Action<string, List<string>, Sprite, Sprite> OnShowCharacterProfileWindowEvent;

        /// <summary>
        /// Passes a UI Image component itself, so handlers can change the shown image directly.
        /// </summary>
        public Action<Image, bool, bool, bool> OnSetStarHOProgressBarEvent;

        public Action<float> OnFillProgressLineEvent;
        public Action<int> OnSetStarbuildingQueueChaptersEvent;

        public Action OnTIComentsPanelCloseEvent;
        public Action OnDisableHubBackgroundEvent;


        #endregion StarBuilding Events

        #region EventHolder Initialize
        /// <summary>
        /// Must be called once on the hosting object before any scene change. Only then do the
        /// holder and the handler lists already attached to it outlive the current scene.
        /// </summary>
        public void Initialize()
        {
            // Unity keeps an object across scene loads only when it is a root GameObject. If this
            // holder sits under a parent, the call does not take effect for it.
            DontDestroyOnLoad(gameObject);
        }
        #endregion EventHolder Initialize

        #region Event Holder Startup

        /// <summary>
        /// Every wrapper follows this pattern. The null check stops a NullReferenceException when
        /// no listener has subscribed yet, so such a call is silently dropped. The field is then
        /// invoked, running every attached handler.
        /// </summary>
        public void OnPlayButtonClick()
        {
            if (OnPlayButtonClickEvent != null)
                OnPlayButtonClickEvent();
        }


        /// <summary>
        /// The puzzle id reaches handlers as given. An empty or null id is not filtered out here.
        /// </summary>
        public void LoadPuzzle(string puzzleId)
        {
            if (OnLoadPuzzleEvent != null)
                OnLoadPuzzleEvent(puzzleId);
        }

        public void LoadDecryptionPuzzle(string puzzleId)
        {
            if (OnLoadDecryptionPuzzleEvent != null)
                OnLoadDecryptionPuzzleEvent(puzzleId);
        }

        public void LoadAssemblyPuzzle(string puzzleId)
        {
            if (OnLoadAssemblyPuzzleEvent != null)
                OnLoadAssemblyPuzzleEvent(puzzleId);
        }

        /// <summary>
        /// Has no arguments. The raising code learns nothing about how many handlers ran or whether
        /// any existed.
        /// </summary>
        public void OnFirstPlay()
        {
            if (OnFirstPlayEvent != null)
                OnFirstPlayEvent();
        }

        public void OnPlayButtonClickFirst()
        {
            if (OnPlayButtonClickEventFirst != null)
                OnPlayButtonClickEventFirst();
        }

        public void OnOKGameModeSelectClick()
        {
            if (OnOKGameModeSelected != null)
                OnOKGameModeSelected();
        }

        public void OnSettingButtonClick()
        {
            if (OnSettingButtonClickEvent != null)
                OnSettingButtonClickEvent();
        }

        public void OnCreditsButtonClick()
        {
            if (OnCreditsButtonClickEvent != null)
                OnCreditsButtonClickEvent();
        }

        public void OnProfileButtonClick()
        {
            if (OnProfileButtonClickEvent != null)
                OnProfileButtonClickEvent();
        }

        public void OnExitButtonClick()
        {
            if (OnExitButtonClickEvent != null)
                OnExitButtonClickEvent();
        }

        public void ChangeProfile(string name)
        {
            if (OnChangeProfileEvents != null)
                OnChangeProfileEvents(name);
        }

        public void OnProfileChanged()
        {
            if (OnProfileChangedEvents != null)
                OnProfileChangedEvents();
        }

        /// <summary>
        /// Returns the last handler's answer. With no handler it returns false, so the caller
        /// cannot tell a refused name from an absent listener: OnAddNewProfile("A") returns false
        /// in both cases.
        /// </summary>
        public bool OnAddNewProfile(string name)
        {
            if (OnAddNewProfileEvent != null)
                return OnAddNewProfileEvent(name);
            else
                return false;
        }

        /// <summary>
        /// Returns false when nothing is attached, the same answer a handler might give for a
        /// failed clone.
        /// </summary>
        public bool CloneProfile()
        {
            if (OnCloneProfileEvent != null)
                return OnCloneProfileEvent();
            else
                return false;
        }

        /// <summary>
        /// Forwards the name unchanged. Empty and null names reach handlers as they are.
        /// </summary>
        public void OnDeleteProfile(string name)
        {
            if (OnDeleteProfileEvent != null)
                OnDeleteProfileEvent(name);
        }

        public void OnChangeStateWindow(IWindow window)
        {
            if (OnChangeStateWindowEvent != null)
                OnChangeStateWindowEvent(window);
        }

        public void OnShowCreateProfileWindow()
        {
            if (OnShowCreateProfileWindowEvent != null)
                OnShowCreateProfileWindowEvent();
        }

        public void OnShowEndLevelPanel()
        {
            if (OnShowEndLevelPanelEvent != null)
                OnShowEndLevelPanelEvent();
        }

        public void OnClosePanel(IPanel panel)
        {
            if (OnClosePanelEvent != null)
                OnClosePanelEvent(panel);
        }

        public void OnWindowClose(IWindow window)
        {
            if (OnWindowCloseEvent != null)
                OnWindowCloseEvent(window);
        }

        public void OnIngamePanelCloseBottomTabs()
        {
            if (OnIngamePanelCloseBottomTabsEvent != null)
                OnIngamePanelCloseBottomTabsEvent();
        }

        /// <summary>
        /// Passes the ProgresType value through without checking whether it is a defined member.
        /// </summary>
        public void OnChangeProgressType(ProgresType newTypeProgress)
        {
            if (OnChangeProgressTypeEvent != null)
                OnChangeProgressTypeEvent(newTypeProgress);
        }

        public void OnSaveProfile()
        {
            if (OnSaveProfileEvent != null)
                OnSaveProfileEvent();
        }

        public void OnSetNewProfileName(string name)
        {
            if (OnSetNewProfileNameEvent != null)
                OnSetNewProfileNameEvent(name);
        }

        public void OnReloadProfileLis()
        {
            if (OnReloadProfileLisEvent != null)
                OnReloadProfileLisEvent();
        }

        public void OnSelectProfile(string name)
        {
            if (OnSelectProfileEvent != null)
                OnSelectProfileEvent(name);
        }

        public void OnChangeStarBuildingLocation()
        {
            if (OnChangeStarBuildingLocationEvent != null)
                OnChangeStarBuildingLocationEvent();
        }

        public void OnStarBuildingOpen()
        {
            if (OnStarBuildingOpenEvent != null)
                OnStarBuildingOpenEvent();
        }

        /// <summary>
        /// With the flag omitted, OnNextChapter(3) sends (3, false) to handlers.
        /// </summary>
        public void OnNextChapter(int index, bool isActiveAfterPuzzle = false)
        {
            if (OnNextChapterEvent != null)
                OnNextChapterEvent(index, isActiveAfterPuzzle);
        }

        /// <summary>
        /// With the chapter omitted, OnLevelLoad(5) sends (5, null), so handlers must accept a null
        /// chapter.
        /// </summary>
        public void OnLevelLoad(int levelNumber, string chapter = null)
        {
            if (OnLevelLoadEvent != null)
                OnLevelLoadEvent(levelNumber, chapter);
        }

        public void OnUnloadMap()
        {
            if (OnUnloadMapEvent != null)
                OnUnloadMapEvent();
        }

        public void UnloadPuzzle()
        {
            if (OnUnloadPuzzleEvent != null)
                OnUnloadPuzzleEvent();
        }

        /// <summary>
        /// The model object is shared by reference among all handlers.
        /// </summary>
        public void OnLevelStart(LevelModel levelModel)
        {
            if (OnLevelStartEvent != null)
                OnLevelStartEvent(levelModel);
        }

        public void OnMapActive()
        {
            if (OnMapActiveEvent != null)
                OnMapActiveEvent();
        }

        /// <summary>
        /// Keeps the (bool, int) order, unlike OnNextChapter's (int, bool).
        /// </summary>
        public void OnCurrentPuzzleSet(bool isActive, int currentPuzzle)
        {
            if (OnCurrentPuzzleSetEvent != null)
                OnCurrentPuzzleSetEvent(isActive, currentPuzzle);
        }

        public void OnAssemblyPuzzleActive()
        {
            if (OnAssemblyPuzzleActiveEvent != null)
                OnAssemblyPuzzleActiveEvent();
        }

        public void OnDecryptionPuzzleActive()
        {
            if (OnDecryptionPuzzleActiveEvent != null)
                OnDecryptionPuzzleActiveEvent();
        }

        /// <summary>
        /// Passes the word and index in that order.
        /// </summary>
        public void ShowDecryptionWord(string word, int index)
        {
            if (OnShowDecryptionWordEvent != null)
                OnShowDecryptionWordEvent(word, index);

        }
        #endregion Event Holder Startup

        #region Event Holder Ingame

        /// <summary>
        /// Takes no arguments, so handlers must find the items to deactivate from their own state.
        /// </summary>
        public void OnAllItemsDeactivate()
        {
            if (OnAllItemsDeactivateEvent != null)
                OnAllItemsDeactivateEvent();
        }

        /// <summary>
        /// Raised for player activations only. OnItemActiveByBot raises a different list.
        /// </summary>
        public void OnItemActive(LevelItem item)
        {
            if (OnItemActiveEvent != null)
                OnItemActiveEvent(item);
        }

        public void OnItemActiveByBot(LevelItem item)
        {
            if (OnItemActiveByBotEvent != null)
                OnItemActiveByBotEvent(item);
        }

        public void OnMatchThreeItemActive(MatchThreeCell item)
        {
            if (OnMatchThreeItemActiveEvent != null)
                OnMatchThreeItemActiveEvent(item);
        }

        public void OnStopFade(LevelItem item)
        {
            if (OnStopFadeEvent != null)
                OnStopFadeEvent(item);
        }

        public void OnStopScale(LevelItem item)
        {
            if (OnStopScaleEvent != null)
                OnStopScaleEvent(item);
        }

        /// <summary>
        /// The same list instance goes to each handler in turn.
        /// </summary>
        public void OnItemMatch(List<MemoryItem> items)
        {
            if (OnItemMatchEvent != null)
                OnItemMatchEvent(items);
        }

        /// <summary>
        /// The flag defaults to false, so OnAddScore(10f) delivers (10, false).
        /// </summary>
        public void OnAddScore(float score, bool isBonuseLevel = false)
        {
            if (OnAddScoreEvent != null)
                OnAddScoreEvent(score, isBonuseLevel);
        }

        public void OnChangeTimInIngamePanel(string time)
        {
            if (OnChangeTimInIngamePanelEvent != null)
                OnChangeTimInIngamePanelEvent(time);
        }

        public void OnChangePairInIngamePanel(int pairCount)
        {
            if (OnChangePairInIngamePanelEvent != null)
                OnChangePairInIngamePanelEvent(pairCount);
        }

        /// <summary>
        /// The player and bot score wrappers feed different lists, so a score display listening to
        /// one does not see the other's updates.
        /// </summary>
        public void OnChangePlayerScore(int playerScore)
        {
            if (OnChangePlayerScoreEvent != null)
                OnChangePlayerScoreEvent(playerScore);
        }

        public void OnChangeBotScore(int botScore)
        {
            if (OnChangeBotScoreEvent != null)
                OnChangeBotScoreEvent(botScore);
        }

        public void OnDestroyItem()
        {
            if (OnDestroyItemEvent != null)
                OnDestroyItemEvent();
        }

        public void OnMenuButtonClick()
        {
            if (OnMenuButtonClickEvent != null)
                OnMenuButtonClickEvent();
        }

        public void OnWotchButtonClick()
        {
            if (OnWotchButtonClickEvent != null)
                OnWotchButtonClickEvent();
        }

        public void OnHintButtonClick()
        {
            if (OnHintButtonClickEvent != null)
                OnHintButtonClickEvent();
        }

        public void OnEraseButtonClick()
        {
            if (OnEraseButtonClickEvent != null)
                OnEraseButtonClickEvent();
        }

        public void OnReloadButtonClick()
        {
            if (OnReloadButtonClickEvent != null)
                OnReloadButtonClickEvent();
        }

        /// <summary>
        /// The LevelData argument is passed as given, with no null check here.
        /// </summary>
        public void OnLevelComplete(LevelData levelData)
        {
            if (OnLevelCompleteEvent != null)
                OnLevelCompleteEvent(levelData);
        }

        public void OnCardLevelComplete()
        {
            if (OnCardLevelCompleteEvent != null)
                OnCardLevelCompleteEvent();
        }

        public void OnCardLevelLose()
        {
            if (OnCardLevelLoseEvent != null)
                OnCardLevelLoseEvent();
        }

        public void OnConstraintClose()
        {
            if (OnConstraintCloseEvent != null)
                OnConstraintCloseEvent();
        }

        public void OnShowHistoryScren(string key)
        {
            if (OnShowHistoryScrenEvent != null)
                OnShowHistoryScrenEvent(key);

        }

        public void OnWinLevelCommand()
        {
            if (OnWinLevelCommandEvent != null)
                OnWinLevelCommandEvent();
        }

        public void OnWinLevelWithScoreCommand(int score)
        {
            if (OnWinLevelWithScoreCommandEvent != null)
                OnWinLevelWithScoreCommandEvent(score);
        }

        /// <summary>
        /// Forwards the four values in the same order as the parameters.
        /// </summary>
        public void OnSaveProfileNewData(int hintCount, int eraseCount, int wotchCount, float score)
        {
            if (OnSaveProfileNewDataEvent != null)
                OnSaveProfileNewDataEvent(hintCount, eraseCount, wotchCount, score);
        }

        public void OnChangeHintCount(int hintCount)
        {
            if (OnChangeHintCountEvent != null)
                OnChangeHintCountEvent(hintCount);
        }

        /// <summary>
        /// Despite its parameter name, the value goes to OnChangeEraseCountEvent, not to the
        /// hint-count field.
        /// </summary>
        public void OnChangeEraseCount(int hintCount)
        {
            if (OnChangeEraseCountEvent != null)
                OnChangeEraseCountEvent(hintCount);
        }

        public void OnWotchCountChange(int wotchCount)
        {
            if (OnWotchCountChangeEvent != null)
                OnWotchCountChangeEvent(wotchCount);
        }

        public void OnCristalFaund()
        {
            if (OnCristalFaundEvent != null)
                OnCristalFaundEvent();
        }

        /// <summary>
        /// Level number, chapter and index go out in that order.
        /// </summary>
        public void OnBonuselevelLoad(int levelNumber, string chapter, int index)
        {
            if (OnBonuselevelLoadEvent != null)
                OnBonuselevelLoadEvent(levelNumber, chapter, index);
        }



        /// <summary>
        /// When the flag is omitted, handlers get false for it.
        /// </summary>
        public void OnMatchThreeItemMoveFinish(MatchThreeCell ACell, MatchThreeCell BCell, bool isMovedByHand = false)
        {
            if (OnMatchThreeItemMoveFinishEvent != null)
                OnMatchThreeItemMoveFinishEvent(ACell, BCell, isMovedByHand);
        }

        public void OnMatchThreeLevelBuildComplete()
        {
            if (OnMatchThreeLevelBuildCompleteEvent != null)
                OnMatchThreeLevelBuildCompleteEvent();
        }




        #region Event Holder LandscapeBuilder
        /// <summary>
        /// Row is sent before column.
        /// </summary>
        public void OnCellEmpty(int row, int colum)
        {
            if (OnCellEmptyEvent != null)
                OnCellEmptyEvent(row, colum);
        }

        public void OnBombActive(LevelItem element)
        {
            if (OnBombActiveEvent != null)
                OnBombActiveEvent(element);
        }

        #endregion Event Holder LandscapeBuilder

        /// <summary>
        /// Returns the last handler's result. With no handler the input comes back unchanged, so
        /// passing (3, 4) yields (3, 4).
        /// </summary>
        public Vector2 OnLeavesEndDrag(Vector2 pos)
        {
            if (OnLeavesEndDragEvent != null)
                return OnLeavesEndDragEvent(pos);
            // This is the fallback when nothing is subscribed.
            return pos;
        }

        public void OnCellsStateCheck(MatchThreeCell Acell, MatchThreeCell Bcell)
        {
            if (OnCellsStateCheckEvent != null)
                OnCellsStateCheckEvent(Acell, Bcell);
        }

        /// <summary>
        /// The byte passes through unchecked.
        /// </summary>
        public void OnSetMode(byte mode)
        {
            if (OnSetModeEvent != null)
                OnSetModeEvent(mode);
        }

        /// <summary>
        /// The volume float is forwarded without clamping, so any range limits belong to the
        /// handlers.
        /// </summary>
        public void OnSetMusicVolume(float volume)
        {
            if (OnSetMusicVolumeEvent != null)
                OnSetMusicVolumeEvent(volume);
        }

        public void OnSetSoundVolume(float volume)
        {
            if (OnSetSoundVolumeEvent != null)
                OnSetSoundVolumeEvent(volume);
        }

        public void OnSetVSDifficulty(float value)
        {
            if (OnSetVSDifficultyEvent != null)
                OnSetVSDifficultyEvent(value);
        }

        public void OnSetFullScreen(bool value)
        {
            if (OnSetFullScreenEvent != null)
                OnSetFullScreenEvent(value);
        }

        public void OnSetSystemCursor(bool value)
        {
            if (OnSetSystemCursorEvent != null)
                OnSetSystemCursorEvent(value);
        }

        public void OnAddHint(int value)
        {
            if (OnAddHintEvent != null)
                OnAddHintEvent(value);
        }

        public void OnAddWatch(int value)
        {
            if (OnAddWatchEvent != null)
                OnAddWatchEvent(value);
        }

        /// <summary>
        /// Raises OnLoadMapControllerEvent. The wrapper and field names differ.
        /// </summary>
        public void OnLoadContrillerMap()
        {
            if (OnLoadMapControllerEvent != null)
                OnLoadMapControllerEvent();
        }

        public void OnShowMainMenu()
        {
            if (OnShowMainMenuEvent != null)
                OnShowMainMenuEvent();
        }

        /// <summary>
        /// The parameter is named time but is sent to the moves-text field.
        /// </summary>
        public void OnChangeMovesInIngamePanel(string time)
        {
            if (OnChangeMovesInIngamePanelEvent != null)
                OnChangeMovesInIngamePanelEvent(time);

        }

        public void OnRotatePeplet()
        {
            if (OnRotatePepletEvent != null)
                OnRotatePepletEvent();
        }

        public void OnRotatePepletStart()
        {
            if (OnRotatePepletStartEvent != null)
                OnRotatePepletStartEvent();
        }

        /// <summary>
        /// Forwards the item and the sameColor flag.
        /// </summary>
        public void OnCheckFinish(PeplineItem item, bool sameColor)
        {
            if (OnCheckFinishEvent != null)
                OnCheckFinishEvent(item, sameColor);
        }

        public void OnMirrorFragment(int chapter, int maxChapterFragments)
        {
            if (OnMirrorFragmentEvent != null)
                OnMirrorFragmentEvent(chapter, maxChapterFragments);
        }

        /// <summary>
        /// The flag defaults to false, mirroring OnNextChapter.
        /// </summary>
        public void OnLoadMap(int chapterNumber, bool isActiveAfterPuzzle = false)
        {
            if (OnLoadMapEvent != null)
                OnLoadMapEvent(chapterNumber, isActiveAfterPuzzle);

        }

        public void OnExitToMap()
        {
            if (OnExitToMapEvent != null)
                OnExitToMapEvent();
        }

        public void OnSetStarCount(int starCount)
        {
            if (OnSetStarCountEvent != null)
                OnSetStarCountEvent(starCount);
        }

        public void OnRfreshMirrorFragment()
        {
            if (OnRfreshMirrorFragmentEvent != null)
                OnRfreshMirrorFragmentEvent();
        }

        public void OnSplashScreenComplete()
        {
            if (OnSplashScreenCompleteEvent != null)
                OnSplashScreenCompleteEvent();
        }

        /// <summary>
        /// Forwards the cell and the int unchanged.
        /// </summary>
        public void OnFactoryAction(MatchThreeCell cell, int needNewAnchor)
        {
            if (OnFactoryActionEvent != null)
                OnFactoryActionEvent(cell, needNewAnchor);
        }

        /// <summary>
        /// Raises OnSwapTwoCellsEnvent. Note the field's spelling when subscribing.
        /// </summary>
        public void OnSwapTwoCells(MatchThreeCell Acell, MatchThreeCell BCell)
        {
            if (OnSwapTwoCellsEnvent != null)
                OnSwapTwoCellsEnvent(Acell, BCell);
        }

        /// <summary>
        /// Returns the last handler's bool, or false when none is attached.
        /// </summary>
        public bool OnAnalyzAllCellsInColumn(MatchThreeCell Acell)
        {
            if (OnAnalyzAllCellsInColumnEvent != null)
                return OnAnalyzAllCellsInColumnEvent(Acell);

            // This is the fallback for an empty list.
            return false;
        }

        /// <summary>
        /// Returns the last handler's cell. With no handler it builds a new MatchThreeCell instead
        /// of returning null, so callers always get an object from this path.
        /// </summary>
        public MatchThreeCell OnCheckBottom(MatchThreeCell cell, int coef)
        {
            if (OnCheckBottomEvent != null)
                return OnCheckBottomEvent(cell, coef);
            else
                return new MatchThreeCell();
        }




        public void OnEraseActivate()
        {
            if (OnEraseActivateEvent != null)
                OnEraseActivateEvent();
        }

        public void OnShowTutorial(TutorialData data)
        {
            if (OnShowTutorialEvent != null)
                OnShowTutorialEvent(data);
        }

        /// <summary>
        /// Raises OnCloseStepTutorialEvent. The wrapper name is shorter than the field's.
        /// </summary>
        public void OnCloseStep()
        {
            if (OnCloseStepTutorialEvent != null)
                OnCloseStepTutorialEvent();
        }

        /// <summary>
        /// Returns the last handler's step, or -1 when nothing answers. A caller can tell the two
        /// apart only if handlers never return -1 themselves.
        /// </summary>
        public int OnGetTutorialStep()
        {
            if (OnGetTutorialStepEvent != null)
                return OnGetTutorialStepEvent();

            // This is the fallback value when the list is empty.
            return -1;
        }

        /// <summary>
        /// Forwards the text list, the step and the button flag in that order.
        /// </summary>
        public void OnShowTutorialText(List<string> texts, int tutorialStep, bool needOkBtn)
        {
            if (OnShowTutorialTextEvent != null)
                OnShowTutorialTextEvent(texts, tutorialStep, needOkBtn);
        }

        public void OnSetTutorialStep()
        {
            if (OnSetTutorialStepEvent != null)
                OnSetTutorialStepEvent();
        }

        public void OnEraseDeactivate()
        {
            if (OnEraseDeactivateEvent != null)
                OnEraseDeactivateEvent();
        }

        public void OnReloadProgres()
        {
            if (OnReloadProgresEvent != null)
                OnReloadProgresEvent();
        }

        /// <summary>
        /// Carries the current erase state as a bool.
        /// </summary>
        public void OnEraseChange(bool currentState)
        {
            if (OnEraseChangeEvent != null)
                OnEraseChangeEvent(currentState);
        }

        public void OnActionPending(bool currentState)
        {
            if (OnActionPendingEvent != null)
                OnActionPendingEvent(currentState);
        }

        public void OnEraseCell(MatchThreeCell cell)
        {
            if (OnEraseCellEvent != null)
                OnEraseCellEvent(cell);
        }

        /// <summary>
        /// The second cell defaults to null, so OnBombCollaps(a) delivers (a, null) and handlers
        /// must accept a missing second cell.
        /// </summary>
        public void OnBombCollaps(MatchThreeCell Acell, MatchThreeCell Bcell = null)
        {
            if (OnBombCollapsEvent != null)
                OnBombCollapsEvent(Acell, Bcell);
        }

        public void OnUnloadLevel()
        {
            if (OnUnloadLevelEvent != null)
                OnUnloadLevelEvent();
        }

        /// <summary>
        /// The onfinish callback goes out unchanged. With no handler nobody calls it, and code that
        /// waits on it to continue never continues.
        /// </summary>
        public void OnShowLevelBegin(string main, List<string> subSprites, Action onfinish)
        {
            if (OnShowLevelBeginEvent != null)
                OnShowLevelBeginEvent(main, subSprites, onfinish);
        }

        /// <summary>
        /// The counts and sprites arrays are passed as given. Nothing checks that their lengths
        /// match.
        /// </summary>
        public void OnSetTaskMatchThree(int[] counts, Sprite[] sprites)
        {
            if (OnSetTaskMatchThreeEvent != null)
                OnSetTaskMatchThreeEvent(counts, sprites);
        }

        /// <summary>
        /// Omitting the last argument sends (0, 0, 0) as the Vector3.
        /// </summary>
        public void OnM3CollectTaskItem(ItemData itemData, int currentCounter, Vector3 gnomeScale = default(Vector3))
        {
            if (OnM3CollectTaskItemEvent != null)
                OnM3CollectTaskItemEvent(itemData, currentCounter, gnomeScale);
        }

        public void OnM3ChangeTaskCounter(int counterIndex)
        {
            if (OnM3ChangeTaskCounterEvent != null)
                OnM3ChangeTaskCounterEvent(counterIndex);
        }

        public void OnReloadIngamePanel()
        {
            if (OnReloadIngamePanelEvent != null)
                OnReloadIngamePanelEvent();
        }

        public void OnRainbowProgressLineChange(float coef)
        {
            if (OnRainbowProgressLineChangeEvent != null)
                OnRainbowProgressLineChangeEvent(coef);
        }

        public void OnLOadMirrorRoom()
        {
            if (OnLOadMirrorRoomEvent != null)
                OnLOadMirrorRoomEvent();
        }




        //TutorialMessage

        public void OnShowMatchThreeTutorial(List<GameObject> tmpList = null, bool isLevelStart = false)
        {
            // When called with no arguments, handlers receive a null list and false, so they must
            // treat a null list as possible.
            if (OnShowMatchThreeTutorialEvent != null)
                OnShowMatchThreeTutorialEvent(tmpList, isLevelStart);
        }

        /// <summary>
        /// Returns the last handler's level, or -1 when none is attached.
        /// </summary>
        public int OnGetCurrentLevel()
        {
            if (OnGetCurrentLevelEvent != null)
                return OnGetCurrentLevelEvent();

            // This is the fallback for an empty list.
            return -1;
        }

        /// <summary>
        /// The value is an int despite the Bool in the name, and it is passed on unchanged.
        /// </summary>
        public void OnChangeNeedAnchorBool(int needAnchor)
        {
            if (OnChangeNeedAnchorBoolEvent != null)
                OnChangeNeedAnchorBoolEvent(needAnchor);
        }

        /// <summary>
        /// The start and stop wrappers for the potential-match check use separate lists, each
        /// raised only by its own method.
        /// </summary>
        public void OnStartCheckForPotentialMatches()
        {
            if (OnStartCheckForPotentialMatchesEvent != null)
                OnStartCheckForPotentialMatchesEvent();
        }

        public void OnStopCheckForPotentialMatches()
        {
            if (OnStopCheckForPotentialMatchesEvent != null)
                OnStopCheckForPotentialMatchesEvent();
        }

        public void OnMoveEnd()
        {
            if (OnMoveEndEvent != null)
                OnMoveEndEvent();
        }

        public void OnResumTimer()
        {
            if (OnResumTimerEvent != null)
                OnResumTimerEvent();
        }

        public void OnBuildLevelComplite()
        {
            if (OnBuildLevelCompliteEvent != null)
                OnBuildLevelCompliteEvent();
        }

        /// <summary>
        /// With no argument, handlers receive a null callback and must check it before invoking it.
        /// </summary>
        public void OnShowLoadingScreen(Action invock = null)
        {
            if (OnShowLoadingScreenEvent != null)
                OnShowLoadingScreenEvent(invock);
        }

        public void OnGrassTextCounterChange()
        {
            if (OnGrassTextCounterChangeEvent != null)
                OnGrassTextCounterChangeEvent();
        }

        public void OnCloseAllWindows()
        {
            if (OnCloseAllWindowsEvent != null)
                OnCloseAllWindowsEvent();
        }

        public void OnNetClick(string message)
        {
            if (OnNetClickEvent != null)
                OnNetClickEvent(message);
        }

        public void OnPepletClick()
        {
            if (OnPepletClickEvent != null)
                OnPepletClickEvent();
        }

        /// <summary>
        /// The flag is sent as given.
        /// </summary>
        public void OnShowHidBlock(bool show)
        {
            if (OnShowHidBlockEvent != null)
                OnShowHidBlockEvent(show);
        }

        public void OnAnimUnlockComplite()
        {
            if (OnAnimUnlockCompliteEvent != null)
                OnAnimUnlockCompliteEvent();
        }

        public void OnPuzzleFadeFinish()
        {
            if (OnPuzzleFadeFinishEvent != null)
                OnPuzzleFadeFinishEvent();
        }

        public void OnAnimUnlockStart()
        {
            if (OnAnimUnlockStartEvent != null)
                OnAnimUnlockStartEvent();
        }

        public void OnRestartButtonChangeInteractable(bool isInteractable)
        {
            if (OnRestartButtonChangeInteractableEvent != null)
                OnRestartButtonChangeInteractableEvent(isInteractable);
        }

        public void OnMatchThreeItemsActivityChangeColiders(bool active)
        {
            if (OnMatchThreeItemsActivityChangeColidersEvent != null)
                OnMatchThreeItemsActivityChangeColidersEvent(active);
        }

        /// <summary>
        /// The callback is forwarded and runs only if a handler invokes it.
        /// </summary>
        public void OnShowBuyWindow(int chapterNumber, int countFragment, Action onFinish)
        {
            if (OnShowBuyWindowEvent != null)
                OnShowBuyWindowEvent(chapterNumber, countFragment, onFinish);
        }

        public void OnShowPuzzleWindow(int puzzles)
        {
            if (OnShowPuzzleWindowEvent != null)
                OnShowPuzzleWindowEvent(puzzles);
        }

        public void OnShowStarMenu()
        {
            if (OnShowStarMenuEvent != null)
                OnShowStarMenuEvent();
        }

        /// <summary>
        /// Omitting both arguments sends TaskWindowTab.Quest and false.
        /// </summary>
        public void OnShowStarMenuWindow(TaskWindowTab tab = TaskWindowTab.Quest, bool hideAnother = false)
        {
            if (OnShowStarMenuWindowEvent != null)
                OnShowStarMenuWindowEvent(tab, hideAnother);
        }

        public void OnMouseDownAction(bool isDown)
        {
            if (OnMouseDownActionEvent != null)
                OnMouseDownActionEvent(isDown);
        }

        /// <summary>
        /// Forwards the position and the hide flag.
        /// </summary>
        public void OnShowHammerHighLight(Vector3 currentPos, bool needHide)
        {
            if (OnShowHammerHighLightEvent != null)
                OnShowHammerHighLightEvent(currentPos, needHide);
        }

        public void OnItemMatchFactory()
        {
            if (OnItemMatchFactoryEvent != null)
                OnItemMatchFactoryEvent();
        }

        /// <summary>
        /// A separate list from OnItemActiveByBotEvent, though both carry a LevelItem.
        /// </summary>
        public void OnBotClick(LevelItem hoElement)
        {
            if (OnBotClickEvent != null)
                OnBotClickEvent(hoElement);
        }

        public void OnBotClickHalves(Vector3 position)
        {
            if (OnBotClickHalvesEvent != null)
                OnBotClickHalvesEvent(position);
        }

        public void OnRestartBot()
        {
            if (OnRestartBotEvent != null)
                OnRestartBotEvent();
        }

        /// <summary>
        /// The last argument defaults to -1, so OnChangeSiluetItems(list, true) sends (list, true,
        /// -1).
        /// </summary>
        public void OnChangeSiluetItems(List<Sprite> sprites, bool isFirstTime, int firstBigSmallPair = -1)
        {
            if (OnChangeSiluetItemsEvent != null)
                OnChangeSiluetItemsEvent(sprites, isFirstTime, firstBigSmallPair);
        }

        /// <summary>
        /// Unlike OnChangeSiluetItems, this has no default for the last argument. It raises
        /// OnChangeWordsEvent, whose field name ends in s.
        /// </summary>
        public void OnChangeWord(List<string> words, bool isFirstTime, int firstBigSmallPair)
        {
            if (OnChangeWordsEvent != null)
                OnChangeWordsEvent(words, isFirstTime, firstBigSmallPair);
        }

        /// <summary>
        /// Returns the last handler's sprite list, or null with no handler. Callers must check for
        /// null before iterating.
        /// </summary>
        public List<Sprite> OnGenerateSquareTile(string spritePrefix, MatchThreeElementType tileType)
        {
            if (OnGenerateSquareTileEvent != null)
                return OnGenerateSquareTileEvent(spritePrefix, tileType);

            // This is the fallback when nothing is attached.
            return null;
        }

        public void OnHelpButtonClick()
        {
            if (OnHelpButtonClickEvent != null)
                OnHelpButtonClickEvent();
        }

        /// <summary>
        /// Sends the counter and the coefficient in that order.
        /// </summary>
        public void OnChangeTaskCounterOnM3(int currentCounter, int coef)
        {
            if (OnChangeTaskCounterOnM3Event != null)
                OnChangeTaskCounterOnM3Event(currentCounter, coef);
        }

        public void OnBombDone()
        {
            if (OnBombDoneEvent != null)
                OnBombDoneEvent();
        }

        public void OnSkipCardButtonClick()
        {
            if (OnSkipCardButtonClickEvent != null)
                OnSkipCardButtonClickEvent();
        }

        /// <summary>
        /// Both this and BlockAllCards lack the On prefix, but behave like every other wrapper.
        /// </summary>
        public void UpdateStarCount()
        {
            if (UpdateStarCountEvent != null)
                UpdateStarCountEvent();

        }

        public void BlockAllCards()
        {
            if (BlockAllCardsEvent != null)
                BlockAllCardsEvent();
        }

        /// <summary>
        /// Stop, wait and resume are three independent lists. Raising one does not trigger the
        /// others.
        /// </summary>
        public void OnBotStop()
        {
            if (OnBotStopEvent != null)
                OnBotStopEvent();
        }

        public void OnBotWait()
        {
            if (OnBotWaitEvent != null)
                OnBotWaitEvent();
        }

        public void OnBotResume()
        {
            if (OnBotResumeEvent != null)
                OnBotResumeEvent();
        }

        /// <summary>
        /// Forwards the position and the two target flags.
        /// </summary>
        public void ShowMagicForCard(Vector3 position, bool isTargetCounter, bool isTargetPlayerPortrait)
        {
            if (ShowMagicForCardEvent != null)
                ShowMagicForCardEvent(position, isTargetCounter, isTargetPlayerPortrait);
        }

        public void ShowBattleAnimation()
        {
            if (ShowBattleAnimationEvent != null)
                ShowBattleAnimationEvent();
        }

        public void OnStartBot()
        {
            if (OnStartBotEvent != null)
                OnStartBotEvent();
        }

        /// <summary>
        /// Replaces a single sprite identified by the int key. The whole-list change goes through
        /// OnChangeSiluetItems instead.
        /// </summary>
        public void OnChangeImageInSiluet(Sprite replace, bool isFirstTime, int keyPair)
        {
            if (OnChangeImageInSiluetEvent != null)
                OnChangeImageInSiluetEvent(replace, isFirstTime, keyPair);
        }

        public void OnChangeStringInWords(string replace, bool isFirstTime, int keyPair)
        {
            if (OnChangeStringInWordsEvent != null)
                OnChangeStringInWordsEvent(replace, isFirstTime, keyPair);
        }

        public void OnChangeEraseClickable(bool value)
        {
            if (OnChangeEraseClickableEvent != null)
                OnChangeEraseClickableEvent(value);
        }

        /// <summary>
        /// Both flags default to false, so OnSwapCollapse(a, b) sends (a, b, false, false).
        /// </summary>
        public void OnSwapCollapse(MatchThreeCell ACell, MatchThreeCell BCell,
            bool isMovedByHand = false, bool isBalloonMove = false)
        {
            if (OnSwapCollapseEvent != null)
                OnSwapCollapseEvent(ACell, BCell, isMovedByHand, isBalloonMove);
        }

        public void OnSetIsFalling(bool isFalling)
        {
            if(OnSetIsFallingEvent != null)
                OnSetIsFallingEvent(isFalling);
        }

        /// <summary>
        /// The parameter is named isFalling, but its value goes to OnSetMoveStartEvent, not to
        /// OnSetIsFallingEvent.
        /// </summary>
        public void OnSetMoveStart(bool isFalling)
        {
            if (OnSetMoveStartEvent != null)
                OnSetMoveStartEvent(isFalling);
        }

        public void OnShowAutoHint()
        {
            if (OnShowAutoHintEvent != null)
                OnShowAutoHintEvent();
        }

        public void OnShowAutoHintForFalseCard()
        {
            if (OnShowAutoHintForFalseCardEvent != null)
                OnShowAutoHintForFalseCardEvent();
        }

        /// <summary>
        /// Item index first, then price.
        /// </summary>
        public void OnScrollSBLocation(int itemIndex, int upgradePrice)
        {
            if (OnScrollSBLocationEvent != null)
                OnScrollSBLocationEvent(itemIndex, upgradePrice);
        }

        /// <summary>
        /// The int and the flag are forwarded unchanged.
        /// </summary>
        public void OnSetActivateButton(int tempButton, bool active)
        {
            if (OnSetActivateButtonEvent != null)
                OnSetActivateButtonEvent(tempButton, active);
        }

        public void OnSetIsMouseOver(bool active)
        {
            if (OnSetIsMouseOverEvent != null)
                OnSetIsMouseOverEvent(active);
        }

        public void OnShowSBTutorial()
        {
            if (OnShowSBTutorialEvent != null)
                OnShowSBTutorialEvent();
        }

        public void OnFinishUpgrade()
        {
            if (OnFinishUpgradeEvent != null)
                OnFinishUpgradeEvent();
        }

        public void OnSetAvatarIndex(int index)
        {
            if (OnSetAvatarIndexEvent != null)
                OnSetAvatarIndexEvent(index);
        }

        public void OnSetBotAvatar(int index)
        {
            if (OnSetBotAvatarEvent != null)
                OnSetBotAvatarEvent(index);
        }

        public void OnShowChoiceAvatarWindow()
        {
            if (OnShowChoiceAvatarWindowEvent != null)
            {
                OnShowChoiceAvatarWindowEvent();
            }
        }

        public void SetHintActive(bool isHintActive)
        {
            if (SetHintActiveEvent != null)
            {
                SetHintActiveEvent(isHintActive);
            }
        }

        public void OnShowStarBuyTutorial()
        {
            if (OnShowStarBuyTutorialEvent != null)
            {
                OnShowStarBuyTutorialEvent();
            }
        }

        public void OnShowDecryptionPuzzleTutorial()
        {
            if (OnShowDecryptionPuzzleTutorialEvent != null)
            {
                OnShowDecryptionPuzzleTutorialEvent();
            }
        }

        /// <summary>
        /// Raises OnShowAssemblyPuzzleTutorialEvent. Note the wrapper's spelling at call sites.
        /// </summary>
        public void OnShowAssemlyPuzzleTutorial()
        {
            if (OnShowAssemblyPuzzleTutorialEvent != null)
            {
                OnShowAssemblyPuzzleTutorialEvent();
            }
        }
        /// <summary>
        /// The flag defaults to false when omitted.
        /// </summary>
        public void OnSetActiveRightPuzzlePanel(int chapter, bool isActiveAfterPuzzle = false)
        {
            if (OnSetActiveRightPuzzlePanelEvent != null)
            {
                OnSetActiveRightPuzzlePanelEvent(chapter, isActiveAfterPuzzle);
            }
        }

        public void OnSetCurrentCHapterNumber(int chapter)
        {
            if (OnSetCurrentCHapterNumberEvent != null)
                OnSetCurrentCHapterNumberEvent(chapter);
        }

        public void OnSetActiveMainMenuEffects(bool active)
        {
            if (OnSetActiveMainMenuEffectsEvent != null)
                OnSetActiveMainMenuEffectsEvent(active);
        }

        public void OnSetActiveSkipPuzzleButton(bool value)
        {
            if (OnSetActiveSkipPuzzleButtonEvent != null)
                OnSetActiveSkipPuzzleButtonEvent(value);
        }

        public void OnSkipPuzzleButtonAction()
        {
            if (OnSkipPuzzleButtonActionEvent != null)
                OnSkipPuzzleButtonActionEvent();
        }

        public void OnSetActiveStarBuildingControls(bool value)
        {
            if (OnSetActiveStarBuildingControlsEvent != null)
                OnSetActiveStarBuildingControlsEvent(value);
        }

        public void OnSetActiveHubButton(bool value)
        {
            if (OnSetActiveHubButtonEvent != null)
                OnSetActiveHubButtonEvent(value);
        }

        public void OnDestroyM3Level()
        {
            if (OnDestroyM3LevelEvent != null)
            {
                OnDestroyM3LevelEvent();
            }

        }

        public void OnResumePipelineTimer()
        {
            if (OnResumePipelineTimerEvent != null)
                OnResumePipelineTimerEvent();
        }

        /// <summary>
        /// Returns the last handler's chapter, or -1 when no handler is attached.
        /// </summary>
        public int OnRequestCurrentOpenedChapter()
        {
            if (OnRequestCurrentOpenedChapterEvent != null)
            {
                return OnRequestCurrentOpenedChapterEvent();
            }

            // This is the fallback for an empty list.
            return -1;
        }

        public void OnSetActiveToStarBuildingMenu(bool value)
        {
            if (OnSetActiveToStarBuildingMenuEvent != null)
                OnSetActiveToStarBuildingMenuEvent(value);
        }

        public void OnChangeCardMoving(bool value)
        {
            if (OnChangeCardMovingEvent != null)
                OnChangeCardMovingEvent(value);
        }

        public void OnBoxClick(int value)
        {
            if(OnBoxClickEvent != null)
            {
                OnBoxClickEvent(value);
            }
        }

        public void OnBoxEnter(int value)
        {
            if (OnBoxEnterEvent != null)
            {
                OnBoxEnterEvent(value);
            }
        }

        /// <summary>
        /// Returns the last handler's position. With no handler it returns Vector3.zero, which
        /// looks the same as a real position at the origin.
        /// </summary>
        public Vector3 OnGetBoxPosition(int value)
        {
            if (OnGetBoxPositionEvent != null)
            {
                return OnGetBoxPositionEvent(value);
            }

            // This is the fallback when the list is empty.
            return Vector3.zero;
        }

        public void OnDecreaseBoxCount(int value)
        {
            if(OnDecreaseBoxCountEvent != null)
            {
                OnDecreaseBoxCountEvent(value);
            }
        }

        public void OnSetEraseInteractable(bool value)
        {
            if (OnSetEraseInteractableEvent != null)
                OnSetEraseInteractableEvent(value);
        }

        public void OnSetGamePaused(bool value)
        {
            if (OnSetGamePausedEvent != null)
            {
                OnSetGamePausedEvent(value);
            }
        }

        public void OnSetBackground(Sprite sprite)
        {
            if (OnSetBackgroundEvent != null)
            {
                OnSetBackgroundEvent(sprite);
            }
        }

        /// <summary>
        /// Returns the last handler's prefab, or null without a handler, so callers must check
        /// before instantiating.
        /// </summary>
        public GameObject OnGetMatchTheeElementPrefab(MatchThreeElementType currentType)
        {
            if (OnGetMatchTheeElementPrefabEvent != null)
            {
                return OnGetMatchTheeElementPrefabEvent(currentType);
            }

            // This is the fallback for an empty list.
            return null;
        }

        public void OnToggleGamePanel(bool value)
        {
            if (OnToggleGamePanelEvent != null)
            {
                OnToggleGamePanelEvent(value);
            }
        }

        #endregion Event Holder Ingame


        /// <summary>
        /// Raises OnCoinFlyEvent with the start position and count.
        /// </summary>
        public void DoFlyCoin(Vector3 startPosition, int count)
        {
            if (OnCoinFlyEvent != null)
                OnCoinFlyEvent(startPosition, count);
        }

        /// <summary>
        /// Forwards the sprite array and two flags in parameter order.
        /// </summary>
        public void OnShowOutOfMovesWindow(Sprite[] tasks , bool isFirstCoplete, bool isSecondCoplete)
        {
            if (OnShowOutOfMovesWindowEvent != null)
                OnShowOutOfMovesWindowEvent(tasks, isFirstCoplete, isSecondCoplete);
        }

        public void OnToggleMatchControls(bool value)
        {
            if (OnToggleMatchControlsEvent != null)
                OnToggleMatchControlsEvent(value);
        }

        /// <summary>
        /// Takes no arguments. OnLevelLosePostAction is a separate list.
        /// </summary>
        public void OnOutOfMoves()
        {
            if(OnOutOfMovesEvent != null)
            {
                OnOutOfMovesEvent();
            }
        }

        public void OnLevelLosePostAction()
        {
            if (OnLevelLosePostActionEvent != null)
            {
                OnLevelLosePostActionEvent();
            }
        }


        #region Event Holder Map
        /// <summary>
        /// Forwards the int id unchanged.
        /// </summary>
        public void OnDialogBegin(int gamestageId)
        {
            if (OnDialogBeginEvent != null)
                OnDialogBeginEvent(gamestageId);
        }

        public void OnDialogReady()
        {
            if (OnDialogReadyEvent != null)
                OnDialogReadyEvent();
        }

        /// <summary>
        /// Raises OnCloseDialogPanelEvent. OnDialogPanelClosed raises a different list, so
        /// listeners on one are not told through the other.
        /// </summary>
        public void CloseDialogPanel()
        {
            if (OnCloseDialogPanelEvent != null)
                OnCloseDialogPanelEvent();
        }

        public void OnDialogPanelClosed()
        {
            if (OnDialogPanelClosedEvent != null)
                OnDialogPanelClosedEvent();
        }

        /// <summary>
        /// Click and skip use separate lists.
        /// </summary>
        public void DialogClick()
        {
            if(OnDialogClickEvent != null)
            {
                OnDialogClickEvent();
            }
        }

        public void DialogSkip()
        {
            if (OnDialogSkipEvent != null)
            {
                OnDialogSkipEvent();
            }
        }

        /// <summary>
        /// Passes the speech list and speaker name. The list instance is shared by all handlers.
        /// </summary>
        public void OnSpeechesAvailable(List<ISpeech> speeches, string speaker)
        {
            if (OnSpeechesAvailableEvent != null)
            {
                OnSpeechesAvailableEvent(speeches, speaker);
            }
        }

        public void OnShowMapHubChapterWindow(string chapterId)
        {
            if (OnShowMapHubChapterWindowEvent != null)
            {
                OnShowMapHubChapterWindowEvent(chapterId);
            }
        }

        public void OnDeactiveMapHubController()
        {
            if (OnDeactiveMapHubControllerEvent != null)
            {
                OnDeactiveMapHubControllerEvent();
            }
        }


        public void OnShowIngamePanel()
        {
            if (OnShowIngamePanelEvent != null)
            {
                OnShowIngamePanelEvent();
            }
        }

        public void OnActiveElementsForStarBuilding()
        {
            if (OnActiveElementsForStarBuildingEvent != null)
            {
                OnActiveElementsForStarBuildingEvent();
            }
        }

        public void ShowDialogPanel()
        {
            if (OnShowDialogPanelEvent != null)
            {
                OnShowDialogPanelEvent();
            }
        }

        /// <summary>
        /// Forwards the dialog id string unchanged.
        /// </summary>
        public void ShowDialog(string dialogId)
        {
            if (OnShowDialogEvent != null)
            {
                OnShowDialogEvent(dialogId);
            }
        }

        public void OnQuestComplete(string questId)
        {
            if (OnQuestCompleteEvent != null)
            {
                OnQuestCompleteEvent(questId);
            }
        }

        /// <summary>
        /// Forwards the text, sprite and duration.
        /// </summary>
        public void ShowNewTaskWindow(string text, Sprite image, float duration)
        {
            if (OnShowNewTaskWindowEvent != null)
            {
                OnShowNewTaskWindowEvent(text, image, duration);
            }
        }

        public void CloseNewTaskWindow()
        {
            if (OnCloseNewTaskWindowEvent != null)
            {
                OnCloseNewTaskWindowEvent();
            }
        }

        public void SetUpDialog(string[] speakers)
        {
            if (OnSetUpDialogEvent != null)
            {
                OnSetUpDialogEvent(speakers);
            }
        }

        /// <summary>
        /// Fills OnSetUpShoiceEvent. The field's spelling differs from this method's.
        /// </summary>
        public void SetUpChioce(string variant1content, string variant2content)
        {
            if (OnSetUpShoiceEvent != null)
            {
                OnSetUpShoiceEvent(variant1content, variant2content);
            }
        }

        /// <summary>
        /// Forwards the list and two strings in parameter order.
        /// </summary>
        public void SetUpExamination(List<ExaminationQuestionData> questionList, string suspectedCharacter, string background)
        {
            if (OnSetUpExaminationEvent != null)
            {
                OnSetUpExaminationEvent(questionList, suspectedCharacter, background);
            }
        }

        public void InitNewTaskWindow(string text, string imageKey)
        {
            if (OnInitNewTaskWindowEvent != null)
            {
                OnInitNewTaskWindowEvent(text, imageKey);
            }
        }

        public void OnChapterChanged()
        {
            if (OnChapterChangedEvent != null)
            {
                OnChapterChangedEvent();
            }
        }

        /// <summary>
        /// Returns the last handler's id, or null when none is attached.
        /// </summary>
        public string GetLevelBlockId(string mapPinId)
        {
            if (OnGetLevelBlockIdEvent != null)
            {
                return OnGetLevelBlockIdEvent(mapPinId);
            }

            // This is the fallback for an empty list.
            return null;
        }

        public void OnShowLevelPreview(int levelNumber, string chapter)
        {
            if (OnShowLevelPreviewEvent != null)
            {
                OnShowLevelPreviewEvent(levelNumber, chapter);
            }
        }

        /// <summary>
        /// This overload takes a string key and raises OnSetDialogBackgroundByKeyEvent.
        /// </summary>
        public void SetDialogBackground(string questId)
        {
            if (OnSetDialogBackgroundByKeyEvent != null)
            {
                OnSetDialogBackgroundByKeyEvent(questId);
            }
        }

        /// <summary>
        /// This overload takes a callback and a flag and raises OnSetDialogBackgroundByActionEvent.
        /// The procedure runs only if a handler calls it.
        /// </summary>
        public void SetDialogBackground(Action procedure, bool locationVisited)
        {
            if (OnSetDialogBackgroundByActionEvent != null)
            {
                OnSetDialogBackgroundByActionEvent(procedure, locationVisited);
            }
        }

        /// <summary>
        /// The speaker-in, set-position and speaker-out wrappers each feed their own list with the
        /// same string id.
        /// </summary>
        public void DialogSpeakerIn(string spekerId)
        {
            if (OnDialogSpeakerInEvent != null)
            {
                OnDialogSpeakerInEvent(spekerId);
            }
        }

        public void DialogSetSpeakerPosition(string spekerId)
        {
            if (OnDialogSetSpeakerPositionEvent != null)
            {
                OnDialogSetSpeakerPositionEvent(spekerId);
            }
        }

        public void DialogSpeakerOut(string spekerId)
        {
            if (OnDialogSpeakerOutEvent != null)
            {
                OnDialogSpeakerOutEvent(spekerId);
            }
        }

        /// <summary>
        /// The byte is passed through unchecked, and the callback depends on a handler to be
        /// called.
        /// </summary>
        public void FadeDilogCurtains(byte direction, Action onFinish)
        {
            if (OnFadeDilogCurtainsEvent != null)
            {
                OnFadeDilogCurtainsEvent(direction, onFinish);
            }
        }

        /// <summary>
        /// Permanent and temporary touch-handler toggles reach different lists.
        /// </summary>
        public void CameraTouchHandlerSetActive(bool value)
        {
            if (OnCameraTouchHandlerSetActiveEvent != null)
            {
                OnCameraTouchHandlerSetActiveEvent(value);
            }
        }

        public void CameraTouchHandlerSetActiveTemporary(bool value)
        {
            if (OnCameraTouchHandlerSetActiveTemporaryEvent != null)
            {
                OnCameraTouchHandlerSetActiveTemporaryEvent(value);
            }
        }

        public void OnMultiTouchSetActive(bool value)
        {
            if (OnMultiTouchSetActiveEvent != null)
            {
                OnMultiTouchSetActiveEvent(value);
            }
        }

        public void OnCameraZoomIn()
        {
            if (OnCameraZoomInEvent != null)
            {
                OnCameraZoomInEvent();
            }
        }

        public void OnCameraZoomOut()
        {
            if (OnCameraZoomOutEvent != null)
            {
                OnCameraZoomOutEvent();
            }
        }

        /// <summary>
        /// Clamped and unclamped zoom setters raise separate fields with the same float.
        /// </summary>
        public void SetCameraZoomClamped(float value)
        {
            if (OnSetCameraZoomClampedEvent != null)
            {
                OnSetCameraZoomClampedEvent(value);
            }
        }

        public void SetCameraZoom(float value)
        {
            if (OnSetCameraZoomEvent != null)
            {
                OnSetCameraZoomEvent(value);
            }
        }

        public void CameraRestoreDefaultZoom()
        {
            if(OnCameraRestoreDefaultZoomEvent != null)
            {
                OnCameraRestoreDefaultZoomEvent();
            }
        }

        /// <summary>
        /// Duration defaults to 1 and the callback to null, so CameraMoveTo(p) sends (p, 1, null).
        /// </summary>
        public void CameraMoveTo(Vector3 destination, float duration = 1, Action onMoveFinish = null)
        {
            if (OnCameraMoveToEvent != null)
            {
                OnCameraMoveToEvent(destination, duration, onMoveFinish);
            }
        }

        /// <summary>
        /// The second vector is forwarded as the normal. Defaults match CameraMoveTo.
        /// </summary>
        public void CameraMoveToOnSurface(Vector3 destination, Vector3 normal, float duration = 1, Action onMoveFinish = null)
        {
            if (OnCameraMoveToOnSurfaceEvent != null)
            {
                OnCameraMoveToOnSurfaceEvent(destination, normal, duration, onMoveFinish);
            }
        }

        /// <summary>
        /// The second vector is forwarded as the axis. Defaults match CameraMoveTo.
        /// </summary>
        public void CameraMoveToAlongAxis(Vector3 destination, Vector3 axis, float duration = 1, Action onMoveFinish = null)
        {
            if (OnCameraMoveToAlongAxisEvent != null)
            {
                OnCameraMoveToAlongAxisEvent(destination, axis, duration, onMoveFinish);
            }
        }

        /// <summary>
        /// With only a value, CameraZoomTo(v) sends (v, 1, null).
        /// </summary>
        public void CameraZoomTo(float value, float duration = 1, Action onMoveFinish = null)
        {
            if (OnCameraZoomToEvent != null)
            {
                OnCameraZoomToEvent(value, duration, onMoveFinish);
            }
        }

        /// <summary>
        /// Forwards the string argument unchanged.
        /// </summary>
        public void OnLoadLocationOverview(string patch)
        {
            if (OnLoadLocationOverviewEvent != null)
            {
                OnLoadLocationOverviewEvent(patch);
            }
        }

        public void OnCloseLocationOverview()
        {
            if (OnCloseLocationOverviewEvent != null)
            {
                OnCloseLocationOverviewEvent();
            }
        }

        /// <summary>
        /// Raises OnInitializationLocationOverviewEvent. The field's name differs from this
        /// wrapper's.
        /// </summary>
        public void OnInitializeLocationOverview(List<LocationOverviewToolBase> locationOverviewTools)
        {
            if (OnInitializationLocationOverviewEvent != null)
            {
                OnInitializationLocationOverviewEvent(locationOverviewTools);
            }
        }

        public void OnCollectToolLocOver(string toolName, bool isSpecialTool)
        {
            if (OnCollectToolLocOverEvent != null)
            {
                OnCollectToolLocOverEvent(toolName, isSpecialTool);
            }
        }

        /// <summary>
        /// Forwards the index, the target object, and the finish callback.
        /// </summary>
        public void OnScrollLocationOverview(int itemIndex, GameObject endObject,Action OnFinish)
        {
            if (OnScrollLocationOverviewEvent != null)
            {
                OnScrollLocationOverviewEvent(itemIndex, endObject, OnFinish);
            }
        }

        /// <summary>
        /// Forwards the name and two flags.
        /// </summary>
        public void OnCollectToolUi(string toolName, bool isSpecialTool, bool isInitialaze)
        {
            if(OnCollectToolUiEvent != null)
            {
                OnCollectToolUiEvent(toolName, isSpecialTool, isInitialaze);
            }
        }

        public void OnSetHintCount(int hintCount)
        {
            if (OnSetHintCountEvent != null)
            {
                OnSetHintCountEvent(hintCount);
            }
        }

        /// <summary>
        /// The callback defaults to null, so handlers must check it before calling it.
        /// </summary>
        public void OnShowHintAnimation(Vector3 animationPosition, int layerIndex, Action OnFinish = null)
        {
            if (OnShowHintAnimationEvent != null)
            {
                OnShowHintAnimationEvent(animationPosition, layerIndex, OnFinish);
            }
        }

        public void OnHotSpotInspected(string toolName)
        {
            if (OnHotSpotInspectedEvent != null)
            {
                OnHotSpotInspectedEvent(toolName);
            }
        }

        public void OnAllHotSpotInspected()
        {
            if (OnAllHotSpotInspectedEvent != null)
            {
                OnAllHotSpotInspectedEvent();
            }
        }

        public void OnLoadToolsInspectionPreset(string patch)
        {
            if (OnLoadToolsInspectionPresetEvent != null)
            {
                OnLoadToolsInspectionPresetEvent(patch);
            }
        }

        public void OnSetActiveFindToolComment(string toolName, bool isInitialize)
        {
            if (OnSetActiveFindToolCommentEvent != null)
            {
                OnSetActiveFindToolCommentEvent(toolName, isInitialize);
            }
        }

        public void OnSetProgressLineTI(float value)
        {
            if (OnSetProgressLineTIEvent != null)
            {
                OnSetProgressLineTIEvent(value);
            }
        }

        public void OnCloseToolsInspectionPreset()
        {
            if (OnCloseToolsInspectionPresetEvent != null)
            {
                OnCloseToolsInspectionPresetEvent();
            }
        }

        /// <summary>
        /// Raises OnAllToolsInspectedEvenet. The field's spelling differs from this method's.
        /// </summary>
        public void OnAllToolsInspected()
        {
            if (OnAllToolsInspectedEvenet != null)
            {
                OnAllToolsInspectedEvenet();
            }
        }

        public void OnSetActiveCanRotateTool(bool active)
        {
            if(OnSetActiveCanRotateToolEvent != null)
            {
                OnSetActiveCanRotateToolEvent(active);
            }
        }

        public void OnSetActiveParticalsObjects(bool active)
        {
            if (OnSetActiveParticalsObjectsEvent != null)
            {
                OnSetActiveParticalsObjectsEvent(active);
            }
        }

        /// <summary>
        /// Forwards the step number unchanged.
        /// </summary>
        public void ShowMapHubTutorial(int step)
        {
            if (OnShowMapHubTutorialEvent != null)
            {
                OnShowMapHubTutorialEvent(step);
            }
        }

        public void ShowNewMapPinVisible()
        {
            if (OnShowNewMapPinVisibleEvent != null)
            {
                OnShowNewMapPinVisibleEvent();
            }
        }

        public void OnSetActiveElementsForCameraMove(bool active)
        {
            if(OnSetActiveElementsForCameraMoveEvent != null)
            {
                OnSetActiveElementsForCameraMoveEvent(active);
            }
        }

        /// <summary>
        /// Chooses one of two lists by the flag and invokes only that one. MapPinsSetActive(true)
        /// runs OnSwitchMapPinsEvents, and MapPinsSetActive(false) runs OnDeactivateMapPinsEvent.
        /// </summary>
        public void MapPinsSetActive(bool active)
        {
            // The field is copied into a local first, so the one null check below covers whichever
            // list was chosen.
            Action callBack = null;
            if (active)
                callBack = OnSwitchMapPinsEvents;
            else
                callBack = OnDeactivateMapPinsEvent;

            // If the chosen list is empty, nothing happens for that flag, even when the other list
            // has handlers.
            if (callBack != null)
            {
                callBack();
            }
        }

        public void OnLoadFingerprintingTool(string patch)
        {
            if (OnLoadFingerprintingToolEvent != null)
            {
                OnLoadFingerprintingToolEvent(patch);
            }
        }

        public void OnLoadFingerprintingToolUI(string patch)
        {
            if (OnLoadFingerprintingToolUIEvent != null)
            {
                OnLoadFingerprintingToolUIEvent(patch);
            }
        }

        public void OnActiveButtonFP(string id)
        {
            if (OnActiveButtonFPEvent != null)
            {
                OnActiveButtonFPEvent(id);
            }
        }

        public void OnAllFingerZoneChecked()
        {
            if(OnAllFingerZoneCheckedEvent != null)
            {
                OnAllFingerZoneCheckedEvent();
            }
        }

        public void OnActiveFPButtons(string id)
        {
            if (OnActiveFPButtonsEvent != null)
            {
                OnActiveFPButtonsEvent(id);
            }
        }

        public void OnSetActiveCompleteFPButton(bool active)
        {
            if(OnSetActiveCompleteFPButtonEvent != null)
            {
                OnSetActiveCompleteFPButtonEvent(active);
            }
        }

        public void OnCloseFingerprinting()
        {
            if(OnCloseFingerprintingEvent != null)
            {
                OnCloseFingerprintingEvent();
            }
        }

        /// <summary>
        /// Raises OnCryptwriterPressDownAnimationEvent.
        /// </summary>
        public void OnCryptwriterPressDown()
        {
            if(OnCryptwriterPressDownAnimationEvent != null)
            {
                OnCryptwriterPressDownAnimationEvent();
            }
        }

        public void ShowFingerprintComparisonPanel(string key)
        {
            if(OnShowFingerprintComparisonPanelEvent != null)
            {
                OnShowFingerprintComparisonPanelEvent(key);
            }
        }

        /// <summary>
        /// Forwards the flag and two floats in parameter order.
        /// </summary>
        public void InintialzeCameraShaker(bool isMainCam, float amplitude, float duration)
        {
            if(OnInintialzeCameraShakerEvent != null)
            {
                OnInintialzeCameraShakerEvent(isMainCam, amplitude, duration);
            }
        }

        public void SetActiveCameraVibration(bool active)
        {
            if(OnSetActiveCameraVibrationEvent != null)
            {
                OnSetActiveCameraVibrationEvent(active);
            }
        }

        public void OnSetWorldCameraPosition(Vector2 position)
        {
            if(OnSetWorldCameraPositionEvent != null)
            {
                OnSetWorldCameraPositionEvent(position);
            }
        }

        /// <summary>
        /// The done callback runs only if a handler invokes it.
        /// </summary>
        public void OnRotateTool(Vector3 pos, Action done)
        {
            if(OnRotateToolEvent != null)
            {
                OnRotateToolEvent(pos, done);
            }
        }

        /// <summary>
        /// The parent defaults to null, so handlers must accept a missing Transform.
        /// </summary>
        public void OnCreateTutorialArrow(Vector3 arrowPosition, string playAnimation, Transform currentParent = null)
        {
            if (OnCreateTutorialArrowEvent != null)
            {
                OnCreateTutorialArrowEvent(arrowPosition, playAnimation, currentParent);
            }
        }

        public void OnDestroyTutorialArrow()
        {
            if (OnDestroyTutorialArrowEvent != null)
            {
                OnDestroyTutorialArrowEvent();
            }
        }

        /// <summary>
        /// Passes the NeonTutorialArrow object itself.
        /// </summary>
        public void OnCreateNeonTutorialArrow(NeonTutorialArrow arrowModel)
        {
            if (OnCreateNeonTutorialArrowEvent != null)
            {
                OnCreateNeonTutorialArrowEvent(arrowModel);
            }
        }

        public void OnDestroyNeonTutorialArrow()
        {
            if (OnDestroyNeonTutorialArrowEvent != null)
            {
                OnDestroyNeonTutorialArrowEvent();
            }
        }

        public void DialogBackAmbientSetActive(bool value)
        {
            if (OnDialogBackAmbientSetActiveEvent != null)
            {
                OnDialogBackAmbientSetActiveEvent(value);
            }
        }

        /// <summary>
        /// Forwards the key and the callback. Without a handler the callback is never called.
        /// </summary>
        public void ShowDialogZoom(string key, Action onFinish)
        {
            if (OnShowDialogZoomEvent != null)
            {
                OnShowDialogZoomEvent(key, onFinish);
            }
        }

        public void CloseDialogZoom()
        {
            if (OnCloseDialogZoomEvent != null)
            {
                OnCloseDialogZoomEvent();
            }
        }

        public void OnSetActiveHoTimerModifing(bool active)
        {
            if (OnSetActiveHoTimerModifingEvent != null)
            {
                OnSetActiveHoTimerModifingEvent(active);
            }
        }
        /// <summary>
        /// Forwards the float coefficient unchanged.
        /// </summary>
        public void OnHoTimerFillImage(float coef)
        {
            if (OnHoTimerFillImageEvent != null)
            {
                OnHoTimerFillImageEvent(coef);
            }
        }


        #endregion EventHolder



        #region StarBuilding Events
        /// <summary>
        /// The hub wrappers from here on have no arguments, except the last few. Each raises only
        /// its own field.
        /// </summary>
        public void ShowMainHub()
        {
            if (OnShowMainHubEvent != null)
            {
                OnShowMainHubEvent();
            }
        }

        public void ShowInventoryWindow()
        {
            if (OnShowInventoryWindowEvent != null)
            {
                OnShowInventoryWindowEvent();
            }
        }

        public void CloseInventoryWindow()
        {
            if (OnCloseInventoryWindowEvent != null)
            {
                OnCloseInventoryWindowEvent();
            }
        }


        public void ShowDocumentsWindow()
        {
            if (OnShowDocumentsWindowEvent != null)
            {
                OnShowDocumentsWindowEvent();
            }
        }

        public void CloseDocumentsWindow()
        {
            if (OnCloseDocumentsWindowEvent != null)
            {
                OnCloseDocumentsWindowEvent();
            }
        }

        public void ShowCharactersPanel()
        {
            if (OnShowCharactersPanelEvent != null)
            {
                OnShowCharactersPanelEvent();
            }
        }

        public void CloseCharactersPanel()
        {
            if (OnCloseCharactersPanelEvent != null)
            {
                OnCloseCharactersPanelEvent();
            }
        }

        /// <summary>
        /// Carries a show flag. Showing and closing the characters panel use separate wrappers.
        /// </summary>
        public void OnShowCharacters(bool isShow)
        {
            if(OnShowCharactersEvent != null)
            {
                OnShowCharactersEvent(isShow);
            }
        }

        /// <summary>
        /// Forwards the name, data list and two sprites in parameter order.
        /// </summary>
        public void ShowCharacterProfileWindow(string character, List<string> data, Sprite characterImage, Sprite fingerprint)
        {
            if(OnShowCharacterProfileWindowEvent != null)
            {
                OnShowCharacterProfileWindowEvent(character, data, characterImage, fingerprint);
            }
        }

        /// <summary>
        /// Passes a UI Image and three flags. Handlers act on that Image directly.
        /// </summary>
        public void OnSetStarHOProgressBar(Image star, bool isBonusLevel, bool isShowStar, bool isThreeStar)
        {
            if (OnSetStarHOProgressBarEvent != null)
            {
                OnSetStarHOProgressBarEvent(star, isBonusLevel, isShowStar, isThreeStar);
            }
        }

        /// <summary>
        /// Forwards the fill coefficient without clamping.
        /// </summary>
        public void OnFillProgressLine(float coef)
        {
            if (OnFillProgressLineEvent != null)
            {
                OnFillProgressLineEvent(coef);
            }
        }

        /// <summary>
        /// Forwards the int argument.
        /// </summary>
        public void OnSetStarbuildingQueueChapters(int chapterId)
        {
            if (OnSetStarbuildingQueueChaptersEvent != null)
            {
                OnSetStarbuildingQueueChaptersEvent(chapterId);
            }
        }

        public void OnTIComentsPanelClose()
        {
            if (OnTIComentsPanelCloseEvent != null)
            {
                OnTIComentsPanelCloseEvent();
            }
        }



        public void OnDisableHubBackground()
        {
            if (OnDisableHubBackgroundEvent != null)
            {
                OnDisableHubBackgroundEvent();
            }
        }

        #endregion StarBuilding Events
    }
}
