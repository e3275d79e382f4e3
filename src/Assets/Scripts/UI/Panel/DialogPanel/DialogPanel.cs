/*
 * Runs the story dialog screen: it listens for storyline events, shows each batch of speeches in
 * one of three layouts (typed linear text, a two-way route choice, or an examination list of
 * questions and collected facts) and moves speaker figures, name plates, background and curtain to
 * match. Initialize must run first, because it records the plates' open and closed positions, sets
 * font sizes and subscribes the handlers that SetUpSpeech, SpeakerIn, SetBackground and the others
 * answer. Work meant for the start or end of a phrase is queued in m_onPhraseBegin and
 * m_onPhraseEnd; ShowSpeech runs the begin queue, and every click, skip, choice, question or Close
 * runs the end queue once and clears it. Close unsubscribes, destroys the speaker instances and
 * the panel, and OnDestroy then reports the closing through the event holder.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Storyline;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using Assets.Scripts.UI.Tools;
using Assets.Scripts.UI.Window.BuyWindow;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.DialogPanel
{
    public class DialogPanel : ObjectPanel
    {
        /// <summary>
        /// Speeches from the latest SetUpSpeech call; their count and data pick the layout in
        /// ShowSpeech, and SelectVariant indexes into them.
        /// </summary>
        private List<ISpeech> m_currentSpeeches;
        private string m_currentSpeakerID;
        private ISpeaker m_currentSpeaker;
        /// <summary>
        /// Speaker last shown on the left (position 1) and on the right (position -1); ShowSpeech
        /// compares against these to decide who walks in or out and who gets dimmed.
        /// </summary>
        private ISpeaker m_prevLeftSpeaker;
        private ISpeaker m_prevRightSpeaker;

        /// <summary>
        /// One-shot queues: handlers are added with +=, and each consumer invokes the whole chain
        /// once and then sets it to null, so work is never run twice.
        /// </summary>
        private Action m_onPhraseEnd;
        private Action m_onPhraseBegin;   

        /// <summary>
        /// Screen height is divided by these values to get a maximum font size, e.g. a 1080-pixel
        /// screen gives 1080 / 30 = 36 for dialog text and 1080 / 33.75 = 32 for facts.
        /// </summary>
        private readonly float m_dialogFontSizeProportion = 30;
        private readonly float m_factFontSizeProportion = 33.75f;
        /// <summary>
        /// Width-to-height threshold: wider screens size the fact plate and fact lines from screen
        /// height, narrower ones from screen width.
        /// </summary>
        private const float CENTER_ASPECT_RATIO = 1.6f;
        private const float FACTS_ASPECT_RATIO = 1.176667f;

        [SerializeField]
        private Vector3 m_openedShift = Vector3.zero;
        /// <summary>
        /// Typing speed in characters per second; SetUpText divides text length by it, so 200
        /// characters type in 2.5 seconds.
        /// </summary>
        private readonly float m_textSpeed = 80f;

        [Header("Base")]
        [SerializeField]
        private GameObject m_linearElement;
        [SerializeField]
        private GameObject m_chooseElement;
        [SerializeField]
        private GameObject m_treerElement;
        [SerializeField]
        private Transform m_topPlate;
        [SerializeField]
        private Transform m_dialogPlate;
        [SerializeField]
        private Image m_background;
        [SerializeField]
        private Image m_curtain;
        [SerializeField]
        private Transform m_speakerParent;
        [SerializeField]
        private AspectRatioFitter m_factsAspectRatioFitter;
        [SerializeField]
        private PrefabContainer m_speakerContainer;
        [SerializeField]
        private SpriteContainer m_taskContainer;
        [SerializeField]
        private SpriteContainer m_backContainer;

        [SerializeField]
        private Image m_namePlate;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_nameTextArea;
        [SerializeField]
        private Image m_namePlateRight;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_nameTextAreaRight;

        [Header("Linear")]
        [SerializeField]
        private TMPro.TextMeshProUGUI m_dialogTextArea;
        [SerializeField]
        private Button m_nextButton;
        [SerializeField]
        private Button m_skipButton;

        [Header("Choose")]
        [SerializeField]
        private TMPro.TextMeshProUGUI m_choose1Text;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_choose2Text;

        [Header("Tree")]
        [SerializeField]
        private Transform m_questionContainer;
        [SerializeField]
        private GameObject m_questionPrefab;
        [SerializeField]
        private Scrollbar m_scrollbar;
        [SerializeField]
        private Transform m_starObj;
        [SerializeField]
        private Text m_starCountText;
        [SerializeField]
        private GameObject m_completeExaminationButton;
        [SerializeField]
        private Transform m_factPlate;
        /// <summary>
        /// Fact line texts filled in order by ShowSpeech; they need at least as many entries as
        /// there are asked questions with fact data, and m_factTextsRect must line up index for
        /// index.
        /// </summary>
        [SerializeField]
        private List<TMPro.TextMeshProUGUI> m_factTexts;
        [SerializeField]
        private List<RectTransform> m_factTextsRect;

        [SerializeField]
        private StarFlyController m_goldStarFlyObject;

        /// <summary>
        /// Builds the panel's layout state; the plates' current local positions are read as their
        /// open positions before being moved to their closed positions, so this must run only once,
        /// on the editor-placed layout.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            DisableBack();
            m_speakerContainer.Initialize();
            m_taskContainer.Initialize();
            m_backContainer.Initialize();
            SetTextFontSize();
            InitEvents();

            // E.g. 1920x1080 gives 1.78, above 1.6, so FitInParent; 1024x768 gives 1.33, so
            // HeightControlsWidth.
            m_factsAspectRatioFitter.aspectMode = (float)Screen.width / Screen.height > CENTER_ASPECT_RATIO ? AspectRatioFitter.AspectMode.FitInParent : AspectRatioFitter.AspectMode.HeightControlsWidth;
            m_factsAspectRatioFitter.aspectRatio = FACTS_ASPECT_RATIO;

            // Scales the 140 and 380 unit slide offsets below by screen height relative to the
            // base height.
            float proportion = Screen.height / ApplicationContainer.Instance.GlobalConst.BASE_SCREEN_HEIGHT;

            // The fact plate's editor position is its closed position; it opens to the local
            // origin.
            m_factClosedPosition = m_factPlate.localPosition;
            m_factOpenedPosition = Vector3.zero;

            m_topPlateOpenedPosition = m_topPlate.localPosition;
            m_topPlateClosedPosition = m_topPlateOpenedPosition + Vector3.up * 140 * proportion;
            m_topPlate.localPosition = m_topPlateClosedPosition;

            m_dialogPlateOpenedPosition = m_dialogPlate.localPosition;
            m_dialogPlateClosedPosition = m_dialogPlateOpenedPosition + Vector3.down * 380 * proportion;
            m_dialogPlate.localPosition = m_dialogPlateClosedPosition;

            // Both plates start off-screen; the first SetUpSpeech sees this flag and slides the
            // dialog plate in.
            m_dialogPlateClosed = true;

            // Side of the screen per speaker ID: 1 is left, -1 is right. GetSpeaker and ShowSpeech
            // read it with the indexer, so a speaker ID missing here throws KeyNotFoundException;
            // SetPositionLeft can change an entry to 1 later.
            m_speakerPositions = new Dictionary<string, int>();
            m_speakerPositions.Add("Avenlee", 1);
            m_speakerPositions.Add("Emet", -1);
            m_speakerPositions.Add("GhostEmet", -1);
            m_speakerPositions.Add("Grayson", -1);
            m_speakerPositions.Add("Policeman", -1);
            m_speakerPositions.Add("Major", -1);
            m_speakerPositions.Add("Farmer", -1);
            m_speakerPositions.Add("Marchant", -1);
            m_speakerPositions.Add("Undertaker", -1);
            m_speakerPositions.Add("Librarian", -1);
            m_speakerPositions.Add("Gramophone", -1);
            m_speakerPositions.Add("AncientComputer", -1);
        }

        /// <summary>
        /// Subscribes every storyline handler; UnInitEvents removes the same set and is called from
        /// Close.
        /// </summary>
        private void InitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnSpeechesAvailableEvent += SetUpSpeech;
            ApplicationContainer.Instance.EventHolder.OnSetUpDialogEvent += SetUpDialog;
            ApplicationContainer.Instance.EventHolder.OnSetUpShoiceEvent += SetUpChoise;
            ApplicationContainer.Instance.EventHolder.OnSetDialogBackgroundByKeyEvent += SetBackground;
            ApplicationContainer.Instance.EventHolder.OnSetDialogBackgroundByActionEvent += SetBackground;
            ApplicationContainer.Instance.EventHolder.OnDialogSpeakerInEvent += SpeakerIn;
            ApplicationContainer.Instance.EventHolder.OnDialogSpeakerOutEvent += SpeakerOut;
            ApplicationContainer.Instance.EventHolder.OnInitNewTaskWindowEvent += ShowNewTask;
            ApplicationContainer.Instance.EventHolder.OnFadeDilogCurtainsEvent += FadeCurtains;
            ApplicationContainer.Instance.EventHolder.OnDialogSetSpeakerPositionEvent += SetPositionLeft;
        }

        private void UnInitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnSpeechesAvailableEvent -= SetUpSpeech;
            ApplicationContainer.Instance.EventHolder.OnSetUpDialogEvent -= SetUpDialog;
            ApplicationContainer.Instance.EventHolder.OnSetUpShoiceEvent -= SetUpChoise;
            ApplicationContainer.Instance.EventHolder.OnSetDialogBackgroundByKeyEvent -= SetBackground;
            ApplicationContainer.Instance.EventHolder.OnSetDialogBackgroundByActionEvent -= SetBackground;
            ApplicationContainer.Instance.EventHolder.OnDialogSpeakerInEvent -= SpeakerIn;
            ApplicationContainer.Instance.EventHolder.OnDialogSpeakerOutEvent -= SpeakerOut;
            ApplicationContainer.Instance.EventHolder.OnInitNewTaskWindowEvent -= ShowNewTask;
            ApplicationContainer.Instance.EventHolder.OnFadeDilogCurtainsEvent -= FadeCurtains;
            ApplicationContainer.Instance.EventHolder.OnDialogSetSpeakerPositionEvent -= SetPositionLeft;
        }

        /// <summary>
        /// Marks the next SetBackground(key) call as the first one, so it swaps the sprite at once
        /// instead of cross-fading.
        /// </summary>
        public override void Show()
        {
            base.Show();
            m_isFirst = true;
        }

        /// <summary>
        /// Runs any pending end-of-phrase work (such as closing a new-task window) before tearing
        /// down, so nothing queued is left behind.
        /// </summary>
        public override void Close()
        {
            if (m_onPhraseEnd != null)
            {
                m_onPhraseEnd();
                m_onPhraseEnd = null;
            }

            UnInitEvents();

            // Walks backwards so RemoveAt does not shift entries that are still to be visited.
            if (m_sInstants.Count > 0)
            {
                for (int i = m_sInstants.Count - 1; i >= 0; i--)
                {
                    Destroy(m_sInstants[i].gameObject);
                    m_sInstants.RemoveAt(i);
                }
            }

            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            ApplicationContainer.Instance.EventHolder.OnDialogPanelClosed();
        }

        private void SwitchButton()
        {
            m_nextButton.gameObject.SetActive(false);
            m_skipButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Defers the task window to the start of the next phrase, and only then queues its closing
        /// for that phrase's end, so the window stays up for exactly one phrase.
        /// </summary>
        public void ShowNewTask(string text, string itemKey)
        {
            m_onPhraseBegin += () => 
            {
                ApplicationContainer.Instance.UIController.ShowNewTaskInfoWindow(text, itemKey, 0f);
                m_onPhraseEnd += () => ApplicationContainer.Instance.UIController.CloseNewTaskWindow();
            };
        }

        /// <summary>
        /// Acts only in linear mode with the dialog plate open. A click while text is still typing
        /// finishes the typing at once; a click after that ends the phrase and asks the storyline
        /// to advance.
        /// </summary>
        public void OnClick()
        {
            if (m_linearElement.activeInHierarchy && !m_dialogPlateClosed)
            {
                if (m_doText != null && m_doText.IsPlaying())
                {
                    // Complete jumps the tween to its end, which fires its OnComplete and stops
                    // the typing sound.
                    m_doText.Complete();
                    m_doText = null;
                }
                else
                {
                    if (m_onPhraseEnd != null)
                    {
                        m_onPhraseEnd();
                        m_onPhraseEnd = null;
                    }

                    ApplicationContainer.Instance.EventHolder.DialogClick();
                }
            }
        }

        /// <summary>
        /// Kill(false) stops the typing without writing the rest of the text; the tween's OnKill
        /// callback stops the typing sound.
        /// </summary>
        public void OnSkipButtonClick()
        {
            if (m_doText != null)
            {
                m_doText.Kill(false);
            }

            if (m_onPhraseEnd != null)
            {
                m_onPhraseEnd();
                m_onPhraseEnd = null;
            }

            ApplicationContainer.Instance.EventHolder.DialogSkip();
        }

        /// <summary>
        /// Moves the text box to its next page when the text overflows.
        /// </summary>
        public void OnDownButtonClick()
        {
            NextPage();
        }

        /// <summary>
        /// Index 0 or 1 maps to the two route-choice speeches shown in the choose layout.
        /// </summary>
        public void OnVariantButtonClick(int index)
        {
            if (m_onPhraseEnd != null)
            {
                m_onPhraseEnd();
                m_onPhraseEnd = null;
            }

            SelectVariant(index);
        }

        /// <summary>
        /// Toggles the flag first, then slides the plate from its current end to the other over 0.6
        /// seconds.
        /// </summary>
        public void OnFactPlateButtonClick()
        {
            m_factPlateOpened = !m_factPlateOpened;
            if (m_factPlateOpened)
                StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove(m_factPlate, m_factClosedPosition, m_factOpenedPosition, 0.6f, null));
            else
                StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove(m_factPlate, m_factOpenedPosition, m_factClosedPosition, 0.6f, null));
        }

        /// <summary>
        /// Resets the remembered left and right speakers and hides every existing speaker instance
        /// without destroying it, so GetSpeaker can reactivate it later.
        /// </summary>
        private void SetUpDialog(string[] speakers)
        {
            m_prevLeftSpeaker = null;
            m_prevRightSpeaker = null;

            if (m_sInstants.Count > 0)
            {
                for (int i = m_sInstants.Count - 1; i >= 0; i--)
                {
                    m_sInstants[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Sets starting maximum font sizes; UpdateAreaFontSize later overrides the dialog text
        /// size for each line of linear text.
        /// </summary>
        private void SetTextFontSize()
        {
            float dialogFontSize = Screen.height / m_dialogFontSizeProportion;
            float factFontSize = Screen.height / m_factFontSizeProportion;
            m_dialogTextArea.fontSizeMax = dialogFontSize;
            m_choose1Text.fontSizeMax = dialogFontSize;
            m_choose2Text.fontSizeMax = dialogFontSize;
            foreach (var factText in m_factTexts)
            {
                factText.fontSizeMax = factFontSize;
            }
        }

        /// <summary>
        /// Shrinks long text. With a 1080-pixel screen the base is 1080 / 33.75 = 32; 500
        /// characters at an aspect ratio below 1.7 gives 32 * 0.86 = 27.52, and 700 characters
        /// there gives 32 * 0.86 * 0.94, about 25.87.
        /// </summary>
        private void UpdateAreaFontSize(int characterCount)
        {
            float factor = 1f;

            if (characterCount > 400 && ApplicationContainer.Instance.AspectRatio < 1.7f)
                factor *= 0.86f;

            if (characterCount > 600)
                factor *= 0.94f;

            m_dialogTextArea.fontSizeMax = (Screen.height / m_factFontSizeProportion) * factor;
        }

        private void NextPage()
        {
            m_dialogTextArea.pageToDisplay++;
        }

        /// <summary>
        /// Entry point for each new batch of speeches. Records the first meeting with a speaker by
        /// raising a per-speaker variable when it does not exist yet, then shows the speeches at
        /// once if the dialog plate is open, or after a 3-second wait and the plate's slide-in if
        /// it is closed.
        /// </summary>
        public void SetUpSpeech(List<ISpeech> speeches, string speakerID)
        {
            m_currentSpeeches = speeches;
            m_currentSpeakerID = speakerID;

            if (!ApplicationContainer.Instance.StorylineController.Variables.ContainsKey(string.Format("characterInfo_{0}_mainData", speakerID)))
            {
                ApplicationContainer.Instance.StorylineController.ExecuteAction(new StoryAction(Assets.Scripts.System.Application.StoryActionType.IncreaseVariable, string.Format("characterInfo_{0}_mainData", speakerID), "1"));
            }

            if (m_dialogPlateClosed)
            {
                // The flag is cleared before the wait, so another call arriving during those 3
                // seconds goes straight to ShowSpeech.
                m_dialogPlateClosed = false;
                StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(3f, () => DialogPlateOpen(ShowSpeech)));
            }
            else
            {
                ShowSpeech();
            }
        }

        /// <summary>
        /// Runs the queued start-of-phrase work, then picks a layout: a single speech with no
        /// conditions is linear text, two speeches whose first has ExtraData "routeChoice" are a
        /// route choice, and anything else is the examination tree.
        /// </summary>
        private void ShowSpeech()
        {
            if (m_onPhraseBegin != null)
            {
                m_onPhraseBegin();
                m_onPhraseBegin = null;
            }

            if (m_currentSpeeches.Count == 1 && m_currentSpeeches[0].Conditions.Count == 0)
            {
                m_linearElement.SetActive(true);
                m_chooseElement.SetActive(false);
                m_treerElement.SetActive(false);
                if (!m_topPlateOpened)
                    m_topPlate.gameObject.SetActive(false);

                SetUpText(GetText(m_currentSpeeches[0].SpeechID));
                m_currentSpeaker = GetSpeaker(m_currentSpeakerID);
                // A value of 1 in m_speakerPositions means the left side; any other value is
                // treated as the right.
                bool isLeft = m_speakerPositions[m_currentSpeaker.SpeakerID] == 1;

                ProcessingAttributs(m_currentSpeeches[0]);

                // Speaker animations run only while the panel is active and enabled; the name
                // plate below is set either way.
                if (isActiveAndEnabled)
                {
                    if (isLeft)
                    {
                        // When a different speaker held this side, the new one walks in and the
                        // old one walks out; the same speaker just stays and is highlighted.
                        if (m_prevLeftSpeaker != null && m_prevLeftSpeaker != m_currentSpeaker)
                        {
                            m_currentSpeaker.GoIn(false);
                            m_prevLeftSpeaker.GoOut();
                        }

                        m_currentSpeaker.Highlight();
                        m_prevLeftSpeaker = m_currentSpeaker;
                        if (m_prevRightSpeaker != null)
                            m_prevRightSpeaker.Normalize();
                    }
                    else
                    {
                        if (m_prevRightSpeaker != null && m_prevRightSpeaker != m_currentSpeaker)
                        {
                            m_currentSpeaker.GoIn(false);
                            m_prevRightSpeaker.GoOut();
                        }

                        m_currentSpeaker.Highlight();
                        m_prevRightSpeaker = m_currentSpeaker;
                        if (m_prevLeftSpeaker != null)
                            m_prevLeftSpeaker.Normalize();
                    }
                }

                SpeakerNamePlateShow(m_currentSpeakerID, m_currentSpeaker.PositionIn, Vector3.zero, isLeft);
            }
            else if (m_currentSpeeches.Count == 2 && m_currentSpeeches[0].ExtraData == "routeChoice")
            {

                m_linearElement.SetActive(false);
                m_chooseElement.SetActive(true);
                m_treerElement.SetActive(false);
                if (!m_topPlateOpened)
                    m_topPlate.gameObject.SetActive(false);

                m_choose1Text.text = GetText(m_currentSpeeches[0].SpeechID);
                m_choose2Text.text = GetText(m_currentSpeeches[1].SpeechID);
            }
            else
            {
                // The top plate slides in the first time the tree layout is used and then stays
                // open, since m_topPlateOpened is only ever set to true.
                if (!m_topPlateOpened)
                {
                    m_topPlateOpened = true;
                    StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove(m_topPlate, m_topPlateClosedPosition, m_topPlateOpenedPosition, 1f, null));
                }

                m_linearElement.SetActive(false);
                m_chooseElement.SetActive(false);
                m_treerElement.SetActive(true);
                m_topPlate.gameObject.SetActive(true);

                // Question items from a previous tree speech are destroyed so the list always
                // matches the current speeches.
                if (m_questionInstants == null)
                {
                    m_questionInstants = new List<ExaminationQuestionItem>();
                }
                else
                {
                    while (m_questionInstants.Count > 0)
                    {
                        Destroy(m_questionInstants[0].gameObject);
                        m_questionInstants.RemoveAt(0);
                    }
                }

                ExaminationQuestionItem inst;
                int factIndex = 0;
                bool isFactFirsrShow = false;
                List<KeyValuePair<int, string>> facts = new List<KeyValuePair<int, string>>();
                // Each speech not yet asked becomes a question button; an asked speech with
                // non-empty ExtraData becomes a numbered fact line, using factIndex for both the
                // number and the text slot.
                foreach (ISpeech speech in m_currentSpeeches)
                {
                    if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(speech.SpeechID + "_asked"))
                    {
                        inst = Instantiate(m_questionPrefab, m_questionContainer).GetComponent<ExaminationQuestionItem>();
                        inst.Initialize(this, speech, OnQuestionClick);
                        m_questionInstants.Add(inst);
                    }
                    else if (speech.ExtraData != string.Empty)
                    {
                        if (!ApplicationContainer.Instance.StorylineController.Variables.ContainsKey(speech.ExtraData))
                            ApplicationContainer.Instance.StorylineController.ExecuteAction(new StoryAction(Assets.Scripts.System.Application.StoryActionType.IncreaseVariable, string.Format("characterInfo|{0}|{1}", m_prevRightSpeaker.SpeakerID, speech.ExtraData), "1"));

                        // Fact lines are numbered from 1 and translated from the "ExamConclusions"
                        // category, e.g. "1) " followed by the conclusion text.
                        string factString = string.Format("{0}) {1}", (factIndex + 1), GetText(speech.ExtraData, "ExamConclusions"));

                        if ((float)Screen.width / Screen.height > CENTER_ASPECT_RATIO)
                        {
                            // Gives each fact one 40-unit row per started 55 characters, e.g. a
                            // 120-character fact gets (2 + 1) * 40 = 120 units at base screen
                            // height.
                            m_factTextsRect[factIndex].sizeDelta = new Vector2(m_factTextsRect[factIndex].rect.width, ((factString.Length / 55) + 1) * 40 * Screen.height / ApplicationContainer.Instance.GlobalConst.BASE_SCREEN_HEIGHT);
                            m_factTexts[factIndex].fontSizeMax = 32 * Screen.height / ApplicationContainer.Instance.GlobalConst.BASE_SCREEN_HEIGHT;
                        }
                        else
                        {
                            m_factTextsRect[factIndex].sizeDelta = new Vector2(m_factTextsRect[factIndex].rect.width, ((factString.Length / 55) + 1) * 40 * Screen.width / 1728f);
                            m_factTexts[factIndex].fontSizeMax = 32 * Screen.width / 1728f;
                        }

                        // A fact seen for the first time is saved as shown, left blank and queued
                        // for typing; facts seen before are shown complete at once.
                        if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(speech.SpeechID + "_fact_first_show"))
                        {
                            isFactFirsrShow = true;
                            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(speech.SpeechID + "_fact_first_show", 1);
                            m_factTexts[factIndex].text = string.Empty;
                            facts.Add(new KeyValuePair<int, string>(factIndex, factString));
                        }
                        else
                        {
                            m_factTexts[factIndex].gameObject.SetActive(true);
                            m_factTexts[factIndex].text = factString;
                        }

                        factIndex++;
                    }
                }

                // Queued new facts are typed one after another starting from the first.
                if (facts.Count > 0)
                    ShowTextTween(facts, 0);

                // The complete button appears only when every question has been asked.
                if (m_questionInstants.Count == 0)
                {
                    m_completeExaminationButton.SetActive(true);
                }
                else
                {
                    m_completeExaminationButton.SetActive(false);
                }

                m_starCountText.text = ApplicationContainer.Instance.StorylineController.GetVariable(ApplicationContainer.Instance.GlobalConst.GOLD_STAR).ToString();

                // Opens the fact plate so a newly typed fact is visible; an already open plate is
                // left alone because OnFactPlateButtonClick toggles it.
                if (isFactFirsrShow && !m_factPlateOpened)
                    OnFactPlateButtonClick();

                if (m_prevRightSpeaker != null)
                    m_prevRightSpeaker.Normalize();

                if (m_prevLeftSpeaker != null)
                    m_prevLeftSpeaker.Normalize();
            }
        }

        /// <summary>
        /// ExtraData is read as '_'-separated flags; "hideName" hides the speaker's name, e.g.
        /// "hideName_x" hides it. Flags are reset first so they apply to one speech only.
        /// </summary>
        private void ProcessingAttributs(ISpeech speech)
        {
            DropAttributsToDefault();
            if (speech.ExtraData != null)
            {
                List<string> attributes = new List<string>(speech.ExtraData.Split(new char[] { '_' }));
                for (int i = attributes.Count - 1; i >= 0; i--)
                {
                    switch (attributes[i])
                    {
                        case "hideName":
                            m_speakerNameHidden = true;
                            break;
                    }
                }
            }
        }

        private void DropAttributsToDefault()
        {
            m_speakerNameHidden = false;
        }

        /// <summary>
        /// Starts typing a line from an empty box; the tween is kept in m_doText so clicks and skip
        /// can finish or stop it, and both endings stop the typing sound. The page is reset to 1
        /// for the new text.
        /// </summary>
        private void SetUpText(string text)
        {
            m_dialogTextArea.text = string.Empty;
            UpdateAreaFontSize(text.Length);
            ApplicationContainer.Instance.AudioController.PlayAmbient("Story/SoundEffect/text_print");
            m_doText = m_dialogTextArea.DOText(text, text.Length / m_textSpeed).SetEase(Ease.Linear);
            m_doText.OnComplete(() => 
            {
                ApplicationContainer.Instance.AudioController.StopAmbient("Story/SoundEffect/text_print");
            });
            m_doText.OnKill(() =>
            {
                ApplicationContainer.Instance.AudioController.StopAmbient("Story/SoundEffect/text_print");
            });
            m_dialogTextArea.pageToDisplay = 1;
        }

        /// <summary>
        /// Creates the speaker prefab stored under this ID as a child of the speaker parent,
        /// initializes it and keeps it in m_sInstants.
        /// </summary>
        private ISpeaker InstantSpeaker(string speakerId)
        {
            m_sInstants.Add(Instantiate(m_speakerContainer[speakerId], m_speakerParent).GetComponent<ISpeaker>());
            m_sInstants[m_sInstants.Count - 1].Initialize();
            return m_sInstants[m_sInstants.Count - 1];
        }

        /// <summary>
        /// Reuses an existing instance for the ID and reactivates it, or creates one, places it on
        /// its side from m_speakerPositions and plays its entry.
        /// </summary>
        private ISpeaker GetSpeaker(string speakerId)
        {
            ISpeaker speaker = null;
            if (m_sInstants.Count > 0)
            {
                speaker = m_sInstants.Find(x => x.SpeakerID == speakerId);
            }

            if (speaker != null)
            {
                speaker.gameObject.SetActive(true);
            }
            else
            {
                speaker = InstantSpeaker(speakerId);
                speaker.SetUpPosition(m_speakerPositions[speakerId]);
                speaker.GoIn(false);
            }

            return speaker;
        }

        /// <summary>
        /// Shows the name on the plate for the speaker's side and hides the other plate.
        /// </summary>
        private void SpeakerNamePlateShow(string speakerId, Vector2 speakerPosition, Vector2 offset, bool isLeft)
        {
            if (isLeft)
            {
                m_namePlate.gameObject.SetActive(true);
                m_nameTextArea.text = GetSpeakerName(speakerId);
                m_namePlateRight.gameObject.SetActive(false);
            }
            else
            {
                m_namePlateRight.gameObject.SetActive(true);
                m_nameTextAreaRight.text = GetSpeakerName(speakerId);
                m_namePlate.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Looks up the localized name under "Dialog/{speakerID}", or a placeholder while the
        /// current speech hides names.
        /// </summary>
        private string GetSpeakerName(string speakerID)
        {
            if (!m_speakerNameHidden)
            {
                return LocalizationManager.GetTranslation(string.Format("Dialog/{0}", speakerID));
            }
            else
            {
                return "??????????";
            }
        }

        /// <summary>
        /// Switches from the linear layout to the tree layout and hides the top plate.
        /// </summary>
        private void SetUpChoise(string variant1content, string variant2content)
        {
            m_linearElement.SetActive(false);
            m_treerElement.SetActive(true);
            m_topPlate.gameObject.SetActive(false);
        }

        /// <summary>
        /// The storyline decides whether the chosen speech can be asked; only then is end-of-phrase
        /// work run and the dialog advanced.
        /// </summary>
        private void SelectVariant(int index)
        {
            if (ApplicationContainer.Instance.StorylineController.TryToAsk(m_currentSpeeches[index]))
            {
                if (m_onPhraseEnd != null)
                {
                    m_onPhraseEnd();
                    m_onPhraseEnd = null;
                }
                ApplicationContainer.Instance.EventHolder.DialogClick();
            }
        }

        /// <summary>
        /// Ignores clicks while a star is flying. A question that costs stars plays a sound, flies
        /// a gold star from the counter to the question and asks it only when the star arrives; a
        /// free question is asked at once.
        /// </summary>
        private void OnQuestionClick(ExaminationQuestionItem question, int needStar)
        {
            if (!m_starAnimationInProgress)
            {
                if (m_onPhraseEnd != null)
                {
                    m_onPhraseEnd();
                    m_onPhraseEnd = null;
                }

                if (needStar > 0)
                {
                    m_starAnimationInProgress = true;
                    ApplicationContainer.Instance.AudioController.PlaySound("starbuild/Star Buy");

                    StarFlyController starFlyOblerct = Instantiate(m_goldStarFlyObject, transform);
                    starFlyOblerct.Initialize(null, m_starObj.position, question.StarPosition, Vector3.one, Vector3.one * 0.62f, () =>
                    {
                        m_starAnimationInProgress = false;
                        if (ApplicationContainer.Instance.StorylineController.TryToAsk(question.Data))
                            ApplicationContainer.Instance.EventHolder.DialogClick();
                    });
                    // Updates only the shown count right away, e.g. 5 stars and a cost of 2
                    // display 3; the variable itself is not changed here.
                    m_starCountText.text = (ApplicationContainer.Instance.StorylineController.GetVariable(ApplicationContainer.Instance.GlobalConst.GOLD_STAR) - needStar).ToString();
                }
                else if (ApplicationContainer.Instance.StorylineController.TryToAsk(question.Data))
                    ApplicationContainer.Instance.EventHolder.DialogClick();
            }
        }

        /// <summary>
        /// Types the fact at index and, when more remain, chains the next one. Duration is the
        /// character count divided by 40 in whole numbers, so an 85-character fact takes 2 seconds.
        /// </summary>
        private void ShowTextTween(List<KeyValuePair<int, string>> facts, int index)
        {
            m_factTexts[facts[index].Key].gameObject.SetActive(true);
            ApplicationContainer.Instance.AudioController.PlayAmbient("Story/SoundEffect/text_print");
            var tweenText = m_factTexts[facts[index].Key].DOText(facts[index].Value, facts[index].Value.Length / 40).SetEase(Ease.Linear);
            tweenText.OnComplete(() =>
            {
                ApplicationContainer.Instance.AudioController.StopAmbient("Story/SoundEffect/text_print");
            });
            tweenText.OnKill(() =>
            {
                ApplicationContainer.Instance.AudioController.StopAmbient("Story/SoundEffect/text_print");
            });
            index++;
            if (index < facts.Count)
            {
                // This assignment replaces the OnComplete callback set above with one that starts
                // typing the next fact, which plays the typing sound again.
                tweenText.onComplete = () => ShowTextTween(facts, index);
            }
        }

        /// <summary>
        /// Closes the examination, and completes the minigame as well when no unasked questions
        /// remain.
        /// </summary>
        public void OnCloseExaminationButtonClick()
        {
            ApplicationContainer.Instance.StorylineController.CloseExamination();

            if (m_questionInstants.Count == 0)
                ApplicationContainer.Instance.StorylineController.CompleteCurrentMinigame(false);
        }

        /// <summary>
        /// Looks up "category/key", e.g. "Dialog/intro" by default, and falls back to the key
        /// itself when no translation comes back.
        /// </summary>
        private string GetText(string textKey, string category = "Dialog")
        {
            string result = LocalizationManager.GetTranslation(string.Format("{0}/{1}", category, textKey));
            if (result != null)
                return result;
            else
                return textKey;
        }

        /// <summary>
        /// Entry is deferred to the next phrase start. A right-side speaker entering while no right
        /// speaker is remembered becomes the remembered one, so later right-side lines replace it.
        /// </summary>
        private void SpeakerIn(string speakerId)
        {
            m_onPhraseBegin += () =>
            {
                GetSpeaker(speakerId).GoIn(true);
                if (m_prevRightSpeaker == null && m_speakerPositions[speakerId] == -1)
                {
                    m_prevRightSpeaker = GetSpeaker(speakerId);
                }
            };
        }

        /// <summary>
        /// Checks for an existing instance first, because GetSpeaker would otherwise create a
        /// speaker just to send it out.
        /// </summary>
        private void SpeakerOut(string speakerId)
        {
            if (m_sInstants.Exists(x => x.SpeakerID == speakerId))
                GetSpeaker(speakerId).GoOut();
        }

        /// <summary>
        /// Changes the speaker's side to left for the rest of this panel's life and moves its
        /// instance there if one exists.
        /// </summary>
        private void SetPositionLeft(string speakerId)
        {
            m_speakerPositions[speakerId] = 1;
            ISpeaker speaker = m_sInstants.Find(x => x.SpeakerID == speakerId);

            if (speaker != null)
            {
                speaker.SetUpPosition(m_speakerPositions[speakerId]);
            }
        }

        /// <summary>
        /// Background by key: the first call after Show sets the sprite directly and fades the
        /// curtain to 0 over 1 second; later calls with a different sprite fade the curtain to 1,
        /// swap the sprite, then fade back to 0.
        /// </summary>
        private void SetBackground(string key)
        {
            if (!m_isFirst)
            {
                if (m_background.sprite != m_backContainer[key])
                {
                    StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.Fade(m_curtain, 1, 1f, () => {
                        m_background.sprite = m_backContainer[key];
                        StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.Fade(m_curtain, 0, 1f));
                    }));
                }
            }
            else
            {
                m_isFirst = false;
                m_background.sprite = m_backContainer[key];
                StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.Fade(m_curtain, 0, 1f));
            }
        }

        /// <summary>
        /// Location change. For an unvisited location everything is hidden, the speakers are
        /// destroyed, the dialog plate is put back closed so the next SetUpSpeech slides it in, and
        /// the curtain goes black before fading out. For a visited one the plate is placed open at
        /// once.
        /// </summary>
        private void SetBackground(Action changingProcedure, bool locationVisited)
        {
            if (!locationVisited)
            {
                m_dialogPlateClosed = true;
                m_linearElement.SetActive(false);
                m_chooseElement.SetActive(false);
                m_treerElement.SetActive(false);
                m_namePlate.gameObject.SetActive(false);
                m_namePlateRight.gameObject.SetActive(false);
                changingProcedure();

                if (m_sInstants.Count > 0)
                {
                    for (int i = m_sInstants.Count - 1; i >= 0; i--)
                    {
                        Destroy(m_sInstants[i].gameObject);
                        m_sInstants.RemoveAt(i);
                    }

                    m_prevLeftSpeaker = null;
                    m_prevRightSpeaker = null;
                }

                m_dialogPlate.localPosition = m_dialogPlateClosedPosition;
                m_dialogTextArea.text = string.Empty;
                SetCurtainDown();
                StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.Fade(m_curtain, 0, 1f));
            }
            else
            {
                m_dialogPlateClosed = false;
                m_dialogPlate.localPosition = m_dialogPlateOpenedPosition;
                changingProcedure();
                StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.Fade(m_curtain, 0, 1f));
            }
        }

        /// <summary>
        /// Fades the curtain toward the given direction value over 0.5 seconds, then calls
        /// onFinish.
        /// </summary>
        private void FadeCurtains(byte direction, Action onFinish)
        {
            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.Fade(m_curtain, direction, 0.5f, onFinish));
        }

        private void FadeIn()
        {
            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.Fade(m_curtain, 0, 3f));
        }

        /// <summary>
        /// After the 3-second fade the background object is hidden.
        /// </summary>
        private void FadeOut()
        {
            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.Fade(m_curtain, 1, 3f, () => { m_background.gameObject.SetActive(false); }));
        }

        /// <summary>
        /// Black with full alpha covers the screen; the Up variant below uses alpha 0.
        /// </summary>
        private void SetCurtainDown()
        {
            m_curtain.color = new Vector4(0, 0, 0, 1);
        }

        private void SetCurtainUp()
        {
            m_curtain.color = new Vector4(0, 0, 0, 0);
        }

        /// <summary>
        /// Clears the closed flag before the slide, so OnClick accepts input while the plate is
        /// still moving; onFinish may be null.
        /// </summary>
        private void DialogPlateOpen(Action onFinish)
        {
            m_dialogPlateClosed = false;
            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove(m_dialogPlate, m_dialogPlateClosedPosition, m_dialogPlateOpenedPosition, 0.6f, () => 
            {
                if (onFinish != null)
                    onFinish();
            }));
        }

        /// <summary>
        /// Slides the plate out over 0.6 seconds and leaves m_dialogPlateClosed unchanged.
        /// </summary>
        private void DialogPlateClose(Action onFinish)
        {
            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove(m_dialogPlate, m_dialogPlateOpenedPosition, m_dialogPlateClosedPosition, 0.6f, onFinish));
        }

        private void EnableBackForZoom(string key, Action onFinish)
        {
            EnableBack();
        }

        private void EnableBack()
        {
            m_background.gameObject.SetActive(true);
        }

        private void DisableBack()
        {
            m_background.gameObject.SetActive(false);
        }

        /// <summary>
        /// Every speaker instance created for this dialog, looked up by SpeakerID; they are
        /// destroyed in Close and on a move to an unvisited location.
        /// </summary>
        private List<ISpeaker> m_sInstants = new List<ISpeaker>();
        private Dictionary<string, int> m_speakerPositions = new Dictionary<string, int>();

        /// <summary>
        /// Plate positions recorded in Initialize and used as the ends of every slide.
        /// </summary>
        private Vector3 m_factOpenedPosition = Vector3.zero;
        private Vector3 m_factClosedPosition = Vector3.zero;

        private Vector3 m_topPlateOpenedPosition = Vector3.zero;
        private Vector3 m_topPlateClosedPosition = Vector3.zero;

        private Vector3 m_dialogPlateOpenedPosition = Vector3.zero;
        private Vector3 m_dialogPlateClosedPosition = Vector3.zero;

        /// <summary>
        /// True while the dialog plate is out of view; it makes SetUpSpeech open the plate first
        /// and makes OnClick ignore input.
        /// </summary>
        private bool m_dialogPlateClosed = true;
        private bool m_isFirst;
        private bool m_speakerNameHidden;
        /// <summary>
        /// Null until the first tree layout, after which it holds the current question items.
        /// </summary>
        private List<ExaminationQuestionItem> m_questionInstants;
        private bool m_factPlateOpened = false;

        /// <summary>
        /// Typing tween of the current linear line; OnClick sets it to null after finishing it.
        /// </summary>
        private Tween m_doText;
        private bool m_topPlateOpened = false;
        /// <summary>
        /// Blocks further question clicks until the flying star arrives.
        /// </summary>
        private bool m_starAnimationInProgress = false;
    }
}
