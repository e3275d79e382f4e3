/*
 * Creates, shows and closes the game's full-screen panels and pop-up windows, and keeps itself
 * alive across scene loads. Panels are parented under m_panel and windows under m_window. Each is
 * instantiated from its prefab the first time it is asked for, kept in a field, and reused on
 * later calls. Two lists track the panels and windows in play, and most Show methods register
 * their object there before showing it. Most handlers are private and run only when the
 * EventHolder events subscribed in Initialize fire. ChangeStateWindows, CloseWindow and
 * CloswAllWindow switch the window-block panel on and off and order siblings so that a modal
 * window is drawn above it.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using Assets.Scripts.UI.Panel;
using Assets.Scripts.UI.Panel.CharactersPanel;
using Assets.Scripts.UI.Panel.Credits;
using Assets.Scripts.UI.Panel.DialogPanel;
using Assets.Scripts.UI.Panel.FingerprintComparisonPanel;
using Assets.Scripts.UI.Panel.IngamePanel;
using Assets.Scripts.UI.Panel.LoadingScreen;
using Assets.Scripts.UI.Panel.MainMenu;
using Assets.Scripts.UI.Panel.MirrorsHallWhitch;
using Assets.Scripts.UI.Panel.ScreenHistory;
using Assets.Scripts.UI.Panel.SplashScreen;
using Assets.Scripts.UI.Tools;
using Assets.Scripts.UI.Window;
using Assets.Scripts.UI.Window.BotDifficulty;
using Assets.Scripts.UI.Window.BuyWindow;
using Assets.Scripts.UI.Window.ChapterWindow;
using Assets.Scripts.UI.Window.CharactersWindow;
using Assets.Scripts.UI.Window.CreateProfile;
using Assets.Scripts.UI.Window.Difficulty;
using Assets.Scripts.UI.Window.DocumentsWindow;
using Assets.Scripts.UI.Window.GameModeSelect;
using Assets.Scripts.UI.Window.IngameMenu;
using Assets.Scripts.UI.Window.LevelBegin;
using Assets.Scripts.UI.Window.LevelComplete;
using Assets.Scripts.UI.Window.LevelPreviewWindow;
using Assets.Scripts.UI.Window.ListPlayers;
using Assets.Scripts.UI.Window.MessageWindow;
using Assets.Scripts.UI.Window.NewTaskInfoWindow;
using Assets.Scripts.UI.Window.Options;
using Assets.Scripts.UI.Window.PuzzleWindow;
using Assets.Scripts.UI.Window.TaskWindow;
using Assets.Scripts.UI.Window.YesNoDialog;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Initialize must run before any of the event-driven handlers can be reached, because the
    /// subscriptions are made there. The public Show methods work without it, as long as the
    /// serialized parents and prefabs are assigned.
    /// </summary>
    public class UIController : MonoBehaviour
    {
        [SerializeField] private GameObject m_panel;                                                      // Родительский обьект для панелей
        [SerializeField] private GameObject m_window;                                                     // Родительский обьект для всплывающих окон
        [SerializeField] private GameObject m_windowBlockPanel;                                           // Панель, блокирующая доступ к элементам под всплывающими окнами

        [Header("Panels")]
        [SerializeField] private GameObject m_splashScreenPrefab;                                         // Префаб экрана ввода
        [SerializeField] private GameObject m_mainMenuPrefab;                                             // Префаб главного меню
        [SerializeField] private GameObject m_creditsPrefab;                                              // Префаб экрана с титрами
        /// <summary>
        /// Used by ShowIngamePanel only when ApplicationContainer reports a mobile platform.
        /// </summary>
        [SerializeField] private GameObject m_ingamePanelPrefab;
        [SerializeField] private GameObject m_historyScrenPrefab;                                         // Префаб окна истории
        /// <summary>
        /// The non-mobile variant of the in-game panel, chosen in ShowIngamePanel when IsMobile is
        /// false.
        /// </summary>
        [SerializeField] private GameObject m_ingamePanelStandelonObject;
        [SerializeField] private GameObject m_paywallPrefab;
        [SerializeField] private GameObject m_loadingScreenObject;
        [SerializeField] private GameObject m_dialogPanelPrefab;
        [SerializeField] private GameObject m_fingerprintComparisonPanelPrefab;              // Префаб панели сравнения отпечатков

        [Header("Windows")]
        [SerializeField] private GameObject m_optionsPrefab;                                              // Префаб окна настроек
        /// <summary>
        /// Instantiated as a BotDifficulty window by the public ShowBotDifficulty.
        /// </summary>
        [SerializeField] private GameObject m_botDifficultyPrefab;
        [SerializeField] private GameObject m_difficultyselectPrefab;
        [SerializeField] private GameObject m_yesNoDialogPrefab;                                          // Префаб окна вопроса да/нет
        [SerializeField] private GameObject m_messageWindowPrefab;                                        // Префаб окна сообщения
        /// <summary>
        /// A new instance is created from this prefab on every call of the image-key overload of
        /// ShowMessageDialog.
        /// </summary>
        [SerializeField] private GameObject m_extendedMessageWindowPrefab;                                // Префаб расширенного окна сообщения
        /// <summary>
        /// Shared by two paths. The Sprite overload of ShowMessageDialog instantiates it on every
        /// call, while ShowItemPrewievWindow creates it once and reuses it.
        /// </summary>
        [SerializeField] private GameObject m_itemPrewievWindowPrefab;                                    // Префаб окна информировании о получении предмета 
        [SerializeField] private GameObject m_newTaskInfoWindowPrefab;
        [SerializeField] private GameObject m_listProfilsPrefab;                                          // Префаб окна со списком всех профилей
        [SerializeField] private GameObject m_ingameMenuPrefab;                                           // Префаб ingame окна
        [SerializeField] private GameObject m_createProfilePrefab;                                        // префаб окна создания нового профиля 
        [SerializeField] private GameObject m_levelComplitObj;                                            // окно выполнение задания
        [SerializeField] private GameObject m_levelBeginObj;                                              // Префаб окно новой задачи в уровне
        [SerializeField] private GameObject m_matchThreeMessageFramePrefab;                               // префаб окна для mini-game
        [SerializeField] private GameObject m_buyWindowObject;
        [SerializeField] private GameObject m_starMenuWindowPrefab;                                       // окно со статистикой 
        [SerializeField] private GameObject m_puzzleWindowPrefab;                                         // окно с оставшимися фрагментами
        [SerializeField] private GameObject m_avatarChoicePrefab;                                         // окно с выбором аватара игрока
        [SerializeField] private GameObject m_mapHubChapterPrefab;
        [SerializeField] private GameObject m_levelPreviewWindowPrefab;
        /// <summary>
        /// Instantiated with a MessageWindow component, so the letter behaves like the plain
        /// message window but uses its own prefab and field.
        /// </summary>
        [SerializeField] private GameObject m_letterWindowPrefab;
        /// <summary>
        /// ShowBlackScreen instantiates a fresh copy on each call.
        /// </summary>
        [SerializeField] private GameObject m_blackScreenPrefab;
        /// <summary>
        /// Instantiated as an ExtendedMessageWindow and stored in the same field as the extended
        /// message and dialog zoom windows.
        /// </summary>
        [SerializeField] private GameObject m_expertOpinionPrefab;
        [SerializeField] private GameObject m_dialogZoomPrefab;                                           // окно информации о предмете
        [SerializeField] private GameObject m_inventoryWindowPrefab;
        [SerializeField] private GameObject m_itemDescryptionWindowPrefab;                                // Окно описния предмета из инвентаря
        [SerializeField] private GameObject m_documentsWindowPrefab;
        [SerializeField] private GameObject m_charactersPanelPrefab;                                      // панель с записными книжками действующих лиц
        [SerializeField] private GameObject m_characterProfileWindowPrefab;

        [Header("Tips")]
        [SerializeField] private GameObject m_tipsGameobject;                                             // префаб экрана для ответов
        [SerializeField] private GameObject m_tipsWithIconGameobject;

        [Header("Avatars")]
        [SerializeField] private List<Sprite> m_avatarsPlayaer;                                           // Аватары персонажа
        [SerializeField] private List<Sprite> m_avatarsPlayaerSmall;
        [SerializeField] private List<Sprite> m_avatarsBots;

        private Panel.SplashScreen.SplashScreen m_splashScreen;
        private MainMenu m_mainMenu;                                                                        // главное меню
        private Credits m_credits;                                                                          // титры
        private IngamePanel m_ingamePanel;                                                                  // внутриигровое меню
        private CharactersPanel m_charactersPanel;
        private ScreenHistory m_historyScren;                                                               // история всего происходящего
        private Options m_options;                                                                          // окно настроек
        private BotDifficulty m_botDifficulty;
        private GameModeSelect m_gamemodeselect;
        private Assets.Scripts.UI.Window.Difficulty.Difficulty m_difficultyselect;
        private YesNoDialog m_yesNoDialog;                                                                  // Окно с вопросом
        private MessageWindow m_messageWindow;                                                              // Окно сообщения
        /// <summary>
        /// Holds whichever of the extended message window, expert opinion or dialog zoom was
        /// created last. CloseDialogZoom acts on this field, so it reaches only the most recent of
        /// the three.
        /// </summary>
        private ExtendedMessageWindow m_extendedMessageWindow;                                              // Расширенное окно сообщения
        /// <summary>
        /// Written both by the Sprite overload of ShowMessageDialog and by ShowItemPrewievWindow.
        /// After the overload runs, a later ShowItemPrewievWindow reuses that instance instead of
        /// creating its own.
        /// </summary>
        private ExtendedMessageWindow m_itemPrewievWindow;
        private ExtendedMessageWindow m_itemDescryptionWindow;
        private NewTaskInfo m_newTaskInfoWindow;                                                            // Окно нового задания
        private ListPlayers m_listProfils;
        private IngameMenu m_ingameMenu;                                                                    // ingame меню
        private MirrorsHallWhitch m_mirrorRoom;                                                             // закулисье
        private CreateProfile m_createProfile;                                                              // окно создания профиля
        private LevelComplete m_levelComplete;
        private LevelBegin m_levelBegin;
        private LoadingScreen m_loadingScren;
        /// <summary>
        /// Declared as Tips but may hold a TipsWithIcon, depending on which ShowTips overload
        /// created it first.
        /// </summary>
        private Tips m_tips;
        private MatchThreeMessageFrame m_matchThreeMessage;
        private BuyWindow m_buyWindow;
        private TaskWindow m_starMenuWindow;
        private PuzzleWindow m_puzzleWindow;
        private AvatarChoice m_avatarChoice;
        private ChapterWindow m_mapHubChapter;
        private LevelPreviewWindow m_levelPreviewWindow;
        private DialogPanel m_dialogPanel;
        private MessageWindow m_letterWindow;
        /// <summary>
        /// Assigned on every ShowBlackScreen call and not reset to null anywhere in this class.
        /// DialogBlackScreenActive therefore stays true after the first black screen, until Unity
        /// destroys the object and its overloaded null check starts reporting null.
        /// </summary>
        private BlackScreen m_blackScreen;
        private FingerprintComparisonPanel m_fingerprintConparisonPanel;
        private InventoryWindow m_inventoryWindow;
        private DocumentsWindow m_documentsWindow;
        private CharacterProfileWindow m_characterProfileWindow;

        /// <summary>
        /// Order matters: ClosePanel shows the last entry when the in-game panel is absent.
        /// CloseAllPanel closes entries without removing them, so a reused panel's Contains check
        /// fails and its parameterless Initialize is skipped.
        /// </summary>
        private List<IPanel> m_poolPanel = new List<IPanel>();                                              // список открытых панелей
        /// <summary>
        /// The last entry is treated as the topmost window by CloseWindow. CloswAllWindow empties
        /// the list, and the next Show call for each window adds it back.
        /// </summary>
        private List<IWindow> m_poolWindow = new List<IWindow>();                                           // список открытых окон

        /// <summary>
        /// Copied from the in-game panel's TopOffset the first time that panel enters m_poolPanel.
        /// It stays 0 until ShowIngamePanel has run once.
        /// </summary>
        private float m_offsetTop;

        public float TopOfset => m_offsetTop;
        public Transform WindowsTransform => m_window.transform;                                            // получаем трансформ панели для окон
        /// <summary>
        /// This and the following in-game position properties fall back to Vector3.zero, and the
        /// list properties to null, while no in-game panel has been created.
        /// </summary>
        public Vector3 PlayerPortraitPosition => m_ingamePanel != null ? m_ingamePanel.PlayerPortraitPosition : Vector3.zero;                                         // получаем координаты игрока
        public Vector3 BotPortraitPosition => m_ingamePanel != null ? m_ingamePanel.BotPortraitPosition : Vector3.zero;                                               // получаем координаты соперника
        public Vector3 HintButtonPosition => m_ingamePanel != null ? m_ingamePanel.HintPosition : Vector3.zero;                                                         // получаем позицию кнопки подсказок
        public Vector3 SkipButtonPosition => m_ingamePanel != null ? m_ingamePanel.SkipButtonPosition : Vector3.zero;                                                    // получаем координаты кнопки пропуска шага
        public Vector3 MatchCounterPosition => m_ingamePanel != null ? m_ingamePanel.MatchCounterPosition : Vector3.zero;                                               // координаты счетчика кликов      
        public List<KeyValuePair<Sprite, Transform>> SiluetsInCard => m_ingamePanel != null ? m_ingamePanel.Siluets : null;
        public List<KeyValuePair<string, Transform>> WordsOnPanel => m_ingamePanel != null ? m_ingamePanel.Words : null;
        public Vector3 RainbowBallPosition => m_ingamePanel != null ? m_ingamePanel.RainbowBallPosition : Vector3.zero;
        public List<Sprite> PlayerAvatars => m_avatarsPlayaer;
        public List<Sprite> PlayerAvatarsSmall => m_avatarsPlayaerSmall;
        public List<Sprite> BotAvatars => m_avatarsBots;
        /// <summary>
        /// Null until ShowLoadingScreen has run once.
        /// </summary>
        public LoadingScreen Loadingscreen => m_loadingScren;
        public FingerprintComparisonPanel FingerprintConparisonPanel => m_fingerprintConparisonPanel;

        /// <summary>
        /// Reflects only whether a black screen was ever created and still exists, not whether one
        /// is currently playing.
        /// </summary>
        public bool DialogBlackScreenActive => m_blackScreen != null;

        /// <summary>
        /// Each call subscribes every handler again, so calling it twice makes each event invoke
        /// its handler twice.
        /// </summary>
        public void Initialize()
        {
            // Keeps the controller, and with it every child panel and window cached in the fields,
            // alive across scene loads, so the cached references stay valid.
            DontDestroyOnLoad(gameObject);
            InitEvents();                                                                                   // инициализируем обработчик событий
            // Runs after the subscriptions so that the splash screen, once shown, can raise
            // OnSplashScreenCompleteEvent and reach ShowMainMenu.
            InitStartPanel();                                                                               // инициализируем кнопки
        }

        // показывает окно с вопросом Да/Нет
        public void ShowYesNoDialog(string message, Action yes, Action no = null)
        {
            // Same pattern as most windows: create once under m_window, add to m_poolWindow once,
            // then call Initialize on every call so the new message and callbacks replace the
            // previous ones.
            if (m_yesNoDialog == null)
            {
                m_yesNoDialog = Instantiate(m_yesNoDialogPrefab, m_window.transform).GetComponent<YesNoDialog>();
            }
            if (!m_poolWindow.Contains(m_yesNoDialog))
            {
                m_poolWindow.Add(m_yesNoDialog);
            }

            m_yesNoDialog.Initialize(message, yes, no);
            m_yesNoDialog.Show();
        }

        // показывинаем окно сообщений
        public void ShowMessageDialog(string message, Action onFinish)
        {
            if (m_messageWindow == null)
            {
                m_messageWindow = Instantiate(m_messageWindowPrefab, m_window.transform).GetComponent<MessageWindow>();
            }
            if (!m_poolWindow.Contains(m_messageWindow))
            {
                m_poolWindow.Add(m_messageWindow);
            }

            m_messageWindow.Initialize(message, onFinish);
            m_messageWindow.Show();
        }

        // показываем расширенное окно сообщений
        public void ShowMessageDialog(string message, string imageKey, Action onFinish)
        {
            // A new window is instantiated on every call and is not added to m_poolWindow, so
            // CloswAllWindow does not close it.
            m_extendedMessageWindow = Instantiate(m_extendedMessageWindowPrefab, m_window.transform).GetComponent<ExtendedMessageWindow>();
            m_extendedMessageWindow.Initialize(null, message, imageKey, null, onFinish);
            m_extendedMessageWindow.Show();
        }

        public void ShowMessageDialog(string message, Sprite sprite, Action onFinish)
        {
            // A new instance is created on each call and not pooled. It also overwrites
            // m_itemPrewievWindow, so the previous instance is no longer referenced here.
            m_itemPrewievWindow = Instantiate(m_itemPrewievWindowPrefab, m_window.transform).GetComponent<ExtendedMessageWindow>();
            m_itemPrewievWindow.Initialize(message, sprite, onFinish);
            m_itemPrewievWindow.Show();
        }

        public void ShowItemPrewievWindow(string message, string imageKey, Action onFinish)
        {
            if (m_itemPrewievWindow == null)
            {
                m_itemPrewievWindow = Instantiate(m_itemPrewievWindowPrefab, m_window.transform).GetComponent<ExtendedMessageWindow>();
            }
            if (!m_poolWindow.Contains(m_itemPrewievWindow))
            {
                m_poolWindow.Add(m_itemPrewievWindow);
            }
            // Uses the five-argument Initialize with header and fourth argument null, the same
            // shape as the extended message window.
            m_itemPrewievWindow.Initialize(null, message, imageKey, null, onFinish);
            m_itemPrewievWindow.Show();
            // The sound key is passed straight to the AudioController each time the preview is
            // shown.
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Story/SoundEffect/get_item_big_V2");

            // Later siblings are drawn on top in Unity UI, so this places the preview above every
            // other window under m_window. ShowLevelComplete raises it again for the same reason.
            m_itemPrewievWindow.transform.SetAsLastSibling();
        }

        public void ShowItemDescryptionWindow(string header, string message, Sprite image)
        {
            if (m_itemDescryptionWindow == null)
            {
                m_itemDescryptionWindow = Instantiate(m_itemDescryptionWindowPrefab, m_window.transform).GetComponent<ExtendedMessageWindow>();
            }
            if (!m_poolWindow.Contains(m_itemDescryptionWindow))
            {
                m_poolWindow.Add(m_itemDescryptionWindow);
            }
            // Uses the four-argument Initialize, which takes a Sprite rather than an image key,
            // with no close callback.
            m_itemDescryptionWindow.Initialize(header, message, image, null);
            m_itemDescryptionWindow.Show();

            // Moves the description above any window opened before it, including the block panel
            // if that was raised earlier.
            m_itemDescryptionWindow.transform.SetAsLastSibling();
        }

        // метод показывает окно информации о новом задании
        public void ShowNewTaskInfoWindow(string text, string imageKey, float duration)
        {

            // The duration is passed to the window's Initialize. This class never closes the
            // window on a timer; CloseNewTaskWindow closes it explicitly.
            if (m_newTaskInfoWindow == null)
            {
                m_newTaskInfoWindow = Instantiate(m_newTaskInfoWindowPrefab, m_window.transform).GetComponent<NewTaskInfo>();
            }
            if (!m_poolWindow.Contains(m_newTaskInfoWindow))
            {
                m_poolWindow.Add(m_newTaskInfoWindow);
            }
            m_newTaskInfoWindow.Initialize(text, imageKey, duration);
            m_newTaskInfoWindow.Show();
        }

        /// <summary>
        /// Requires a prior ShowNewTaskInfoWindow, because otherwise the field is null and Close
        /// throws. Nulling the field makes the next show instantiate a fresh window rather than
        /// reuse the closed one.
        /// </summary>
        public void CloseNewTaskWindow()
        {
            m_newTaskInfoWindow.Close();
            m_poolWindow.Remove(m_newTaskInfoWindow);
            m_newTaskInfoWindow = null;

        }

        // показываем панельку с ответом
        public void ShowTips(string message, Action onFinish = null)
        {
            // Whichever overload runs first decides the prefab. The tips object is not added to
            // m_poolWindow, so the window close handlers never touch it.
            if (m_tips == null)
            {
                m_tips = Instantiate(m_tipsGameobject, m_window.transform).GetComponent<Tips>();
            }

            m_tips.Initialize(message, onFinish);
        }

        public void ShowTips(string message, Sprite icon, Action onFinish = null)
        {
            // The cast that follows succeeds only if m_tips was created here. If the text-only
            // overload created a plain Tips first, the cast throws InvalidCastException.
            if (m_tips == null)
            {
                m_tips = Instantiate(m_tipsWithIconGameobject, m_window.transform).GetComponent<TipsWithIcon>();
            }

           ((TipsWithIcon)m_tips).Initialize(message, icon, onFinish);
        }

        /// <summary>
        /// Parented under m_panel, not m_window, and kept out of m_poolPanel, so CloseAllPanel and
        /// ClosePanel do not close it.
        /// </summary>
        public void ShowMatchThreeLevelComplete(string message, Action onFinish, float lifeTime)
        {
            if (m_matchThreeMessage == null)
            {
                m_matchThreeMessage = Instantiate(m_matchThreeMessageFramePrefab, m_panel.transform).GetComponent<MatchThreeMessageFrame>();
            }

          // lifeTime is forwarded to the frame itself; this method does not schedule any close.
          m_matchThreeMessage.Initialize(message, onFinish, lifeTime);
        }

        /// <summary>
        /// Closes each pooled window but leaves the list untouched; CloswAllWindow does the same
        /// and also clears the list and hides the block panel.
        /// </summary>
        private void CloseAllWindow()
        {
            foreach (var window in m_poolWindow)
            {
                window.Close();
            }
        }

        // инициализируем начальное меню
        private void InitStartPanel()
        {
            if (m_poolPanel.Count == 0)
            {
                ShowSplashScreen();
            }

            if (m_poolWindow.Count == 0)
            {
                m_windowBlockPanel.SetActive(false);
            }
        }

        // открываем панель главного меню 
        private void ShowMainMenu()
        {
            CloseAllPanel();
            if (m_mainMenu == null)
            {
                m_mainMenu = Instantiate(m_mainMenuPrefab, m_panel.transform).GetComponent<MainMenu>();
            }

            if (!m_poolPanel.Contains(m_mainMenu))
            {
                m_poolPanel.Add(m_mainMenu);
                m_mainMenu.Initialize();
            }

            m_mainMenu.Show();
        }

        /// <summary>
        /// Reached from InitStartPanel at startup; when the splash raises
        /// OnSplashScreenCompleteEvent, ShowMainMenu takes over.
        /// </summary>
        private void ShowSplashScreen()
        {
            CloseAllPanel();
            if (m_splashScreen == null)
            {
                m_splashScreen = Instantiate(m_splashScreenPrefab, m_panel.transform).GetComponent<Panel.SplashScreen.SplashScreen>();
            }

            if (!m_poolPanel.Contains(m_splashScreen))
            {
                m_poolPanel.Add(m_splashScreen);
                m_splashScreen.Initialize();
            }

            m_splashScreen.Show();
        }

        // инициализация обработчика событий
        private void InitEvents()
        {
            // Raised with a window, this lets ChangeStateWindows put that window, and the block
            // panel if the window is modal, on top.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeStateWindowEvent += ChangeStateWindows;
            // основные кнопки
            Singleton<ApplicationContainer>.Instance.EventHolder.OnPlayButtonClickEvent += ShowIngamePanel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowIngamePanelEvent += ShowIngamePanel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnPlayButtonClickEventFirst += ShowDifficultyWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCreditsButtonClickEvent += ShowCredits;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnProfileButtonClickEvent += ShowProfiles;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSettingButtonClickEvent += ShowOptions;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowCreateProfileWindowEvent += ShowCreateProfile;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnClosePanelEvent += ClosePanel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowCloseEvent += CloseWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnExitButtonClickEvent += OnExit;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLevelCompleteEvent += ShowLevelComplete;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMenuButtonClickEvent += ShowIngameMenu;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMainMenuEvent += ShowMainMenu;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSplashScreenCompleteEvent += ShowMainMenu;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowHistoryScrenEvent += ShowScreenHistory;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLevelBeginEvent += ShowLevelBegin;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLoadingScreenEvent += ShowLoadingScreen;
            // Subscribes CloswAllWindow, which also clears the window list and hides the block
            // panel.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseAllWindowsEvent += CloswAllWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowBuyWindowEvent += ShowWindowBuy;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowStarMenuWindowEvent += ShowStarMenu;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowPuzzleWindowEvent += ShowPuzzleWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnOKGameModeSelected += ShowDifficultyWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowChoiceAvatarWindowEvent += ShowAvatarChoiceWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLevelLosePostActionEvent += OnLevelLosePostAction;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMapHubChapterWindowEvent += ShowMapHubChapterWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowDialogPanelEvent += ShowDialogPanel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseDialogPanelEvent += CloseDialogPanel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLevelPreviewEvent += ShowLevelPreviewWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowFingerprintComparisonPanelEvent += ShowFingerprintComparisonPanel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowDialogZoomEvent += ShowDialogZoom;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseDialogZoomEvent += CloseDialogZoom;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowInventoryWindowEvent += ShowInventoryWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowDocumentsWindowEvent += ShowDocumentsWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowCharactersPanelEvent += ShowCharactersPanel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowCharacterProfileWindowEvent += ShowCharacterProfileWindow;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLOadMirrorRoomEvent += ShowMirrorRoom;
        }

        // открытие игровой панели
        private void ShowIngamePanel()
        {
            CloseAllPanel();
            if (m_ingamePanel == null)
            {
                // The mobile or standalone prefab is chosen only when the panel is first created.
                // After that the cached instance is reused regardless of platform.
                if (Singleton<ApplicationContainer>.Instance.IsMobile)
                {
                    m_ingamePanel = Instantiate(m_ingamePanelPrefab, m_panel.transform).GetComponent<IngamePanel>();
                }
                else
                {
                    m_ingamePanel = Instantiate(m_ingamePanelStandelonObject, m_panel.transform).GetComponent<IngamePanel>();
                }
            }
            if (!m_poolPanel.Contains(m_ingamePanel))
            {
                m_poolPanel.Add(m_ingamePanel);
                m_ingamePanel.Initialize();
                // TopOffset is read once, right after the first Initialize. Later changes to the
                // panel's offset do not reach TopOfset.
                m_offsetTop = m_ingamePanel.TopOffset;
            }

            m_ingamePanel.Show();
        }

        /// <summary>
        /// Follows the same close-all, create-once, initialize-on-first-pooling pattern as the main
        /// menu.
        /// </summary>
        private void ShowCredits()
        {
            CloseAllPanel();
            if (m_credits == null)
            {
                m_credits = Instantiate(m_creditsPrefab, m_panel.transform).GetComponent<Credits>();
            }

            if (!m_poolPanel.Contains(m_credits))
            {
                m_poolPanel.Add(m_credits);
                m_credits.Initialize();
            }
            m_credits.Show();
        }

        /// <summary>
        /// The parameterless Initialize runs only when the panel enters the pool. Initialize(key)
        /// runs on every call, so each request loads the content for its own key.
        /// </summary>
        private void ShowScreenHistory(string key)
        {
            CloseAllPanel();
            if (m_historyScren == null)
            {
                m_historyScren = Instantiate(m_historyScrenPrefab, m_panel.transform).GetComponent<ScreenHistory>();
            }

            if (!m_poolPanel.Contains(m_historyScren))
            {
                m_poolPanel.Add(m_historyScren);
                m_historyScren.Initialize();
            }
            m_historyScren.Initialize(key);
            m_historyScren.Show();
        }

        /// <summary>
        /// The loading screen is built by ObjectCreator from the path in GlobalConst rather than
        /// from a serialized prefab.
        /// </summary>
        private void ShowLoadingScreen(Action invock)
        {
            CloseAllPanel();

            if (m_loadingScren == null)
            {
                m_loadingScren = ObjectCreator<LoadingScreen>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.UILoadingScreenPath, m_panel.transform);
            }

            if (!m_poolPanel.Contains(m_loadingScren))
            {
                m_poolPanel.Add(m_loadingScren);
                m_loadingScren.Initialize();
            }

            m_loadingScren.Show();
            // The callback is handed over after Show, on every call, so each request carries its
            // own action even when the screen is reused.
            m_loadingScren.SetData(invock);
        }

        // открываем зал зеркал
        private void ShowMirrorRoom()
        {
            CloseAllPanel();
            if (m_mirrorRoom == null)
            {
                m_mirrorRoom = ObjectCreator<MirrorsHallWhitch>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.UIMirrorsHallWhitchPath, m_panel.transform);
            }

            if (!m_poolPanel.Contains(m_mirrorRoom))
            {
                m_poolPanel.Add(m_mirrorRoom);
                m_mirrorRoom.Initialize();
            }

            m_mirrorRoom.Show();
        }

        /// <summary>
        /// Opens on top of the current panel without closing it, because windows live under
        /// m_window.
        /// </summary>
        private void ShowLevelComplete(LevelData data)
        {
            if (m_levelComplete == null)
            {
                m_levelComplete = Instantiate(m_levelComplitObj, m_window.transform).GetComponent<LevelComplete>();
            }
            if (!m_poolWindow.Contains(m_levelComplete))
            {
                m_poolWindow.Add(m_levelComplete);
            }
            // Initialize and SetData run on every call, so a reused window shows the newly passed
            // level data.
            m_levelComplete.Initialize();
            m_levelComplete.SetData(data);
            m_levelComplete.Show();

            // Keeps an item preview drawn above the level-complete window when both are on screen.
            // This also holds when the preview object exists but is already closed, since the call
            // only changes sibling order.
            if (m_itemPrewievWindow != null)
            {
                m_itemPrewievWindow.transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// main, subSprites and onFinish are passed to SetData after Initialize on every call, so a
        /// reused window takes the new values.
        /// </summary>
        private void ShowLevelBegin(string main, List<string> subSprites, Action onFinish)
        {
            if (m_levelBegin == null)
            {
                m_levelBegin = Instantiate(m_levelBeginObj, m_window.transform).GetComponent<LevelBegin>();
            }
            if (!m_poolWindow.Contains(m_levelBegin))
            {
                m_poolWindow.Add(m_levelBegin);
            }
            m_levelBegin.Initialize();
            m_levelBegin.SetData(main, subSprites, onFinish);
            m_levelBegin.Show();
        }

        /// <summary>
        /// Opened as a window over the current panel; Initialize runs every time, so the settings
        /// are rebuilt on each opening.
        /// </summary>
        private void ShowOptions()
        {
            if (m_options == null)
            {
                m_options = Instantiate(m_optionsPrefab, m_window.transform).GetComponent<Options>();
            }
            if (!m_poolWindow.Contains(m_options))
            {
                m_poolWindow.Add(m_options);
            }

            m_options.Initialize();
            m_options.Show();
        }

        /// <summary>
        /// The only public window opener that takes a level model. The model and callback are
        /// applied through Initialize on every call.
        /// </summary>
        public void ShowBotDifficulty(LevelModel levelModel, Action onFinish)
        {
            if (m_botDifficulty == null)
            {
                m_botDifficulty = Instantiate(m_botDifficultyPrefab, m_window.transform).GetComponent<BotDifficulty>();
            }
            if (!m_poolWindow.Contains(m_botDifficulty))
            {
                m_poolWindow.Add(m_botDifficulty);
            }

            m_botDifficulty.Initialize(levelModel, onFinish);
            m_botDifficulty.Show();
        }

        /// <summary>
        /// Reached both from the first play click and from OnOKGameModeSelected, and in each case
        /// opens the same cached window.
        /// </summary>
        private void ShowDifficultyWindow()
        {
            if (m_difficultyselect == null)
            {
                m_difficultyselect = Instantiate(m_difficultyselectPrefab, m_window.transform).GetComponent<Assets.Scripts.UI.Window.Difficulty.Difficulty>();
            }
            if (!m_poolWindow.Contains(m_difficultyselect))
            {
                m_poolWindow.Add(m_difficultyselect);
            }

            m_difficultyselect.Initialize();
            m_difficultyselect.Show();
        }

        // открываем окно профилей
        private void ShowProfiles()
        {
            if (m_listProfils == null)
            {
                m_listProfils = Instantiate(m_listProfilsPrefab, m_window.transform).GetComponent<ListPlayers>();
            }
            if (!m_poolWindow.Contains(m_listProfils))
            {
                m_poolWindow.Add(m_listProfils);
            }
            m_listProfils.Initialize();
            m_listProfils.Show();
        }

        // открываем окно создания профиля
        private void ShowCreateProfile()
        {
            if (m_createProfile == null)
            {
                m_createProfile = Instantiate(m_createProfilePrefab, m_window.transform).GetComponent<CreateProfile>();
            }
            if (!m_poolWindow.Contains(m_createProfile))
            {
                m_poolWindow.Add(m_createProfile);
            }
            m_createProfile.Initialize();
            m_createProfile.Show();
        }

        // выходим из игры
        private void OnExit()
        {
            Application.Quit();
        }

        // закрыть панель
        private void ClosePanel(IPanel panel)
        {
            panel.Close();
            m_poolPanel.Remove(panel);
            if (m_poolPanel.Contains(m_ingamePanel))
            {
                m_ingamePanel.Show();
            }
            else
            {
                m_poolPanel[m_poolPanel.Count - 1].Show();// показываем предыдущую панель
            }
        }

        // закрываем все открытые панели
        private void CloseAllPanel()
        {
            foreach (var panel in m_poolPanel)
            {
                panel.Close();
            }
        }

     
        /// <summary>
        /// The window is removed before the check so it is not counted. Example: with [options,
        /// yesNo] both modal, closing yesNo brings options to the front and the block panel stays
        /// on. If the new last window is non-modal, the block panel is hidden even when an earlier
        /// window is modal.
        /// </summary>
        private void CloseWindow(IWindow window)
        {
            m_poolWindow.Remove(window);
            window.Close();
            if (m_poolWindow.Count > 0 && m_poolWindow[m_poolWindow.Count - 1].IsModal)
            {
                m_poolWindow[m_poolWindow.Count - 1].transform.SetAsLastSibling();
            }
            else
            {
                m_windowBlockPanel.SetActive(false);
            }
        }

        /// <summary>
        /// After clearing, the window instances stay cached in their fields, so the next Show call
        /// reuses them and adds them back to m_poolWindow.
        /// </summary>
        private void CloswAllWindow()
        {
            foreach (var window in m_poolWindow)
            {
                window.Close();
            }
            m_poolWindow.Clear();
            m_windowBlockPanel.SetActive(false);
        }

        // отркытие поставленного окна перед блок панелью
        private void ChangeStateWindows(IWindow window)
        {
            if (window.IsModal)
            {
                m_windowBlockPanel.SetActive(true);
                m_windowBlockPanel.transform.SetAsLastSibling();
            }
            window.transform.SetAsLastSibling();

            // With no pooled windows the block panel is hidden even if the window just passed in
            // is modal, for example one that was never added to m_poolWindow.
            if (m_poolWindow.Count == 0)
            {
                m_windowBlockPanel.SetActive(false);
            }
            // Camera touch input is enabled only when no window is pooled and no tool inspection
            // preset is active. Any open window therefore blocks camera interaction.
            Singleton<ApplicationContainer>.Instance.EventHolder.CameraTouchHandlerSetActiveTemporary(m_poolWindow.Count <= 0
                && Singleton<ApplicationContainer>.Instance.ToolsInspectionController.ToolInspectionPreset == null);
        }

        /// <summary>
        /// Uses the common window pattern, and Initialize runs on each opening.
        /// </summary>
        private void ShowIngameMenu()
        {
            if (m_ingameMenu == null)
            {
                m_ingameMenu = Instantiate(m_ingameMenuPrefab, m_window.transform).GetComponent<IngameMenu>();
            }
            if (!m_poolWindow.Contains(m_ingameMenu))
            {
                m_poolWindow.Add(m_ingameMenu);
            }
            m_ingameMenu.Initialize();
            m_ingameMenu.Show();
        }

        /// <summary>
        /// chapter and fragmerntcount go to SetData after Initialize, so a reused buy window shows
        /// the values from the latest request.
        /// </summary>
        private void ShowWindowBuy(int chapter, int fragmerntcount, Action onFinish)
        {
            if (m_buyWindow == null)
            {
                m_buyWindow = Instantiate(m_buyWindowObject, m_window.transform).GetComponent<BuyWindow>();
            }
            if (!m_poolWindow.Contains(m_buyWindow))
            {
                m_poolWindow.Add(m_buyWindow);
            }

            m_buyWindow.Initialize();
            m_buyWindow.SetData(chapter, fragmerntcount, onFinish);
            m_buyWindow.Show();
        }

        /// <summary>
        /// The tab and hideAnother flag are passed through Initialize, so each call can open the
        /// window on a different tab.
        /// </summary>
        private void ShowStarMenu(TaskWindowTab tab, bool hideAnother)
        {
            if (m_starMenuWindow == null)
            {
                m_starMenuWindow = Instantiate(m_starMenuWindowPrefab, m_window.transform).GetComponent<TaskWindow>();
            }
            if (!m_poolWindow.Contains(m_starMenuWindow))
            {
                m_poolWindow.Add(m_starMenuWindow);
            }

            m_starMenuWindow.Initialize(tab, hideAnother);
            m_starMenuWindow.Show();
        }

        /// <summary>
        /// The fragment count reaches the window through SetData after Initialize on every call.
        /// </summary>
        private void ShowPuzzleWindow(int puzzles)
        {
            if (m_puzzleWindow == null)
            {
                m_puzzleWindow = Instantiate(m_puzzleWindowPrefab, m_window.transform).GetComponent<PuzzleWindow>();
            }
            if (!m_poolWindow.Contains(m_puzzleWindow))
            {
                m_poolWindow.Add(m_puzzleWindow);
            }
            m_puzzleWindow.Initialize();
            m_puzzleWindow.SetData(puzzles);
            m_puzzleWindow.Show();
        }

        /// <summary>
        /// Falls back to Vector3.zero before the in-game panel exists, like the other position
        /// properties.
        /// </summary>
        public Vector3 MatchThreeCounterOnePosition => m_ingamePanel != null ? m_ingamePanel.TaskOnePosition : Vector3.zero;

        /// <summary>
        /// Assigning a different panel does not update m_poolPanel. ShowIngamePanel then treats the
        /// new reference as unregistered, adds it and initializes it; assigning null makes the next
        /// show instantiate a new panel.
        /// </summary>
        public IngamePanel IngamePanel
        {
            get { return m_ingamePanel; }
            set { m_ingamePanel = value; }
        }

        /// <summary>
        /// Uses the common window pattern with no arguments, so the window's own Initialize decides
        /// what it shows.
        /// </summary>
        private void ShowAvatarChoiceWindow()
        {
            if (m_avatarChoice == null)
            {
                m_avatarChoice = Instantiate(m_avatarChoicePrefab, m_window.transform).GetComponent<AvatarChoice>();
            }
            if (!m_poolWindow.Contains(m_avatarChoice))
            {
                m_poolWindow.Add(m_avatarChoice);
            }

            m_avatarChoice.Initialize();
            m_avatarChoice.Show();
        }

        private void OnLevelLosePostAction()
        {
            var levelCount = MatchThreeLineModel.LoseLevelCount;

            if( levelCount < 3 )
            {
                return;
            }

            if (levelCount == 3)
            {
                return;
            }
        }

        /// <summary>
        /// The chapter id is applied through Initialize on every call, so one cached window serves
        /// every chapter.
        /// </summary>
        private void ShowMapHubChapterWindow(string chapterId)
        {
            if (m_mapHubChapter == null)
            {
                m_mapHubChapter = Instantiate(m_mapHubChapterPrefab, m_window.transform).GetComponent<ChapterWindow>();
            }
            if (!m_poolWindow.Contains(m_mapHubChapter))
            {
                m_poolWindow.Add(m_mapHubChapter);
            }
            m_mapHubChapter.Initialize(chapterId);
            m_mapHubChapter.Show();
        }

        /// <summary>
        /// The level number and chapter are set on every call, also when an earlier window that
        /// was closed without being destroyed is reused.
        /// </summary>
        private void ShowLevelPreviewWindow(int levelNumber, string chapter)
        {
            // SetData takes no arguments, so the level and chapter reach the window only through
            // these two properties. They are assigned before Initialize and SetData run.
            if (m_levelPreviewWindow == null)
            {
                m_levelPreviewWindow = Instantiate(m_levelPreviewWindowPrefab, m_window.transform).GetComponent<LevelPreviewWindow>();
            }
            m_levelPreviewWindow.LevelNumber = levelNumber;
            m_levelPreviewWindow.ChapterID = chapter;
            if (!m_poolWindow.Contains(m_levelPreviewWindow))
            {
                m_poolWindow.Add(m_levelPreviewWindow);
            }
            m_levelPreviewWindow.Initialize();
            m_levelPreviewWindow.SetData();
            m_levelPreviewWindow.Show();
        }

        /// <summary>
        /// Unlike most panels, it does not close the other panels. It is initialized only when
        /// created, not when re-added to the pool, and its game object is activated explicitly
        /// before Show.
        /// </summary>
        private void ShowDialogPanel()
        {
            if (m_dialogPanel == null)
            {
                m_dialogPanel = Instantiate(m_dialogPanelPrefab, m_panel.transform).GetComponent<DialogPanel>();
                m_dialogPanel.Initialize();
            }
            if (!m_poolPanel.Contains(m_dialogPanel))
            {
                m_poolPanel.Add(m_dialogPanel); 
            }
            m_dialogPanel.gameObject.SetActive(true);
            m_dialogPanel.Show();
        }

        /// <summary>
        /// Requires an existing dialog panel, or Close throws on null. Nulling the field makes the
        /// next ShowDialogPanel instantiate and initialize a fresh panel. Unlike ClosePanel, no
        /// other panel is shown afterwards.
        /// </summary>
        private void CloseDialogPanel()
        {
            m_poolPanel.Remove(m_dialogPanel);
            m_dialogPanel.Close();
            m_dialogPanel = null;
        }

        /// <summary>
        /// Pooled like the plain message window, so CloseWindow and CloswAllWindow manage it.
        /// Message and callback are replaced on every call.
        /// </summary>
        public void ShowLetterWindow(string message, Action onFinish)
        {
            if (m_letterWindow == null)
            {
                m_letterWindow = Instantiate(m_letterWindowPrefab, m_window.transform).GetComponent<MessageWindow>();
            }
            if (!m_poolWindow.Contains(m_letterWindow))
            {
                m_poolWindow.Add(m_letterWindow);
            }
            m_letterWindow.Initialize(message, onFinish);
            m_letterWindow.Show();
        }

        /// <summary>
        /// A new black screen is created on every call and is not pooled. The three keys and the
        /// duration, 2 by default, go to its Initialize.
        /// </summary>
        public void ShowBlackScreen(string key1, string key2, string key3, Action onFinish, float duration = 2)
        {
            m_blackScreen = Instantiate(m_blackScreenPrefab, m_window.transform).GetComponent<BlackScreen>();
            m_blackScreen.Initialize(key1, key2, key3, onFinish, duration);
            m_blackScreen.Show();
        }

        /// <summary>
        /// The single-key variant defaults to a duration of 3 and replaces the reference to any
        /// earlier black screen.
        /// </summary>
        public void ShowBlackScreen(string key1, Action onFinish, float duration = 3)
        {
            m_blackScreen = Instantiate(m_blackScreenPrefab, m_window.transform).GetComponent<BlackScreen>();
            m_blackScreen.Initialize(key1, onFinish, duration);
            m_blackScreen.Show();
        }

        /// <summary>
        /// Creates a new, unpooled window on each call. The two keys fill the first two Initialize
        /// arguments, with image and fourth argument null.
        /// </summary>
        public void ShowExpertOpinion(string key1, string key2, Action onFinish)
        {
            m_extendedMessageWindow = Instantiate(m_expertOpinionPrefab, m_window.transform).GetComponent<ExtendedMessageWindow>();
            m_extendedMessageWindow.Initialize(key1, key2, null, null, onFinish);
            m_extendedMessageWindow.Show();
        }

        /// <summary>
        /// Public, and also subscribed to OnShowDialogZoomEvent. Each call creates a new instance
        /// and overwrites m_extendedMessageWindow.
        /// </summary>
        public void ShowDialogZoom(string key1, Action onFinish)
        {
            m_extendedMessageWindow = Instantiate(m_dialogZoomPrefab, m_window.transform).GetComponent<ExtendedMessageWindow>();
            m_extendedMessageWindow.Initialize(key1, true, onFinish);
            m_extendedMessageWindow.Show();
        }

        /// <summary>
        /// Closes through the window's own close-button handler. If an expert opinion or extended
        /// message was shown after the zoom, that newer window is the one closed.
        /// </summary>
        public void CloseDialogZoom()
        {
            if (m_extendedMessageWindow != null)
            {
                m_extendedMessageWindow.OnCloseButtonClick();
            }
        }

        /// <summary>
        /// The key is applied on every call, so a panel still open shows the new key's print.
        /// </summary>
        private void ShowFingerprintComparisonPanel(string key)
        {
            // Opens over the current panels without closing them. The key is applied before the
            // pool check, and the object is activated explicitly before Show.
            if (m_fingerprintConparisonPanel == null)
            {
                m_fingerprintConparisonPanel = Instantiate(m_fingerprintComparisonPanelPrefab, m_panel.transform).GetComponent<FingerprintComparisonPanel>();
            }
            m_fingerprintConparisonPanel.Initialize(key);
            if (!m_poolPanel.Contains(m_fingerprintConparisonPanel))
            {
                m_poolPanel.Add(m_fingerprintConparisonPanel);
            }
            m_fingerprintConparisonPanel.gameObject.SetActive(true);
            m_fingerprintConparisonPanel.Show();
        }

        /// <summary>
        /// Initialize runs on every opening, so the inventory contents are rebuilt each time the
        /// window is shown.
        /// </summary>
        private void ShowInventoryWindow()
        {
            if (m_inventoryWindow == null)
            {
                m_inventoryWindow = Instantiate(m_inventoryWindowPrefab, m_window.transform).GetComponent<InventoryWindow>();
            }
            if (!m_poolWindow.Contains(m_inventoryWindow))
            {
                m_poolWindow.Add(m_inventoryWindow);
            }
            m_inventoryWindow.Initialize();
            m_inventoryWindow.Show();
        }

        /// <summary>
        /// Follows the same create-once, pool-once, initialize-every-time pattern as the inventory
        /// window.
        /// </summary>
        private void ShowDocumentsWindow()
        {
            if (m_documentsWindow == null)
            {
                m_documentsWindow = Instantiate(m_documentsWindowPrefab, m_window.transform).GetComponent<DocumentsWindow>();
            }
            if (!m_poolWindow.Contains(m_documentsWindow))
            {
                m_poolWindow.Add(m_documentsWindow);
            }
            m_documentsWindow.Initialize();
            m_documentsWindow.Show();
        }

        /// <summary>
        /// Not added to m_poolPanel, so CloseAllPanel and ClosePanel never close it. It is
        /// initialized only when created.
        /// </summary>
        private void ShowCharactersPanel()
        {
            if (m_charactersPanel == null)
            {
                m_charactersPanel = Instantiate(m_charactersPanelPrefab, m_panel.transform).GetComponent<CharactersPanel>();
                m_charactersPanel.Initialize();
            }

            // The first sibling is drawn first, so this keeps the characters panel behind every
            // other panel under m_panel.
            m_charactersPanel.transform.SetAsFirstSibling();

            m_charactersPanel.Show();
        }

        /// <summary>
        /// All four values go to Initialize on every call, so one cached window shows whichever
        /// character was requested last.
        /// </summary>
        private void ShowCharacterProfileWindow(string character, List<string> data, Sprite characterImage, Sprite fingerprint)
        {
            if (m_characterProfileWindow == null)
            {
                m_characterProfileWindow = Instantiate(m_characterProfileWindowPrefab, m_window.transform).GetComponent<CharacterProfileWindow>();
            }
            if (!m_poolWindow.Contains(m_characterProfileWindow))
            {
                m_poolWindow.Add(m_characterProfileWindow);
            }
            m_characterProfileWindow.Initialize(character, data, characterImage, fingerprint);
            m_characterProfileWindow.Show();
        }
    }
}
