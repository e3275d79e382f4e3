/*
 * A scene-level singleton that creates the game's controllers and exposes them through mostly
 * read-only properties. On Start it hooks Unity log messages into Console when debug mode is on.
 * It then computes screen bounds from the aspect ratio and creates the event holder, database, UI
 * and application controller in that order, before it loads camera actions and sets the cursor.
 * The other controllers are created later by the Initialize methods, each of which instantiates
 * its prefab only while its field is null. The class also freezes game time when the window loses
 * focus and switches between software cursor textures.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.Fingerprinting;
using Assets.Scripts.Core.LocationOverviewController;
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.Core.Map;
using Assets.Scripts.Core.Puzzle;
using Assets.Scripts.Core.Storyline;
using Assets.Scripts.System.DataBase;
using Assets.Scripts.System.DataBase.Models.History;
using Assets.Scripts.System.Tools;
using System.Collections.Generic;
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Scripts.System.Application
{
  public class ApplicationContainer : Singleton<ApplicationContainer>
  {
    [SerializeField]
    private Camera m_worldCamera;
    [SerializeField]
    private GameObject m_uiPrefab;
    [SerializeField]
    private GameObject m_LevelControllerObject;
    [SerializeField]
    private GameObject m_starBuildingControllerObject;

    /// <summary>
    /// The active default cursor texture. InitializeObjects sets it to the big variant, and
    /// SetDefaultCursor draws it.
    /// </summary>
    private Texture2D m_cursoreTexture;
    [SerializeField]
    private Texture2D m_cursoreTextureBig;
    [SerializeField]
    private Texture2D m_cursoreTextureSmall;

    /// <summary>
    /// The active hammer cursor texture. InitializeObjects sets it to the big variant, and
    /// SetHammerCursor draws it.
    /// </summary>
    private Texture2D m_hammerCursorTexture;
    [SerializeField]
    private Texture2D m_loupeCursorTexture;
    [SerializeField]
    private Texture2D m_hammerCursorTextureBig;
    [SerializeField]
    private Texture2D m_hammerCursorTextureSmall;

    [SerializeField]
    private Texture2D m_powderCursor;
    [SerializeField]
    private Texture2D m_brushCursor;

    [SerializeField]
    private Texture2D m_photoOkCursor;
    [SerializeField]
    private Texture2D m_photoNoCursor;

    [SerializeField]
    private Texture2D m_rightScrollArrow;
    [SerializeField]
    private Texture2D m_leftScrollArrow;

    [SerializeField]
    private AudioController m_audioController;

    [SerializeField]
    private CameraController m_worldCameraController;
    [SerializeField]
    private GameObject m_tutorialControllerObj;
    [SerializeField]
    private GameObject m_dectyptionPuzzleControllerObj;
    [SerializeField]
    private GameObject m_assemblyPuzzleControllerObj;
    [SerializeField]
    private GameObject m_storylineControllerObj;
    [SerializeField]
    private GameObject m_locationOverviewObject;
    [SerializeField]
    private GameObject m_toolsInspectionObject;
    [SerializeField]
    private GameObject m_fingerprintingObject;
    [SerializeField]
    private GameObject m_mapControllerObject;
    /// <summary>
    /// When set in the inspector, Start subscribes DoLogError to Unity's log messages.
    /// </summary>
    [SerializeField]
    private bool m_isDebugMode;
    [SerializeField]
    private bool m_isSurvey;

    private UIController m_uiController;
    private EventHolder m_eventHolder;
    private DataBaseHolder m_dataBaseHolder;
    private MapController m_mapController;
    private ApplicationController m_applicationController;
    private LevelController m_LevelController;
    private StarBuildingController m_starBuildingController;
    private StorylineController m_storylineController;

    private GlobalConst m_globalConst = new GlobalConst();

    /// <summary>
    /// The size of the play area in world units. It is derived in InitializeObjects from the screen
    /// bounds and stays zero until Start runs.
    /// </summary>
    private float m_width;
    private float m_height;
    /// <summary>
    /// Starts true, but InitializeObjects sets it to false, so IsMobile reads true only before
    /// Start has run.
    /// </summary>
    private bool m_isMobile = true;
    /// <summary>
    /// Bottom-left and top-right corners of the play area. They are zero until InitializeObjects
    /// computes them from the aspect ratio.
    /// </summary>
    private Vector2 m_minPoint = Vector2.zero;
    private Vector2 m_maxPoint = Vector2.zero;
    /// <summary>
    /// Defaults to 1.5 until Start replaces it with the real screen width divided by height.
    /// </summary>
    private float m_aspectRatio = 1.5f;
    private Vector2 m_hotSpotTextureCursor = Vector2.zero;
    private TutorialController m_tutorialController;
    private DecryptionPuzzle m_decryptionPuzzleController;
    private AssemblyPuzzle m_assemblyPuzzleController;
    private UtilityContainer m_utilityContainer = new UtilityContainer();

    /// <summary>
    /// Stays null until InitializeHistory is called, so HistoryProgress can return null before
    /// then.
    /// </summary>
    private HistoryProgress m_historyProgress = null;

    private LocationOverviewController m_locationOverviewController;
    private ToolsInspectionController m_toolsInspectionController;
    private List<CameraActionModel> m_cameraActionModels;

    private FingerprintingController m_fingerprintingController;

    #region Public properties
    public EventHolder EventHolder { get { return m_eventHolder; } }
    public UtilityContainer Utility { get { return m_utilityContainer; } }
    public float AspectRatio{get{return m_aspectRatio;}}
    public UIController UIController { get { return m_uiController; } }
    public DataBaseHolder DataBaseHolder { get { return m_dataBaseHolder; } }
    public GlobalConst GlobalConst { get { return m_globalConst; } }
    public ApplicationController ApplicationController { get { return m_applicationController; } }
    public StarBuildingController StarBuildingController { get { return m_starBuildingController; } }
    public MapController MapController { get { return m_mapController; } }
    public LevelController LevelController { get { return m_LevelController; } }
    public AudioController AudioController { get { return m_audioController; } }
    public StorylineController StorylineController { get { return m_storylineController; } }
    public HistoryProgress HistoryProgress { get { return m_historyProgress; } }
    public bool IsMobile { get { return m_isMobile; } }
    public Vector2 ScrenMinPoint { get { return m_minPoint; } }
    public Vector2 ScrenMaxPoint { get { return m_maxPoint; } }
    public float Width { get { return m_width; } }
    public float Height { get { return m_height; } }
    public bool IsDebugMode { get { return m_isDebugMode; } }
    public Texture2D CursorTexture { get { return m_cursoreTexture; } }
    public Texture2D HammerCursorTexture { get { return m_hammerCursorTexture; } }
    public TutorialController TutorialController { get { return m_tutorialController; } }
    public bool IsSurvey { get { return m_isSurvey; } }
    public LocationOverviewController LocationOverviewController { get { return m_locationOverviewController; } }
    public ToolsInspectionController ToolsInspectionController { get { return m_toolsInspectionController; } }
    public Camera WorldCamera { get { return m_worldCamera; } }
    /// <summary>
    /// The setter lets other code swap the list loaded from XML at startup.
    /// </summary>
    public List<CameraActionModel> CameraActionModels { get { return m_cameraActionModels; } set { m_cameraActionModels = value; } }
    public FingerprintingController FingerprintingController { get { return m_fingerprintingController; } set { m_fingerprintingController = value; } }
    #endregion
    #region Awake/Update/Start
    /// <summary>
    /// The log hook is registered first, so in debug mode any warning or error raised while the
    /// objects are created already reaches Console.
    /// </summary>
    void Start ()
    {
      RegisterLogCallback();
      InitializeObjects();
    }
    #endregion
    #region Listeners
    /// <summary>
    /// Losing focus sets the time scale to 0. Regaining it restores 1 only when there is no
    /// application controller yet or the game isn't paused, so a user pause survives a focus
    /// change.
    /// </summary>
    void  OnApplicationFocus(bool hasFocus)
    {
      if (!hasFocus)
      {
        Time.timeScale = 0; 
      } else {
        if(m_applicationController == null || !m_applicationController.IsGamePaused){
          Time.timeScale = 1;  
        }
      }
    }  
    #endregion 

    #region Initialization
    /// <summary>
    /// Idempotent: a second call keeps the existing HistoryProgress and its state.
    /// </summary>
    public void InitializeHistory()
    {
      if (m_historyProgress == null)
      {
        m_historyProgress = new HistoryProgress();
      }
    }

    /// <summary>
    /// The controller is instantiated once, but Initialize runs on every call, so repeated calls
    /// re-run setup on the same instance.
    /// </summary>
    public void InitializeLevelController()
    {
      if (m_LevelController == null)
      {
        m_LevelController = Instantiate(m_LevelControllerObject).GetComponent<LevelController>();

      }
      m_LevelController.Initialize();

    }
    /// <summary>
    /// Instantiates and initializes only on the first call; later calls do nothing. The map,
    /// storyline, location overview, tools inspection and fingerprinting initializers work the same
    /// way.
    /// </summary>
    public void InitializeStarBuildingController()
    {
      if (m_starBuildingController == null)
      {
        m_starBuildingController = Instantiate(m_starBuildingControllerObject).GetComponent<StarBuildingController>();
        m_starBuildingController.Initialize();
      }

    }

    public void InitializeMapController()
    {
      if (m_mapController == null)
      {
        m_mapController = Instantiate(m_mapControllerObject).GetComponent<MapController>();
        m_mapController.Initialize();
      }
    }

    public void InitializeStorylineController()
    {
      if (m_storylineController == null)
      {
        m_storylineController = Instantiate(m_storylineControllerObj).GetComponent<StorylineController>();
        m_storylineController.Initialize();
      }
    }

    /// <summary>
    /// Like the level controller: created once, but Initialize runs again on every call.
    /// </summary>
    public void InitializeTutorialController()
    {
      if (m_tutorialController == null)
      {
        m_tutorialController = Instantiate(m_tutorialControllerObj).GetComponent<TutorialController>();
      }
      m_tutorialController.Initialize();
    }

    /// <summary>
    /// The controller is created and initialized once. Each call then builds the puzzle for the
    /// given ID on that same instance.
    /// </summary>
    public void InitializeDecryptionPuzzleController(string puzzleId)
    {
      if (m_decryptionPuzzleController == null)
      {
        m_decryptionPuzzleController = Instantiate(m_dectyptionPuzzleControllerObj).GetComponent<DecryptionPuzzle>();
        m_decryptionPuzzleController.Initialize();
      }

      m_decryptionPuzzleController.InstantiatePuzzle(puzzleId);
    }

    /// <summary>
    /// Same pattern as the decryption puzzle: one controller, with a puzzle instantiated per call.
    /// </summary>
    public void InitializeAssemblyPuzzleController(string puzzleId)
    {
      if (m_assemblyPuzzleController == null)
      {
        m_assemblyPuzzleController = Instantiate(m_assemblyPuzzleControllerObj).GetComponent<AssemblyPuzzle>();
        m_assemblyPuzzleController.Initialize();
      }

      m_assemblyPuzzleController.InstantiatePuzzle(puzzleId);
    }
    
    public void InitializeLocationOverviewController()
    {
      if(m_locationOverviewController == null)
      {
        m_locationOverviewController = Instantiate(m_locationOverviewObject).GetComponent<LocationOverviewController>();
        m_locationOverviewController.Initialize();
      }
    }

    public void InitializeToolsInspectionController()
    {
      if(m_toolsInspectionController == null)
      {
        m_toolsInspectionController = Instantiate(m_toolsInspectionObject).GetComponent<ToolsInspectionController>();
        m_toolsInspectionController.Initialize();
      }
    }

    /// <summary>
    /// Goes through the property instead of the field, with the same effect: the prefab is created
    /// and initialized only while nothing is assigned.
    /// </summary>
    public void InitializeFingerprintingController(){
      if(FingerprintingController == null){
        FingerprintingController = Instantiate(m_fingerprintingObject).GetComponent<FingerprintingController>();
        FingerprintingController.Initialize();
      }
    }

    #endregion Initialization

    /// <summary>
    /// Sets up defaults, screen bounds and core objects. The order matters: the database must exist
    /// before the camera actions are read and before the cursor checks the profile.
    /// </summary>
    private void InitializeObjects()
    {
      m_cursoreTexture = m_cursoreTextureBig;
      m_hammerCursorTexture = m_hammerCursorTextureBig;
      m_hotSpotTextureCursor = new Vector2(15, 0);
      m_isMobile = false;

      // The float cast prevents integer division; 1920 / 1080 with ints would give 1 instead of
      // about 1.778.
      m_aspectRatio = (float)Screen.width / Screen.height;
      // Example at 1920x1080: ratio 1.778, min x = -5.4 * 1.778 + 1.8 = -7.8, max x = 7.8, so
      // Width = 15.6 and Height = 3.4 + 3.4 = 6.8.
      m_minPoint = new Vector2(-5.4f * m_aspectRatio + 1.8f, -3.4f);
      m_maxPoint = new Vector2(5.4f * m_aspectRatio - 1.8f, 3.4f);
      m_width = Mathf.Abs(m_minPoint.x) + Mathf.Abs(m_maxPoint.x);
      m_height = Mathf.Abs(m_minPoint.y) + Mathf.Abs(m_maxPoint.y);
      if (m_eventHolder == null)
      {
        // Creating a GameObject with the component type attaches that component, and GetComponent
        // then returns it. The database and application controller are created the same way.
        m_eventHolder = new GameObject("EventHolder", typeof(EventHolder)).GetComponent<EventHolder>();
        m_eventHolder.Initialize();
      }
      if (m_dataBaseHolder == null)
      {
        m_dataBaseHolder = new GameObject("DataBase", typeof(DataBaseHolder)).GetComponent<DataBaseHolder>();
        m_dataBaseHolder.Initialize();

      }
      if (m_uiController == null)
      {
        // The UI comes from a prefab, so it is instantiated instead of built from an empty
        // GameObject.
        m_uiController = Instantiate(m_uiPrefab).GetComponent<UIController>();
        m_uiController.Initialize();
      }
      if (m_applicationController == null)
      {
        m_applicationController = new GameObject("ApplicationController", typeof(ApplicationController)).GetComponent<ApplicationController>();
        m_applicationController.Initialize();
      }
      // The world camera controller is assigned in the inspector and is initialized on every run
      // of this method, not only when created.
      m_worldCameraController.Initialize();
      m_cameraActionModels = new List<CameraActionModel>();
      // Loads the camera actions through the database's file manager, which is why DataBaseHolder
      // must be initialized above.
      m_cameraActionModels = DataBaseHolder.FileManager.ReadCameraActionXML(GlobalConst.NAME_XML_CAMERA_ACTION);
      // Set last, because SetDefaultCursor reads the current profile from the database.
      Instance.SetDefaultCursor();
    }

    #region Logging
    private void RegisterLogCallback()
    {
      // Outside debug mode nothing subscribes, so DoLogError is never called by Unity.
      if (IsDebugMode)
      {
        UnityEngine.Application.logMessageReceived += DoLogError;
      }
    }

    /// <summary>
    /// Plain Log messages are ignored. Every other type prints as "Type: message", for example
    /// "Warning: msg". Error, Exception and Assert also open Console and print the stack trace.
    /// </summary>
    public void DoLogError(string condition, string trace, LogType logType)
    {
      if (logType != LogType.Log)
      {
        Console.LOG(logType.ToString() + ": " + condition);
        if (logType == LogType.Error || logType == LogType.Exception || logType == LogType.Assert)
        {
          Console.Show();
          Console.LOG(trace);
        }
      }
    }
    #endregion
    #region Cursors
    /// <summary>
    /// ForceSoftware makes Unity draw the cursor itself, with the hot spot given in pixels from the
    /// texture's top-left corner.
    /// </summary>
    private void SetCursorTexture(Texture2D currentTexture, Vector2 cursorHotSpot)
    {
      Cursor.SetCursor(currentTexture, cursorHotSpot, CursorMode.ForceSoftware);
    }
    /// <summary>
    /// Uses the custom texture only when the database exists and the current profile doesn't ask
    /// for the system cursor. Otherwise a null texture with Auto mode restores the operating system
    /// cursor.
    /// </summary>
    public void SetDefaultCursor()
    {
      if (DataBaseHolder != null && !DataBaseHolder.Profiles.CurrentProfile.IsSystemCursor)
      {
        SetCursorTexture(m_cursoreTexture, m_hotSpotTextureCursor);
      }
      else
      {
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
      }
    }
    /// <summary>
    /// The hammer and loupe cursors share the same hot spot constant from GlobalConst.
    /// </summary>
    public void SetHammerCursor()
    {
      SetCursorTexture(m_hammerCursorTexture, GlobalConst.MATCHTHREE_HAMMER_CURSOR_HOT_SPOT);
    }
    public void SetLoupeCursor()
    {
      SetCursorTexture(m_loupeCursorTexture, GlobalConst.MATCHTHREE_HAMMER_CURSOR_HOT_SPOT);
    }
    /// <summary>
    /// Powder, brush and photo cursors use fixed pixel hot spots inside their textures: (50,50),
    /// (40,40) and (127,127).
    /// </summary>
    public void SetPowderCursor()
    {
      SetCursorTexture(m_powderCursor, new Vector2(50, 50));
    }
    public void SetBrushCursor()
    {
      SetCursorTexture(m_brushCursor, new Vector2(40, 40));
    }
    public void SetPhotoCursorOk()
    {
      SetCursorTexture(m_photoOkCursor, new Vector2(127, 127));
    }
    public void SetPhotoCursorNo()
    {
      SetCursorTexture(m_photoNoCursor, new Vector2(127, 127));
    }
    /// <summary>
    /// Both scroll arrows click at the texture's top-left corner, (0,0).
    /// </summary>
    public void SetRightScrollArrowCursor()
    {
      SetCursorTexture(m_rightScrollArrow, new Vector2(0, 0));
    }
    public void SetLeftScrollArrowCursor()
    {
      SetCursorTexture(m_leftScrollArrow, new Vector2(0, 0));
    }
    #endregion
  }
}
