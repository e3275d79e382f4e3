/*
 * Holds the in-game HUD panel: serialized references for the main hub, fingerprinting, star
 * building, match three, box mode, location overview, tool inspection and puzzle screens, plus
 * runtime state for them. Initialize reads the current progress type and the player's avatar from
 * ApplicationContainer, then records the starting local positions of the sliding comment and word
 * panels and of the three hub buttons. The click handlers do little work themselves and mostly
 * forward to ApplicationContainer.Instance.EventHolder. The star-building deck and cabin buttons
 * swap which of the pair is visible, and the deck button also finishes a tutorial step while the
 * tutorial is active.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.LocationOverview;
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using Assets.Scripts.UI.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.UI.Panel.IngamePanel
{
	public partial class IngamePanel : ObjectPanel
	{
		/// <summary>
		/// Does nothing; all setup for this panel is done in Initialize.
		/// </summary>
		public IngamePanel()
		{
		}

		#region GameObjects

		#region Main Hub Panel

		/// <summary>
		/// Each hub button (items, documents, characters) has a Button, a Transform whose local
		/// position Initialize saves as its start position, and a green image object.
		/// </summary>
		[Header("Main Hub")]
		[SerializeField]
		private GameObject m_mainHubPanel;
		[SerializeField]
		private Button m_toMapButton;
		[SerializeField]
		private Button m_toHubButton;

		[SerializeField]
		private Button m_itemsButton;
		[SerializeField]
		private Transform m_itemsButtonTransform;
		[SerializeField]
		private GameObject m_itemsGreenImage;

		[SerializeField]
		private Button m_documentsButton;
		[SerializeField]
		private Transform m_documentsButtonTransform;
		[SerializeField]
		private GameObject m_documentsGreenImage;

		[SerializeField]
		private Button m_charactersButton;
		[SerializeField]
		private Transform m_charactersButtonTransform;
		[SerializeField]
		private GameObject m_charactersGreenImage;

		#endregion

		#region FP

		[Header("Fingerprinting")]
		[SerializeField] private GameObject m_fingerprintingUIObject;

		[SerializeField] private Button m_powderFPButton;
		/// <summary>
		/// Unlike the other fingerprinting buttons, the powder button can be replaced from outside
		/// through this setter, and later reads of the property return the new reference.
		/// </summary>
		public Button PowderFPButton
		{
			get { return m_powderFPButton; }
			set { m_powderFPButton = value; }
		}

		[SerializeField] private Button m_brushFPButton;
		/// <summary>
		/// Read-only access to the brush button, so callers can reach it but cannot swap it out.
		/// </summary>
		public Button BrushFPButton { get { return m_brushFPButton; } }

		[SerializeField] private Button m_photoFPButton;
		[SerializeField] private Button m_completeFPButton;
		[SerializeField] private Button m_closeFPButton;
		[SerializeField] private Button m_helpFPButton;
		#endregion

		#region Objects

		[Header("Objects")]

		[SerializeField] private RectTransform m_framePanel;
		[SerializeField] private RectTransform m_starBuildingPanel;
		[SerializeField] private RectTransform m_topPanel;
		[SerializeField] private RectTransform m_bottomPanel;

		[SerializeField] private GameObject m_mapPanel;
		[SerializeField] private GameObject m_backgraund;
		[SerializeField] private GameObject m_currentLevelObject;
		[SerializeField] private GameObject m_currentMatchesObject;
		[SerializeField] private GameObject m_starProgressObject;
		[SerializeField] private GameObject m_itemObject;
		[SerializeField] private GameObject m_playerBotScorePanel;
		[SerializeField] private GameObject m_siluetPanel;
		[SerializeField] private GameObject m_wotdsPanel;
		[SerializeField] private GameObject m_tutorialPanelPrefab;
		[SerializeField] private GameObject m_matchAndTimeObj;
		[SerializeField] private GameObject m_comboObject;
		/// <summary>
		/// Silhouette images; the Siluets property builds its sprite and transform pairs from this
		/// list, in this list's order.
		/// </summary>
		[SerializeField] private List<Image> m_siluetImages;
		[SerializeField] private List<Image> m_siluetImagesBigSmall;
		[SerializeField] private List<AnimationEventHolder> m_panelsSiluet;
		[SerializeField] private List<RectTransform> m_siluetRects;
		/// <summary>
		/// Word labels; the Words property builds its text and transform pairs from this list, in
		/// this list's order.
		/// </summary>
		[SerializeField] private List<Text> m_wordsMesh;
		[SerializeField] private List<Image> m_wordsCrosslines;
		[SerializeField] private Image m_playerPortrait;
		[SerializeField] private Image m_botPortrait;
		[SerializeField] private GameObject m_timeObject;
		[SerializeField] private GameObject m_currentChapterObject;
		[SerializeField] private Image m_frameBg;
		[SerializeField] private Image m_fadePlane;
		[SerializeField] private Image m_newTaskMark;

		[SerializeField] private GameObject m_tutorialArrowPrefab;
		[SerializeField] private List<GameObject> m_tutorialNeonArrowsPrefabs;
		/// <summary>
		/// Gives outside code get and set access to the tutorial arrow prefab reference.
		/// </summary>
		public GameObject TutorialArrowPrefab
		{
			get { return m_tutorialArrowPrefab; }
			set { m_tutorialArrowPrefab = value; }
		}

		[SerializeField] private Image m_hoTimerFill;

		/// <summary>
		/// The fields below have no SerializeField, so the inspector never fills them and they
		/// start as null.
		/// </summary>
		private TutorialArrow m_tutorialArrowObject;
		private GameObject m_tutorialNeonArrowObject;
		private List<GameObject> m_listOfNeonArrows;

		//Tutorial panel
		private TutorialPanelUI m_tutorialPanel;
		/// <summary>
		/// Gives outside code get and set access to the tutorial panel; nothing in this file
		/// assigns it.
		/// </summary>
		public TutorialPanelUI TutorialPanel
		{
			get { return m_tutorialPanel; }
			set { m_tutorialPanel = value; }
		}
		#endregion

		#region Objects Match Three

		[Header("Objects Match Three")]

		[SerializeField] private GameObject m_m3_MovesObject;
		[SerializeField] private GameObject m_m3_CountersObject;
		[SerializeField] private GameObject m_m3_TaskOneObject;
		[SerializeField] private GameObject m_m3_TaskTwoObject;
		[SerializeField] private GameObject m_m3_RainbowCounterObject;
		#endregion

		#region Controls

		/// <summary>
		/// The three star properties only expose the Image fields m_star_1 to m_star_3, declared
		/// further down under Controls, and give no setter.
		/// </summary>
		public Image Star_1
		{
			get { return m_star_1; }
		}

		public Image Star_2
		{
			get { return m_star_2; }
		}

		public Image Star_3
		{
			get { return m_star_3; }
		}

		[Header("Controls")]

		// Common controls
		[SerializeField] private Text m_watchCount;
		[SerializeField] private Text m_currentLevel;
		[SerializeField] private GameObject m_matchesCountObject;
		[SerializeField] private Text m_currentMatchesCount;
		[SerializeField] private Text m_currentScore;
		[SerializeField] private Text m_pairsLeftText;
		[SerializeField] private TextMeshProUGUI m_battleCountText;
		[SerializeField] private GameObject m_battleCountPanel;
		[SerializeField] private Image m_playerScore;
		[SerializeField] private Image m_botScore;
		[SerializeField] private Image m_lampImage;
		[SerializeField] private Image m_star_1;
		[SerializeField] private Image m_star_2;
		[SerializeField] private Image m_star_3;
		[SerializeField] private List<Sprite> m_progressBarStarts;
		[SerializeField] private Text m_time;
		[SerializeField] private Text m_hintCount;
		[SerializeField] private Text m_eraseCount;
		[SerializeField] private Button m_buttonWotch;
		[SerializeField] private GameObject m_hintObject;
		[SerializeField] private Button m_buttonHint;
		[SerializeField] private Button m_buttonErase;
		[SerializeField] private Button m_buttonReload;
		[SerializeField] private Button m_buttonMenu;
		[SerializeField] private Button m_buttonSkipCard;
		[SerializeField] private Image m_progresHintLine;
		[SerializeField] private Button m_helpButton;
		[SerializeField] private Image m_proggersLine;
		[SerializeField] private Text m_goldStarCountText;
		[SerializeField] private Text m_purpleStarCountText;
		[SerializeField] private Sprite m_playerLamp;
		[SerializeField] private Sprite m_botLamp;
		[SerializeField] private Sprite m_timerFillBarA;
		[SerializeField] private Sprite m_timerFillBarB;
		/// <summary>
		/// Default colours and timings; values saved on the component in the inspector replace
		/// these initialisers.
		/// </summary>
		[SerializeField] private Color m_playerColor = Color.blue;
		[SerializeField] private Color m_botColor = Color.red;
		[SerializeField] private float m_battleCountTime = 1f;
		[SerializeField] private float m_battleWaitTime = 0.5f;
		[SerializeField] private Color m_colorGreen = new Color(0.384f, 0.863f, 0.216f);

		/// <summary>
		/// This and the position properties below read transform.position on every call, so they
		/// give the element's current world position even after layout or animation has moved it.
		/// </summary>
		public Vector3 HintPosition
		{
			get { return m_buttonHint.transform.position; }
		}

		public Vector3 SkipButtonPosition
		{
			get { return m_buttonSkipCard.transform.position; }
		}

		public Vector3 MatchCounterPosition
		{
			get { return m_currentMatchesCount.transform.position; }
		}

		public Vector3 PlayerPortraitPosition
		{
			get { return m_playerPortrait.transform.position; }
		}

		public Vector3 BotPortraitPosition
		{
			get { return m_botPortrait.transform.position; }
		}

		public Vector3 RainbowBallPosition
		{
			get { return m_m3_RainbowCounterBall.transform.position; }
		}

		/// <summary>
		/// Height of the top panel's rect in its own local units; the panel's position has no
		/// effect, so a panel 120 units tall gives 120 wherever it sits.
		/// </summary>
		public float TopOffset
		{
			get { return m_topPanel.rect.height; }
		}

		public Vector3 TaskOnePosition
		{
			get { return m_m3_TaskOneImage.transform.position; }
		}

		//Chapter level
		[SerializeField] private Text m_currentChapterText;

		// StarBuilder
		[Header("Controls Star Builder")]
		[SerializeField] private Image m_leftScroll;
		[SerializeField] private Image m_rightScroll;

		/// <summary>
		/// Only one of the deck and cabin buttons is active at a time; each click handler hides the
		/// clicked one and shows the other.
		/// </summary>
		[SerializeField] private Button m_deckButton;   // "Location" Button
		[SerializeField] private Button m_cabinButton;  // "Location" Button
		[SerializeField] private Button m_playButton;
		[SerializeField] private Button m_playButtonNonInteractable;
		[SerializeField] private Button m_starMainMenuButton;
		[SerializeField] private Button m_starBuyButton;
		[SerializeField] private GameObject m_starsCounterObject;

		// Match Three
		[Header("Controls Match Three")]
		[SerializeField] private Text m_m3_MovesText;
		[SerializeField] private Image m_m3_TaskOneImage;
		[SerializeField] private Text m_m3_TaskOneText;
		[SerializeField] private Image m_m3_TaskTwoImage;
		[SerializeField] private Text m_m3_TaskTwoText;
		[SerializeField] private Image m_m3_RainbowCounterProgressLine;
		[SerializeField] private Image m_m3_RainbowCounterBall;  // Rainbow counter
		#endregion

		#region Box Mode Controls

		[Header("Box Mode Controls")]
		[SerializeField] private List<Image> m_boxImages;
		[SerializeField] private List<Text> m_boxCounters; // in box
		[SerializeField] private GameObject m_boxPanel;
		[SerializeField] private List<Sprite> m_openBoxSprites;
		[SerializeField] private List<Sprite> m_closeBoxSprites;
		[SerializeField] private List<Image> m_boxCheckMarks;
		#endregion

		#region Location Overview

		[Header("Location Overview")]

		[SerializeField] private GameObject m_locationOverviewObject;
		[SerializeField] private GameObject m_wordsHolderObject;


		[SerializeField] private GameObject m_wordPrefab;
		[SerializeField] private GameObject m_crossLinePrefab;
		[SerializeField] private GameObject m_commentsPanelObject;
		[SerializeField] private GameObject m_commentsHolderObject;
		[SerializeField] private GameObject m_commentTextPrefab;
		/// <summary>
		/// Offset of 15 units on the y axis by default.
		/// </summary>
		[SerializeField] private Vector3 m_tabsShift = new Vector3(0, 15, 0);
		[SerializeField] private Button m_allToolCollected;
		[SerializeField] private Button m_commentHolderButton;
		[SerializeField] private GameObject m_hintButton;
		[SerializeField] private Text m_hintButtonText;
		[SerializeField] private Image m_backImage;
		[SerializeField] private GameObject m_particalsLOPrefab;
		[SerializeField] private GameObject m_wordPanelLO;

		[SerializeField] private List<TextMeshProUGUI> m_wordsList;
		[SerializeField] private List<TextMeshProUGUI> m_commentsList;

		/// <summary>
		/// Runtime state for the location overview; the three Vector3 positions stay at
		/// Vector3.zero until Initialize copies the real ones from the scene.
		/// </summary>
		private bool m_loCommentsPanelOpen;
		private bool m_startMove;
		private bool m_haveComment;
		private Vector3 m_closePosTICommentHolder = Vector3.zero;
		private Vector3 m_closePosLOCommentHolder = Vector3.zero;
		private Vector3 m_openPosCommentHolder = Vector3.zero;
		private Vector3 m_closeWordPanelLO = Vector3.zero;
		/// <summary>
		/// Filled at runtime; it has no SerializeField, so it stays null until code assigns it.
		/// </summary>
		private List<LocationOverviewToolBase> m_toolsListLocOver;
		#endregion

		#region Tool inspection

		[Header("Tool inspection")]

		[SerializeField] private GameObject m_toolsInspectionUIObject;
		[SerializeField] private GameObject m_progressBarObject;
		[SerializeField] private GameObject m_tiCommentHolderPanel;
		[SerializeField] private GameObject m_commentHolderObject;
		[SerializeField] private GameObject m_commentObject;
		[SerializeField] private Image m_progressLineImage;
		[SerializeField] private Button m_allInspectedButton;
		[SerializeField] private Button m_loCloseButton;
		[SerializeField] private List<Text> m_commentsToolsInspection;
		[SerializeField] private Button m_closeNoCompleteTiButton;
		[SerializeField] private Button m_completeTiButton;
		[SerializeField] private GameObject m_hintButtonObject;
		[SerializeField] private Button m_hintButtonTI;
		[SerializeField] private Text m_hintButtonTIText;
		[SerializeField] private Button m_loupeButton;
		[SerializeField] private Button m_rotateButton;
		[SerializeField] private Scrollbar m_verticalScrollbarTI;
		[SerializeField] private Image m_tiLoupeImage;

		/// <summary>
		/// Tracks whether the tool-inspection comment panel is open, separate from
		/// m_loCommentsPanelOpen for the location overview.
		/// </summary>
		private bool m_tiCommentsPanelOpen;

		#endregion

		#region Puzzle

		[Header("Puzzle")]
		[SerializeField] private Transform m_puzzlePanel;
		[SerializeField] private Button m_puzzleCloseButton;
		[SerializeField] private Transform m_decryptionNotePanel;
		[SerializeField] private Transform m_decryptionNote;
		[SerializeField] private List<TextMeshProUGUI> m_decryptionFacts;
		[SerializeField] private Button m_puzzleHelpButton;

		#endregion

		#endregion

		/// <summary>
		/// General runtime state shared by the panel's modes; none of it is serialized.
		/// </summary>
		private Image m_item;
		private LevelModel m_currentLevelModel;
		private float m_prevScore = 0f;
		private ComboTips m_combatTips;
		private bool m_hasBot = false;
		private bool m_hasSiluet;
		private bool m_hasWord;
		private bool m_hasCardSpot;
		private bool m_hasFalseCards;
		private bool m_hasBoxes;
		private bool m_isTimeLimited;
		private int m_aimScoreForBot = 0;
		private int m_currentPlayerScore = 0;
		private int m_currentBotScore = 0;
		private int m_contrainsTotal = 0;
		private Coroutine m_enlarge;
		private List<Sprite> m_siluetSprites;
		private List<string> m_wordsStrings;
		private float m_rectWidth;
		private float m_rectHeight;
		private Sprite[] m_taskSprites;
		private bool m_goalsComplete = false;
		private int[] m_taskCounts; // 0- sprite number, 1- count
		private string m_lastLevelChapter;
		private bool m_loupeCursorActive;
		private Vector3 m_decryptionNoteClosedPosition;
		private Vector3 m_decryptionNoteOpenedPosition;
		private bool m_factPlateOpened = false;
		private IEnumerator m_blinkAnimation;

		/// <summary>
		/// Builds a new list on every read, pairing each silhouette image's current sprite with its
		/// transform in m_siluetImages order; with no images it returns an empty list.
		/// </summary>
		public List<KeyValuePair<Sprite, Transform>> Siluets
		{
			get
			{
				List<KeyValuePair<Sprite, Transform>> siluets = new List<KeyValuePair<Sprite, Transform>>();
				foreach (Image image in m_siluetImages)
				{
					siluets.Add(new KeyValuePair<Sprite, Transform>(image.sprite, image.transform));
				}
				return siluets;
			}
		}

		/// <summary>
		/// Builds a new list on every read, pairing each word label's current text with its
		/// transform in m_wordsMesh order; with no labels it returns an empty list.
		/// </summary>
		public List<KeyValuePair<string, Transform>> Words
		{
			get
			{
				List<KeyValuePair<string, Transform>> words = new List<KeyValuePair<string, Transform>>();
				foreach (Text image in m_wordsMesh)
				{
					words.Add(new KeyValuePair<string, Transform>(image.text, image.transform));
				}
				return words;
			}
		}

		private Vector3 m_timerScale = new Vector2(1.3f, 1.3f);
		/// <summary>
		/// Starts as None and is overwritten with the level data controller's current progress type
		/// in Initialize.
		/// </summary>
		private ProgresType m_currentType = ProgresType.None;
		/// <summary>
		/// Starts true; OnHintButtonClick forwards a click only while this is true.
		/// </summary>
		private bool m_isHintActive = true;
		private List<GameObject> m_m3FlyingObjectsList = new List<GameObject>();
		private List<GameObject> m_movingTaskObjectsList = new List<GameObject>();

		/// <summary>
		/// Starts at -1 before anything in this file assigns it.
		/// </summary>
		private int m_nextLevelNumber = -1;

		/// <summary>
		/// Stay at Vector3.zero until Initialize stores the hub buttons' local positions.
		/// </summary>
		private Vector3 m_itemsButtonStartPosition = Vector3.zero;
		private Vector3 m_documentsButtonStartPosition = Vector3.zero;
		private Vector3 m_charactersButtonStartPosition = Vector3.zero;

		/// <summary>
		/// Runs the base setup first, then InitEvents, before reading the progress type and
		/// capturing panel positions.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			InitEvents();
			m_currentType = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType;
			// The profile's AvatarIndex is used directly as an index into PlayerAvatarsSmall, so
			// an index past the end of that collection throws here and the rest of Initialize is
			// skipped.
			m_playerPortrait.sprite = ApplicationContainer.Instance.UIController.PlayerAvatarsSmall[
					ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.AvatarIndex];

			FindNextLevel();
			// Saves the layout's starting local positions of the location-overview comment panel,
			// the tool-inspection comment panel and the word panel; these positions are read from
			// the panels as they stand when Initialize runs.
			m_closePosLOCommentHolder = m_commentsPanelObject.transform.localPosition;
			m_closePosTICommentHolder = m_tiCommentHolderPanel.transform.localPosition;
			m_closeWordPanelLO = m_wordPanelLO.transform.localPosition;

			// Saves each hub button's starting local position from its Transform reference, not
			// from the Button itself.
			m_itemsButtonStartPosition = m_itemsButtonTransform.localPosition;
			m_documentsButtonStartPosition = m_documentsButtonTransform.localPosition;
			m_charactersButtonStartPosition = m_charactersButtonTransform.localPosition;
		}

		/// <summary>
		/// Plays the switch sound, hides the deck button and shows the cabin button, then raises
		/// the location-change event.
		/// </summary>
		public void OnDeckButtonClick()
		{
			ApplicationContainer.Instance.AudioController.PlaySound("starbuild/Loc Switch");
			m_deckButton.gameObject.SetActive(false);
			m_cabinButton.gameObject.SetActive(true);

			// While the tutorial runs, clicking the deck button turns the menu, reload, star menu,
			// play, inactive play and buy buttons back to interactable, sets state key
			// TUTORIAL_STEP_NUMBER + 30 to 1, raises OnCloseStep and closes the tutorial panel.
			if (ApplicationContainer.Instance.TutorialController.IsActive == true)
			{
				m_buttonMenu.interactable = true;
				m_buttonReload.interactable = true;
				m_starMainMenuButton.interactable = true;
				m_playButton.interactable = true;
				m_playButtonNonInteractable.interactable = true;
				m_starBuyButton.interactable = true;
				ApplicationContainer.Instance.DataBaseHolder.GameState
					.SetState(
						ApplicationContainer.Instance.GlobalConst
							.TUTORIAL_STEP_NUMBER + 30, 1);
				ApplicationContainer.Instance.EventHolder.OnCloseStep();
				ClosePanelTutorial();
			}

			// Raised on every deck click, after the tutorial branch when it ran; the cabin handler
			// raises the same event, so listeners get no sign of which way the switch went.
			ApplicationContainer.Instance.EventHolder.OnChangeStarBuildingLocation();
		}

		/// <summary>
		/// Does the reverse of OnDeckButtonClick, showing the deck button again, but it has no
		/// tutorial branch.
		/// </summary>
		public void OnCabinButtonClick()
		{
			ApplicationContainer.Instance.AudioController.PlaySound("starbuild/Loc Switch");
			m_deckButton.gameObject.SetActive(true);
			m_cabinButton.gameObject.SetActive(false);

			ApplicationContainer.Instance.EventHolder.OnChangeStarBuildingLocation();
		}

		/// <summary>
		/// Forwards the click to the shared event holder and does no work itself.
		/// </summary>
		public void OnMenuButtonClick()
		{
			ApplicationContainer.Instance.EventHolder.OnMenuButtonClick();
		}

		/// <summary>
		/// Forwards the click to the shared event holder and does no work itself.
		/// </summary>
		public void OnWotchButtonClick()
		{
			ApplicationContainer.Instance.EventHolder.OnWotchButtonClick();
		}

		/// <summary>
		/// Clicks are dropped without effect while m_isHintActive is false; otherwise they go
		/// straight to the event holder.
		/// </summary>
		public void OnHintButtonClick()
		{
			if (m_isHintActive)
				ApplicationContainer.Instance.EventHolder.OnHintButtonClick();
		}
	}
}
