/*
 * Plays a story ending as a sequence of slides, each a background sprite with localized text typed
 * out on top, moving forward on clicks. A caller runs Initialize with a preset key, which fills
 * parallel arrays of text keys and background keys. Show then drops an opaque black curtain and
 * fades in the first slide. OnClick either finishes the running typewriter tween or advances, with
 * a curtain fade only when the background sprite changes. After the last slide it stops the ending
 * ambient, shows the credits black screen and asks for the panel to be closed, and Close destroys
 * the GameObject.
 */
using I2.Loc;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;

namespace Assets.Scripts.UI.Panel.ScreenHistory
{
    /// <summary>
    /// Single-use ending panel: Initialize(presetKey) must run before Show, because Show reads the
    /// arrays that SetUpData fills and the sprites from the container. Close destroys the
    /// GameObject, so each run needs a new instance.
    /// </summary>
    public class ScreenHistory : ObjectPanel
    {
        #region Fields
        /// <summary>
        /// Holds the sprite for the current slide; ShowNext compares this sprite with the next
        /// slide's sprite to decide whether a curtain fade is needed.
        /// </summary>
        [SerializeField]
        private Image m_backImage;
        /// <summary>
        /// Full-screen curtain image; its alpha is set directly by SetCurtainDown/SetCurtainUp and
        /// animated by FadeCurtains to hide background swaps.
        /// </summary>
        [SerializeField]
        private Image m_curtain;
        /// <summary>
        /// Target of the typewriter tween; its fontSizeMax is scaled to the screen height when the
        /// panel is shown.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI m_text;
        /// <summary>
        /// Assigned in the inspector; no method here sets its sprite.
        /// </summary>
        [SerializeField]
        private Image m_avatar;
        /// <summary>
        /// Assigned in the inspector; click handling goes through the public OnClick method.
        /// </summary>
        [SerializeField]
        private Button m_buttonNext;
        /// <summary>
        /// Looked up with an indexer by background key such as "Story_End_Worried"; it is
        /// initialized in Initialize before any lookup happens.
        /// </summary>
        [SerializeField]
        private SpriteContainer m_container;

        /// <summary>
        /// Text keys for the slides, one per slide and in display order; its length sets the slide
        /// count and the end condition in ShowNext.
        /// </summary>
        private string[] m_textArr;
        /// <summary>
        /// Background keys that run parallel to m_textArr: entry i is the background for text i, so
        /// it must be at least as long as m_textArr.
        /// </summary>
        private string[] m_backKeyArr;
        /// <summary>
        /// Four avatar keys per preset, set in every case of SetUpData; ShowFirst, ShowNext and the
        /// other methods shown do not read it.
        /// </summary>
        private string[] m_avatarKeyArr;
        /// <summary>
        /// The typewriter tween for the current slide; OnClick checks it to choose between
        /// finishing the text and moving on, and sets it to null after forcing completion.
        /// </summary>
        private Tween m_doText;

        /// <summary>
        /// Divisor for the maximum font size: on a 1080-pixel-high screen, fontSizeMax becomes 1080
        /// / 30 = 36.
        /// </summary>
        private readonly float m_dialogFontSizeProportion = 30f;
        /// <summary>
        /// Characters per second for the typewriter: a 200-character line takes 200 / 80 = 2.5
        /// seconds.
        /// </summary>
        private readonly float m_textSpeed = 80f;
        /// <summary>
        /// Zero-based index of the slide on screen, indexing both m_textArr and m_backKeyArr.
        /// </summary>
        private int m_slideIndex;
        /// <summary>
        /// Input gate: false from the start and during every fade or advance, and set true only
        /// once a slide's text has started typing, so clicks during transitions are ignored.
        /// </summary>
        private bool m_interactable;
        #endregion

        #region Methods
        #region Public methods
        /// <summary>
        /// The order matters: the sprite container is initialized before anything can index it,
        /// then the parameterless Initialize runs, then SetUpData picks the arrays for the preset.
        /// </summary>
        public void Initialize(string presetKey)
        {
            m_container.Initialize();
            Initialize();
            SetUpData(presetKey);
        }

        /// <summary>
        /// Sets the font size cap first, then makes the curtain fully opaque so the first
        /// background is set while hidden, and finally starts the fade-in in ShowFirst.
        /// </summary>
        public override void Show()
        {
            SetTextFontSize();
            SetCurtainDown();
            ShowFirst();
        }

        /// <summary>
        /// Runs the base close, then destroys the whole GameObject, so this instance cannot be
        /// shown again.
        /// </summary>
        public override void Close()
        {
            base.Close();
            Destroy(gameObject);
        }

        /// <summary>
        /// Two-step click: while the text is still typing, a click completes the tween so the full
        /// text appears at once. The next click, or any click after the tween ends on its own,
        /// advances to the next slide.
        /// </summary>
        public void OnClick()
        {
            if (m_interactable)
            {
                // The null check covers the state right after a forced completion; IsPlaying also
                // returns false once the tween has finished naturally, so that case falls through
                // to advancing.
                if (m_doText != null && m_doText.IsPlaying())
                {
                    // Completing the tween jumps it to its end value, so the whole localized
                    // string is written into the text component immediately.
                    m_doText.Complete();
                    m_doText = null;
                }
                else
                {
                    // Input is cleared before ShowNext so a second click during a curtain fade
                    // cannot advance twice; every path in ShowNext that shows a slide sets it true
                    // again.
                    m_interactable = false;
                    ShowNext();
                }
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Fills the parallel text and background arrays for one ending. presetKey must match one
        /// of the case labels exactly, because there is no default branch, and ShowFirst indexes
        /// the arrays straight away. In every case the two arrays have equal length, and
        /// consecutive equal background keys let ShowNext skip the curtain fade between those
        /// slides.
        /// </summary>
        private void SetUpData(string presetKey)
        {
            switch (presetKey)
            {
                // 12 slides; the background changes when moving to indices 2, 6, 8 and 10, so only
                // those four advances run a curtain fade.
                case "Final_GreenTruth_Avenlee":
                    {
                        m_textArr = new string[]
                        {
                            "Final_GreenTruth_Avenlee_1",
                            "Final_GreenTruth_Avenlee_1a",
                            "Final_GreenTruth_Avenlee_2",
                            "Final_GreenTruth_Avenlee_2a",
                            "Final_GreenTruth_Avenlee_2b",
                            "Final_GreenTruth_Avenlee_2c",
                            "Final_GreenTruth_Avenlee_3",
                            "Final_GreenTruth_Avenlee_3a",
                            "Final_GreenTruth_Avenlee_4",
                            "Final_GreenTruth_Avenlee_4a",
                            "Final_GreenTruth_Avenlee_5",
                            "Final_GreenTruth_Avenlee_5a",
                        };
                        // Each entry is the background for the text key at the same position;
                        // repeated keys group slides under one image.
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Avenlee_Altar",
                            "Story_End_Avenlee_Altar",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Melanie_Capital",
                            "Story_End_Melanie_Capital",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        // Avatar keys for this preset; m_avatarKeyArr is set here but not read by
                        // the other methods shown.
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // 11 slides; the background changes at indices 3, 5, 7 and 9. The first three
                // slides share one image, so the first two advances need no fade.
                case "Final_GreenTruth_Grayson":
                    {
                        m_textArr = new string[]
                        {
                            "Final_GreenTruth_Grayson_1",
                            "Final_GreenTruth_Grayson_1a",
                            "Final_GreenTruth_Grayson_1b",
                            "Final_GreenTruth_Grayson_2",
                            "Final_GreenTruth_Grayson_2a",
                            "Final_GreenTruth_Grayson_3",
                            "Final_GreenTruth_Grayson_3a",
                            "Final_GreenTruth_Grayson_4",
                            "Final_GreenTruth_Grayson_4a",
                            "Final_GreenTruth_Grayson_5",
                            "Final_GreenTruth_Grayson_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Science_Boom",
                            "Story_End_Science_Boom",
                            "Story_End_Science_Boom",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Melanie_Capital",
                            "Story_End_Melanie_Capital",
                            "Story_End_War_Coming",
                            "Story_End_War_Coming",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // 10 slides in five pairs, so the background changes at indices 2, 4, 6 and 8, and
                // every second advance fades.
                case "Final_GreenTruth_Neal":
                    {
                        m_textArr = new string[]
                        {
                            "Final_GreenTruth_Neal_1",
                            "Final_GreenTruth_Neal_1a",
                            "Final_GreenTruth_Neal_2",
                            "Final_GreenTruth_Neal_2a",
                            "Final_GreenTruth_Neal_3",
                            "Final_GreenTruth_Neal_3a",
                            "Final_GreenTruth_Neal_4",
                            "Final_GreenTruth_Neal_4a",
                            "Final_GreenTruth_Neal_5",
                            "Final_GreenTruth_Neal_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Neal_Win",
                            "Story_End_Neal_Win",
                            "Story_End_Grayson_Go",
                            "Story_End_Grayson_Go",
                            "Story_End_Shrine_Destroyed",
                            "Story_End_Shrine_Destroyed",
                            "Story_End_Melanie_Capital",
                            "Story_End_Melanie_Capital",
                            "Story_End_Burn_Books",
                            "Story_End_Burn_Books"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // The case label and the text keys below use different spellings, and both are
                // matched as written: the label against presetKey and the keys against
                // localization terms. 13 slides, with background changes at 3, 6, 8 and 10.
                case "Final_GreenTruth_Chronickler":
                    {
                        m_textArr = new string[]
                        {
                            "Final_GreenTruth_Chronikler_1",
                            "Final_GreenTruth_Chronikler_1a",
                            "Final_GreenTruth_Chronikler_1b",
                            "Final_GreenTruth_Chronikler_2",
                            "Final_GreenTruth_Chronikler_2a",
                            "Final_GreenTruth_Chronikler_2b",
                            "Final_GreenTruth_Chronikler_3",
                            "Final_GreenTruth_Chronikler_3a",
                            "Final_GreenTruth_Chronikler_4",
                            "Final_GreenTruth_Chronikler_4a",
                            "Final_GreenTruth_Chronikler_5",
                            "Final_GreenTruth_Chronikler_5a",
                            "Final_GreenTruth_Chronikler_5b"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Chronickler_Win",
                            "Story_End_Chronickler_Win",
                            "Story_End_Chronickler_Win",
                            "Story_End_Shrine_Destroyed",
                            "Story_End_Shrine_Destroyed",
                            "Story_End_Shrine_Destroyed",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Melanie_Capital",
                            "Story_End_Melanie_Capital",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // 12 slides; index 8 is the only slide with its background, so moving to 8 and
                // then to 9 each run a fade. Changes happen at 3, 6, 8 and 9.
                case "Final_RedLies_Chronikler":
                    {
                        m_textArr = new string[]
                        {
                            "Final_RedLies_Chronikler_1",
                            "Final_RedLies_Chronikler_1a",
                            "Final_RedLies_Chronikler_1b",
                            "Final_RedLies_Chronikler_2",
                            "Final_RedLies_Chronikler_2a",
                            "Final_RedLies_Chronikler_2b",
                            "Final_RedLies_Chronikler_3",
                            "Final_RedLies_Chronikler_3a",
                            "Final_RedLies_Chronikler_4",
                            "Final_RedLies_Chronikler_5",
                            "Final_RedLies_Chronikler_5a",
                            "Final_RedLies_Chronikler_5b"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Chronickler_Win",
                            "Story_End_Chronickler_Win",
                            "Story_End_Chronickler_Win",
                            "Story_End_Shrine_Destroyed",
                            "Story_End_Shrine_Destroyed",
                            "Story_End_Shrine_Destroyed",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Dalton_Betray",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // The shortest preset, with 9 slides: the last click happens on index 8.
                // Background changes at 2, 4, 5 and 7, with index 4 alone on its image.
                case "Final_RedLies_Neal":
                    {
                        m_textArr = new string[]
                        {
                            "Final_RedLies_Neal_1",
                            "Final_RedLies_Neal_1a",
                            "Final_RedLies_Neal_2",
                            "Final_RedLies_Neal_2a",
                            "Final_RedLies_Neal_3",
                            "Final_RedLies_Neal_4",
                            "Final_RedLies_Neal_4a",
                            "Final_RedLies_Neal_5",
                            "Final_RedLies_Neal_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Neal_Win",
                            "Story_End_Neal_Win",
                            "Story_End_Shrine_Destroyed",
                            "Story_End_Shrine_Destroyed",
                            "Story_End_Dalton_Betray",
                            "Story_End_Burn_Books",
                            "Story_End_Burn_Books",
                            "Story_End_Detective_Girl",
                            "Story_End_Detective_Girl"
                        };
                        // This preset's avatar keys differ from the most common set in their
                        // second entry.
                        m_avatarKeyArr = new string[] { "Avenlee", "Grayson", "Grayson", "Avenlee" };
                    }
                    break;
                // 11 slides; background changes at 2, 6, 8 and 9, and index 8 is the only slide on
                // its background.
                case "Final_RedLies_Avenlee":
                    {
                        m_textArr = new string[]
                        {
                            "Final_RedLies_Avenlee_1",
                            "Final_RedLies_Avenlee_1a",
                            "Final_RedLies_Avenlee_2",
                            "Final_RedLies_Avenlee_2a",
                            "Final_RedLies_Avenlee_2b",
                            "Final_RedLies_Avenlee_2c",
                            "Final_RedLies_Avenlee_3",
                            "Final_RedLies_Avenlee_3a",
                            "Final_RedLies_Avenlee_4",
                            "Final_RedLies_Avenlee_5",
                            "Final_RedLies_Avenlee_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Avenlee_Altar",
                            "Story_End_Avenlee_Altar",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Dalton_Betray",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        // Its second avatar key differs from most presets.
                        m_avatarKeyArr = new string[] { "Avenlee", "Policeman", "Grayson", "Avenlee" };
                    }
                    break;
                // 11 slides; background changes at 3, 6, 7 and 9, and index 6 is the only slide on
                // its background.
                case "Final_RedLies_Melanie":
                    {
                        m_textArr = new string[]
                        {
                            "Final_RedLies_Melanie_1",
                            "Final_RedLies_Melanie_1a",
                            "Final_RedLies_Melanie_1b",
                            "Final_RedLies_Melanie_2",
                            "Final_RedLies_Melanie_2a",
                            "Final_RedLies_Melanie_2b",
                            "Final_RedLies_Melanie_3",
                            "Final_RedLies_Melanie_4",
                            "Final_RedLies_Melanie_4a",
                            "Final_RedLies_Melanie_5",
                            "Final_RedLies_Melanie_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Melanie_Win1",
                            "Story_End_Melanie_Win1",
                            "Story_End_Melanie_Win1",
                            "Story_End_Melanie_Win2",
                            "Story_End_Melanie_Win2",
                            "Story_End_Melanie_Win2",
                            "Story_End_Dalton_Betray",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // The case label contains a hyphen and the text keys do not; each must match its
                // own lookup as written. 12 slides, with changes at 2, 6, 8 and 10.
                case "Final_YellowHT_melanie-Avenlee":
                    {
                        m_textArr = new string[]
                        {
                            "Final_YellowHT_melanieAvenlee_1",
                            "Final_YellowHT_melanieAvenlee_1a",
                            "Final_YellowHT_melanieAvenlee_2",
                            "Final_YellowHT_melanieAvenlee_2a",
                            "Final_YellowHT_melanieAvenlee_2b",
                            "Final_YellowHT_melanieAvenlee_2c",
                            "Final_YellowHT_melanieAvenlee_3",
                            "Final_YellowHT_melanieAvenlee_3a",
                            "Final_YellowHT_melanieAvenlee_4",
                            "Final_YellowHT_melanieAvenlee_4a",
                            "Final_YellowHT_melanieAvenlee_5",
                            "Final_YellowHT_melanieAvenlee_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Avenlee_Altar",
                            "Story_End_Avenlee_Altar",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Detective_Girl",
                            "Story_End_Detective_Girl",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // 12 slides; background changes at 3, 6, 8 and 10, with the first six slides split
                // into two groups of three.
                case "Final_YellowHT_Melanie":
                    {
                        m_textArr = new string[]
                        {
                            "Final_YellowHT_Melanie_1",
                            "Final_YellowHT_Melanie_1a",
                            "Final_YellowHT_Melanie_1b",
                            "Final_YellowHT_Melanie_2",
                            "Final_YellowHT_Melanie_2a",
                            "Final_YellowHT_Melanie_2b",
                            "Final_YellowHT_Melanie_3",
                            "Final_YellowHT_Melanie_3a",
                            "Final_YellowHT_Melanie_4",
                            "Final_YellowHT_Melanie_4a",
                            "Final_YellowHT_Melanie_5",
                            "Final_YellowHT_Melanie_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Melanie_Win1",
                            "Story_End_Melanie_Win1",
                            "Story_End_Melanie_Win1",
                            "Story_End_Melanie_Win2",
                            "Story_End_Melanie_Win2",
                            "Story_End_Melanie_Win2",
                            "Story_End_Detective_Girl",
                            "Story_End_Detective_Girl",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Grayson", "Grayson", "Avenlee" };
                    }
                    break;
                // Same background sequence as the melanie-Avenlee preset: 12 slides, with changes
                // at 2, 6, 8 and 10.
                case "Final_YellowHT_grayson-Avenlee":
                    {
                        m_textArr = new string[]
                        {
                            "Final_YellowHT_graysonAvenlee_1",
                            "Final_YellowHT_graysonAvenlee_1a",
                            "Final_YellowHT_graysonAvenlee_2",
                            "Final_YellowHT_graysonAvenlee_2a",
                            "Final_YellowHT_graysonAvenlee_2b",
                            "Final_YellowHT_graysonAvenlee_2c",
                            "Final_YellowHT_graysonAvenlee_3",
                            "Final_YellowHT_graysonAvenlee_3a",
                            "Final_YellowHT_graysonAvenlee_4",
                            "Final_YellowHT_graysonAvenlee_4a",
                            "Final_YellowHT_graysonAvenlee_5",
                            "Final_YellowHT_graysonAvenlee_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Avenlee_Altar",
                            "Story_End_Avenlee_Altar",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Detective_Girl",
                            "Story_End_Detective_Girl",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Policeman", "Grayson", "Avenlee" };
                    }
                    break;
                // 11 slides; background changes at 3, 5, 7 and 9.
                case "Final_YellowHT_Grayson":
                    {
                        m_textArr = new string[]
                        {
                            "Final_YellowHT_Grayson_1",
                            "Final_YellowHT_Grayson_1a",
                            "Final_YellowHT_Grayson_1b",
                            "Final_YellowHT_Grayson_2",
                            "Final_YellowHT_Grayson_2a",
                            "Final_YellowHT_Grayson_3",
                            "Final_YellowHT_Grayson_3a",
                            "Final_YellowHT_Grayson_4",
                            "Final_YellowHT_Grayson_4a",
                            "Final_YellowHT_Grayson_5",
                            "Final_YellowHT_Grayson_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Science_Boom",
                            "Story_End_Science_Boom",
                            "Story_End_Science_Boom",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Detective_Girl",
                            "Story_End_Detective_Girl",
                            "Story_End_War_Coming",
                            "Story_End_War_Coming",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // Same background sequence as the GreenTruth Chronickler preset: 13 slides, with
                // changes at 3, 6, 8 and 10, and a last group of three slides.
                case "Final_RedDot_Chronickler":
                    {
                        m_textArr = new string[]
                        {
                            "Final_RedDot_Chronikler_1",
                            "Final_RedDot_Chronikler_1a",
                            "Final_RedDot_Chronikler_1b",
                            "Final_RedDot_Chronikler_2",
                            "Final_RedDot_Chronikler_2a",
                            "Final_RedDot_Chronikler_2b",
                            "Final_RedDot_Chronikler_3",
                            "Final_RedDot_Chronikler_3a",
                            "Final_RedDot_Chronikler_4",
                            "Final_RedDot_Chronikler_4a",
                            "Final_RedDot_Chronikler_5",
                            "Final_RedDot_Chronikler_5a",
                            "Final_RedDot_Chronikler_5b"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Chronickler_Win",
                            "Story_End_Chronickler_Win",
                            "Story_End_Chronickler_Win",
                            "Story_End_Shrine_Destroyed",
                            "Story_End_Shrine_Destroyed",
                            "Story_End_Shrine_Destroyed",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Melanie_Capital",
                            "Story_End_Melanie_Capital",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // 10 slides in five pairs; the background changes at 2, 4, 6 and 8.
                case "Final_RedDot_Neal":
                    {
                        m_textArr = new string[]
                        {
                            "Final_RedDot_Neal_1",
                            "Final_RedDot_Neal_1a",
                            "Final_RedDot_Neal_2",
                            "Final_RedDot_Neal_2a",
                            "Final_RedDot_Neal_3",
                            "Final_RedDot_Neal_3a",
                            "Final_RedDot_Neal_4",
                            "Final_RedDot_Neal_4a",
                            "Final_RedDot_Neal_5",
                            "Final_RedDot_Neal_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Neal_Win",
                            "Story_End_Neal_Win",
                            "Story_End_Shrine_Destroyed",
                            "Story_End_Shrine_Destroyed",
                            "Story_End_Melanie_Capital",
                            "Story_End_Melanie_Capital",
                            "Story_End_Burn_Books",
                            "Story_End_Burn_Books",
                            "Story_End_Detective_Girl",
                            "Story_End_Detective_Girl"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // Same background sequence as the GreenTruth Avenlee preset: 12 slides, with
                // changes at 2, 6, 8 and 10.
                case "Final_RedDot_Avenlee":
                    {
                        m_textArr = new string[]
                        {
                            "Final_RedDot_Avenlee_1",
                            "Final_RedDot_Avenlee_1a",
                            "Final_RedDot_Avenlee_2",
                            "Final_RedDot_Avenlee_2a",
                            "Final_RedDot_Avenlee_2b",
                            "Final_RedDot_Avenlee_2c",
                            "Final_RedDot_Avenlee_3",
                            "Final_RedDot_Avenlee_3a",
                            "Final_RedDot_Avenlee_4",
                            "Final_RedDot_Avenlee_4a",
                            "Final_RedDot_Avenlee_5",
                            "Final_RedDot_Avenlee_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Avenlee_Altar",
                            "Story_End_Avenlee_Altar",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Melanie_Capital",
                            "Story_End_Melanie_Capital",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // 11 slides; background changes at 3, 5, 7 and 9, with the first three slides
                // sharing one image.
                case "Final_RedDot_Dalton":
                    {
                        m_textArr = new string[]
                        {
                            "Final_RedDot_Dalton_1",
                            "Final_RedDot_Dalton_1a",
                            "Final_RedDot_Dalton_1b",
                            "Final_RedDot_Dalton_2",
                            "Final_RedDot_Dalton_2a",
                            "Final_RedDot_Dalton_3",
                            "Final_RedDot_Dalton_3a",
                            "Final_RedDot_Dalton_4",
                            "Final_RedDot_Dalton_4a",
                            "Final_RedDot_Dalton_5",
                            "Final_RedDot_Dalton_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Dalton_Win",
                            "Story_End_Dalton_Win",
                            "Story_End_Dalton_Win",
                            "Story_End_War_Coming",
                            "Story_End_War_Coming",
                            "Story_End_Melanie_Capital",
                            "Story_End_Melanie_Capital",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // 12 slides; background changes at 2, 6, 8 and 10, and slides 2 to 5 share one
                // image, so three advances in a row keep it.
                case "Final_YellowDot_dalton-Avenlee":
                    {
                        m_textArr = new string[]
                        {
                            "Final_YellowDot_daltonAvenlee_1",
                            "Final_YellowDot_daltonAvenlee_1a",
                            "Final_YellowDot_daltonAvenlee_2",
                            "Final_YellowDot_daltonAvenlee_2a",
                            "Final_YellowDot_daltonAvenlee_2b",
                            "Final_YellowDot_daltonAvenlee_2c",
                            "Final_YellowDot_daltonAvenlee_3",
                            "Final_YellowDot_daltonAvenlee_3a",
                            "Final_YellowDot_daltonAvenlee_4",
                            "Final_YellowDot_daltonAvenlee_4a",
                            "Final_YellowDot_daltonAvenlee_5",
                            "Final_YellowDot_daltonAvenlee_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Avenlee_Altar",
                            "Story_End_Avenlee_Altar",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Detective_Girl",
                            "Story_End_Detective_Girl",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // 11 slides; background changes at 3, 5, 7 and 9.
                case "Final_YellowDot_Dalton":
                    {
                        m_textArr = new string[]
                        {
                            "Final_YellowDot_Dalton_1",
                            "Final_YellowDot_Dalton_1a",
                            "Final_YellowDot_Dalton_1b",
                            "Final_YellowDot_Dalton_2",
                            "Final_YellowDot_Dalton_2a",
                            "Final_YellowDot_Dalton_3",
                            "Final_YellowDot_Dalton_3a",
                            "Final_YellowDot_Dalton_4",
                            "Final_YellowDot_Dalton_4a",
                            "Final_YellowDot_Dalton_5",
                            "Final_YellowDot_Dalton_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Dalton_Win",
                            "Story_End_Dalton_Win",
                            "Story_End_Dalton_Win",
                            "Story_End_War_Coming",
                            "Story_End_War_Coming",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Detective_Girl",
                            "Story_End_Detective_Girl",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // Same background sequence as the dalton-Avenlee preset: 12 slides, with changes
                // at 2, 6, 8 and 10.
                case "Final_YellowDot_grayson-Avenlee":
                    {
                        m_textArr = new string[]
                        {
                            "Final_YellowDot_graysonAvenlee_1",
                            "Final_YellowDot_graysonAvenlee_1a",
                            "Final_YellowDot_graysonAvenlee_2",
                            "Final_YellowDot_graysonAvenlee_2a",
                            "Final_YellowDot_graysonAvenlee_2b",
                            "Final_YellowDot_graysonAvenlee_2c",
                            "Final_YellowDot_graysonAvenlee_3",
                            "Final_YellowDot_graysonAvenlee_3a",
                            "Final_YellowDot_graysonAvenlee_4",
                            "Final_YellowDot_graysonAvenlee_4a",
                            "Final_YellowDot_graysonAvenlee_5",
                            "Final_YellowDot_graysonAvenlee_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Avenlee_Altar",
                            "Story_End_Avenlee_Altar",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Detective_Girl",
                            "Story_End_Detective_Girl",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // 11 slides; background changes at 3, 5, 7 and 9.
                case "Final_YellowDot_Grayson":
                    {
                        m_textArr = new string[]
                        {
                            "Final_YellowDot_Grayson_1",
                            "Final_YellowDot_Grayson_1a",
                            "Final_YellowDot_Grayson_1b",
                            "Final_YellowDot_Grayson_2",
                            "Final_YellowDot_Grayson_2a",
                            "Final_YellowDot_Grayson_3",
                            "Final_YellowDot_Grayson_3a",
                            "Final_YellowDot_Grayson_4",
                            "Final_YellowDot_Grayson_4a",
                            "Final_YellowDot_Grayson_5",
                            "Final_YellowDot_Grayson_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Science_Boom",
                            "Story_End_Science_Boom",
                            "Story_End_Science_Boom",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Detective_Girl",
                            "Story_End_Detective_Girl",
                            "Story_End_War_Coming",
                            "Story_End_War_Coming",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // 12 slides; background changes at 3, 6, 8 and 10.
                case "Final_Violeto_Chronikler":
                    {
                        m_textArr = new string[]
                        {
                            "Final_Violeto_Chronikler_1",
                            "Final_Violeto_Chronikler_1a",
                            "Final_Violeto_Chronikler_1b",
                            "Final_Violeto_Chronikler_2",
                            "Final_Violeto_Chronikler_2a",
                            "Final_Violeto_Chronikler_2b",
                            "Final_Violeto_Chronikler_3",
                            "Final_Violeto_Chronikler_3a",
                            "Final_Violeto_Chronikler_4",
                            "Final_Violeto_Chronikler_4a",
                            "Final_Violeto_Chronikler_5",
                            "Final_Violeto_Chronikler_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Chronickler_Win",
                            "Story_End_Chronickler_Win",
                            "Story_End_Chronickler_Win",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Prudence_Win",
                            "Story_End_Prudence_Win",
                            "Story_End_Book_Prize",
                            "Story_End_Book_Prize",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // 10 slides in five pairs; the background changes at 2, 4, 6 and 8.
                case "Final_Violeto_Order":
                    {
                        m_textArr = new string[]
                        {
                            "Final_Violeto_Order_1",
                            "Final_Violeto_Order_1a",
                            "Final_Violeto_Order_2",
                            "Final_Violeto_Order_2a",
                            "Final_Violeto_Order_3",
                            "Final_Violeto_Order_3a",
                            "Final_Violeto_Order_4",
                            "Final_Violeto_Order_4a",
                            "Final_Violeto_Order_5",
                            "Final_Violeto_Order_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Order_Win",
                            "Story_End_Order_Win",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Burn_Books",
                            "Story_End_Burn_Books",
                            "Story_End_Detective_Girl",
                            "Story_End_Detective_Girl",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
                // 10 slides in five pairs; the background changes at 2, 4, 6 and 8.
                case "Final_Violeto_Prudence":
                    {
                        m_textArr = new string[]
                        {
                            "Final_Violeto_Prudence_1",
                            "Final_Violeto_Prudence_1a",
                            "Final_Violeto_Prudence_2",
                            "Final_Violeto_Prudence_2a",
                            "Final_Violeto_Prudence_3",
                            "Final_Violeto_Prudence_3a",
                            "Final_Violeto_Prudence_4",
                            "Final_Violeto_Prudence_4a",
                            "Final_Violeto_Prudence_5",
                            "Final_Violeto_Prudence_5a"
                        };
                        m_backKeyArr = new string[]
                        {
                            "Story_End_Prudence_Win",
                            "Story_End_Prudence_Win",
                            "Story_End_Heralds_Truth",
                            "Story_End_Heralds_Truth",
                            "Story_End_Burn_Books",
                            "Story_End_Burn_Books",
                            "Story_End_Detective_Girl",
                            "Story_End_Detective_Girl",
                            "Story_End_Worried",
                            "Story_End_Worried"
                        };
                        m_avatarKeyArr = new string[] { "Avenlee", "Avenlee", "Grayson", "Avenlee" };
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts at slide 0 with the curtain already opaque, so setting the first background is
        /// not seen. Input stays blocked until the fade finishes and typing begins.
        /// </summary>
        private void ShowFirst()
        {
            m_slideIndex = 0;
            // Starts the ending ambient; ShowNext stops it with the same path string at the end,
            // so the two strings must stay equal.
            Singleton<ApplicationContainer>.Instance.AudioController.PlayAmbient("Story/Ambient/Ending");
            m_backImage.sprite = m_container[m_backKeyArr[m_slideIndex]];
            // Cleared so text left in the component does not appear while the curtain fades away.
            m_text.text = string.Empty;

            // Direction 0 is the value used after a background has been placed (here and in
            // ShowNext). The callback runs when the fade coroutine calls it, and then starts
            // typing and enables clicks.
            FadeCurtains(0, () =>
            {
                SetUpText(GetText(m_textArr[m_slideIndex]));
                m_interactable = true;
            });
        }

        /// <summary>
        /// Moves forward one slide or, on the last slide, ends the sequence. With 12 slides, the
        /// click on index 11 fails the bound check and goes to the ending branch instead of
        /// increasing the index.
        /// </summary>
        private void ShowNext()
        {
            if (m_slideIndex < m_textArr.Length - 1)
            {
                m_slideIndex++;

                // Compares sprite references: when the next key gives the same sprite, as with two
                // consecutive "Story_End_Avenlee_Altar" entries, the curtain is skipped and only
                // the text is replaced.
                if (m_backImage.sprite != m_container[m_backKeyArr[m_slideIndex]])
                {
                    // A nested fade: direction 1 first, then the sprite swap and the text clear in
                    // its callback, then direction 0. Typing and input start only after the second
                    // fade finishes.
                    FadeCurtains(1, () =>
                    {
                        // m_slideIndex is read when the callback runs, after it has been
                        // increased, so the swap uses the new slide's key.
                        m_backImage.sprite = m_container[m_backKeyArr[m_slideIndex]];
                        m_text.text = string.Empty;

                        FadeCurtains(0, () =>
                        {
                            SetUpText(GetText(m_textArr[m_slideIndex]));
                            m_interactable = true;
                        });
                    });
                }
                else
                {
                    // Same background: clear the old text and start typing the new one at once,
                    // with no fade and no delay before input is allowed again.
                    m_text.text = string.Empty;
                    SetUpText(GetText(m_textArr[m_slideIndex]));
                    m_interactable = true;
                }
            }
            else
            {
                // Same path string as the PlayAmbient call in ShowFirst.
                Singleton<ApplicationContainer>.Instance.AudioController.StopAmbient("Story/Ambient/Ending");
                // Passes the two credit keys and the OnShowMainMenu event as a callback to the
                // black screen.
                Singleton<ApplicationContainer>.Instance.UIController.ShowBlackScreen
                    (null, "finalCredits_2", "finalCredits_3", Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMainMenu, 4f);
                // Asks the event holder to close this panel. m_interactable stays false on this
                // path, so further clicks are ignored.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnClosePanel(this);
            }
        }

        /// <summary>
        /// Typewriter effect: tween duration is character count divided by m_textSpeed, so 160
        /// characters take 2 seconds, eased linearly so characters appear at a steady rate. The
        /// tween is stored so OnClick can complete it early.
        /// </summary>
        private void SetUpText(string text)
        {
            m_doText = m_text.DOText(text, text.Length / m_textSpeed).SetEase(Ease.Linear);
            // Shows the first page of the text component, so each new slide's text is displayed
            // from its first page.
            m_text.pageToDisplay = 1;
        }

        /// <summary>
        /// Looks the key up under the "StoryEnd/" category. If the lookup returns null, the raw key
        /// is returned, so a missing term shows its key on screen instead of blank text.
        /// </summary>
        private string GetText(string textKey)
        {
            string text = LocalizationManager.GetTranslation("StoryEnd/" + textKey);
            if (text != null)
            {
                return text;
            }
            return textKey;
        }

        /// <summary>
        /// Only the maximum font size is set, from the current screen height; it is computed once
        /// per Show, so a later resolution change does not update it.
        /// </summary>
        private void SetTextFontSize()
        {
            m_text.fontSizeMax = Screen.height / m_dialogFontSizeProportion;
        }

        /// <summary>
        /// Runs the shared fade routine on the curtain as a coroutine owned by this MonoBehaviour,
        /// with a fixed 1-second duration and the direction passed through. onFinish is handed to
        /// the routine, which the callers above rely on to continue the slide sequence.
        /// </summary>
        private void FadeCurtains(byte direction, Action onFinish)
        {
            StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.Fade(m_curtain, direction, 1f, onFinish));
        }

        /// <summary>
        /// Opaque black, alpha 1; Show sets this before the first fade so the screen starts
        /// covered.
        /// </summary>
        private void SetCurtainDown()
        {
            m_curtain.color = new Color(0f, 0f, 0f, 1f);
        }

        /// <summary>
        /// The opposite of SetCurtainDown: the same black colour with alpha 0, leaving the curtain
        /// fully transparent.
        /// </summary>
        private void SetCurtainUp()
        {
            m_curtain.color = new Color(0f, 0f, 0f, 0f);
        }
        #endregion
        #endregion
    }
}
