/*
 * Drives the in-game tutorial prompts by mapping a numeric step to a fixed script of UI changes
 * around a call to InitTutorialPanel. A typical branch disables the controls the player should not
 * use, reorders or reparents objects that must stay visible over the tutorial panel, and passes
 * the caption list and a callback to InitTutorialPanel. Most callbacks undo those locks and record
 * the step in the persistent GameState, under a key built from TUTORIAL_STEP_NUMBER and the step.
 * They then close the panel and raise EventHolder notifications. Many branches check that key
 * first, so a finished step is not shown again.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.UI.Tools;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Image = UnityEngine.UI.Image;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Assets.Scripts.UI.Panel.IngamePanel
{
    public partial class IngamePanel : ObjectPanel
    {
        /// <summary>
        /// At most one branch runs per call, because every branch compares tutorialStep with a
        /// different constant; a step that matches none only logs. texts goes straight to
        /// InitTutorialPanel, except in step 5, which builds its own list, and in the second prompt
        /// of step 10. needOkBtn is forwarded only by some of the later branches; the rest ignore
        /// it. The method returns as soon as the prompt is set up, so any lock set before the call
        /// stays in force until a callback or other code lifts it.
        /// </summary>
        public void ShowTutorialText(List<string> texts, int tutorialStep, bool needOkBtn)
        {

            // Printed on every call, including unmatched steps and guarded steps whose key already
            // exists. The log therefore lists requests, not prompts that were actually shown.
            Debug.Log("show step= " + tutorialStep);
            // Step 2 runs only while its key is absent from GameState; its callback writes that
            // key. Example: the first call with 2 finds no key and opens the prompt; once the
            // callback has run, HasKey is true and a second call with 2 only logs.
            if (tutorialStep == 2 && !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
            {
                // Menu and reload stay locked from here until the callback below sets them back.
                // If that callback is never invoked, they remain disabled.
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                // Code outside the lambda runs during this call. Code inside it runs only when
                // InitTutorialPanel, or whatever it hands the lambda to, invokes it. That is why
                // the unlocks and the saved flag live in the lambda. The trailing arguments are
                // passed through unchanged, and their meaning belongs to InitTutorialPanel.
                InitTutorialPanel(ShowTutorialWindow.Top, texts,
                        () =>
                        {
                            m_buttonMenu.interactable = true;
                            m_buttonReload.interactable = true;

                            // Value 1 marks the step as done. In this method the guard only asks
                            // HasKey, so any stored value would skip the step just the same.
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            // Closing comes last, after the controls are restored and the flag is
                            // saved.
                            ClosePanelTutorial();

                        }, true);
            }

            // Steps 4, 20 and 29 share one script. The star buy button is moved out of its usual
            // parent to the end of this panel's children, so it draws over them while the prompt
            // is up. The callback puts it back under m_topPanel. Like step 2, the branch is
            // skipped once its own key exists.
            if (tutorialStep == 4 && !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
            {

                // The button is forced active and interactable whatever its previous state, so the
                // step still works if an earlier step hid or locked it.
                m_starBuyButton.gameObject.SetActive(true);
                // Only the local z changes, to -6500; x and y are copied from the current local
                // position and kept.
                m_starBuyButton.transform.localPosition = new Vector3(m_starBuyButton.transform.localPosition.x, m_starBuyButton.transform.localPosition.y, -6500f);
                m_starBuyButton.interactable = true;
                // Reload is locked here, and this branch's callback leaves it locked. Step 5 and
                // several later callbacks in this method set it back to interactable.
                m_buttonReload.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Top, texts,
                        () =>
                        {

                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            // Assigning transform.parent keeps the button's world position, so it
                            // returns under m_topPanel where it was shown. SetAsFirstSibling then
                            // makes it the first child there, drawn before its siblings.
                            m_starBuyButton.transform.parent = m_topPanel.transform;
                            m_starBuyButton.transform.SetAsFirstSibling();

                            ClosePanelTutorial();
                        }, false, 1);
                // These two lines run after InitTutorialPanel returns, so if that call reorders
                // this panel's children, the button is still moved last afterwards. As the last
                // child it is drawn over its earlier siblings until the callback moves it back.
                m_starBuyButton.transform.parent = transform;
                m_starBuyButton.transform.SetAsLastSibling();
            }
            // Step 20 repeats step 4 statement for statement. Only the saved key differs, so each
            // step is tracked separately and finishing one does not skip the other.
            if (tutorialStep == 20 && !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
            {

                m_starBuyButton.gameObject.SetActive(true);
                m_starBuyButton.transform.localPosition = new Vector3(m_starBuyButton.transform.localPosition.x, m_starBuyButton.transform.localPosition.y, -6500f);
                m_starBuyButton.interactable = true;
                m_buttonReload.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Top, texts,
                        () =>
                        {

                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            m_starBuyButton.transform.parent = m_topPanel.transform;
                            m_starBuyButton.transform.SetAsFirstSibling();

                            ClosePanelTutorial();
                        }, false, 1);
                m_starBuyButton.transform.parent = transform;
                m_starBuyButton.transform.SetAsLastSibling();
            }
            // Step 5 has no HasKey guard and ignores texts, showing its fixed caption on every
            // request. Its callback writes the key for 5, which is the key tutorialStep would
            // produce in this branch.
            if (tutorialStep == 5)
            {

                const string text = "The cursed Frog Prince also has a story of his own to tell. " +
                    "Why don't we go check it out?";

                InitTutorialPanel(ShowTutorialWindow.Top, new List<string> { text },
                    () =>
                    {

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                        .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 5, 1);
                        ClosePanelTutorial();
                    }, false, 1);
                // After setup the tutorial panel is moved to the end of its parent's children, so
                // it draws over its siblings.
                m_tutorialPanel.transform.SetAsLastSibling();

                // Reload is unlocked at once rather than in the callback. This also releases the
                // lock that steps 4, 20 and 29 leave on it.
                m_buttonReload.interactable = true;

                // OnSetTutorialStep is raised right after InitTutorialPanel returns, without
                // waiting for the callback.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetTutorialStep();

            }
            // Step 6 writes its key before showing the prompt and again in the callback, so the
            // step is recorded even if the callback never runs. With no HasKey guard, the prompt
            // still appears on every call with 6.
            if (tutorialStep == 6)
            {
                m_starBuyButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                    .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                // Bottom placement. The callback unlocks the same three controls, saves the key
                // again and closes the panel.
                InitTutorialPanel(ShowTutorialWindow.Bottom, texts,
                        () =>
                        {
                            m_starBuyButton.interactable = true;
                            m_buttonMenu.interactable = true;
                            m_buttonReload.interactable = true;

                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            ClosePanelTutorial();
                        }, true, 1);
            }


            // Step 50 is guarded by its key. Its callback saves the step and raises
            // OnSetTutorialStep, but it neither unlocks the three controls nor calls
            // ClosePanelTutorial. In this method, step 51's callback is what sets those three back
            // to interactable.
            if (tutorialStep == 50 && !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
            {
                m_starBuyButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;


                InitTutorialPanel(ShowTutorialWindow.Bottom, texts,
                        () =>
                        {
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetTutorialStep();

                        }, true, null, true);
            }


            // Step 51 is unguarded and locks nothing itself; InitTutorialPanel is called on every
            // request with 51. Its callback only re-enables the star buy, menu and reload buttons,
            // and it saves no key.
            if (tutorialStep == 51)
            {

                InitTutorialPanel(ShowTutorialWindow.Top, texts,
                        () =>
                        {

                            m_starBuyButton.interactable = true;
                            m_buttonMenu.interactable = true;
                            m_buttonReload.interactable = true;

                        }, true);
            }
            // Step 10 chains two prompts. The first shows texts at the bottom, and its callback
            // opens a second, top-placed prompt with a fixed caption. Only the inner callback
            // unlocks the controls, saves the key for 10 and closes the panel, so the step is
            // recorded only after both prompts.
            if (tutorialStep == 10)
            {
                m_starBuyButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                // The hint object is shown before the prompt, and nothing in this branch hides it
                // again.
                m_hintObject.SetActive(true);

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts,
                        () =>
                        {

                            // A new one-item list is built each time the outer callback runs;
                            // texts is not reused for the second prompt.
                            var tempTexts = new List<string>
                            {
                                "I know one spell, it will help you to find pairs of objects if you get stuck, here, click on this button"
                            };

                            // ClosePanelTutorial is not called between the two prompts. Only the
                            // inner callback closes the panel.
                            InitTutorialPanel(ShowTutorialWindow.Top, tempTexts,
                            () =>
                            {

                                m_starBuyButton.interactable = true;
                                m_buttonMenu.interactable = true;
                                m_buttonReload.interactable = true;

                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                    .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                                ClosePanelTutorial();

                            }, true);

                        }, true, 5);
                // After the first prompt is set up, the hint object is moved under this panel.
                // Unlike the star buy button in step 4, no callback here moves it back.
                m_hintObject.transform.parent = transform;
                // The reparenting comes first. Because transform.parent keeps world position, the
                // local x and y read here are already the values under the new parent, and only z
                // is overwritten with -6500.
                m_hintObject.transform.localPosition = new Vector3(m_hintObject.transform.localPosition.x, m_hintObject.transform.localPosition.y, -6500f);
                // As the last child of this panel, the hint object draws over its siblings for the
                // rest of the step.
                m_hintObject.transform.SetAsLastSibling();
            }

            // Steps 11 and 12 run the same unguarded script: lock the three controls, show a
            // bottom prompt, then in the callback unlock them, save the step's own key and close.
            // With no HasKey guard, they are shown on every request even after the key exists.
            if (tutorialStep == 11)
            {
                m_starBuyButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts,
                        () =>
                        {
                            m_starBuyButton.interactable = true;
                            m_buttonMenu.interactable = true;
                            m_buttonReload.interactable = true;

                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            ClosePanelTutorial();

                        }, true);
            }

            // Identical to step 11 except for the key it writes.
            if (tutorialStep == 12)
            {
                m_starBuyButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts,
                        () =>
                        {
                            m_starBuyButton.interactable = true;
                            m_buttonMenu.interactable = true;
                            m_buttonReload.interactable = true;

                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            ClosePanelTutorial();

                        }, true);
            }

            // Step 14 works on the hub screen. It opens m_mainHubPanel, calls
            // SetActiveHubButton(false), locks every hub and top control, and hides the map pins.
            // Its callback unlocks those controls, saves the step, raises OnCloseStep, closes the
            // panel and finally raises OnShowSBTutorial.
            if (tutorialStep == 14)
            {
                m_mainHubPanel.SetActive(true);
                SetActiveHubButton(false);

                m_starBuyButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;
                m_deckButton.interactable = false;
                m_playButton.interactable = false;
                m_playButtonNonInteractable.interactable = false;
                m_starMainMenuButton.interactable = false;
                m_starBuyButton.interactable = false;

                // The map pins are turned off here, and this branch's callback does not turn them
                // back on. In this method, step 155's fade callback is the place that re-enables
                // them.
                Singleton<ApplicationContainer>.Instance.EventHolder.MapPinsSetActive(false);


                InitTutorialPanel(ShowTutorialWindow.Top, texts,
                        () =>
                        {


                            m_starBuyButton.interactable = true;
                            m_buttonMenu.interactable = true;
                            m_buttonReload.interactable = true;
                            m_deckButton.interactable = true;
                            m_playButton.interactable = true;
                            m_playButtonNonInteractable.interactable = true;
                            m_starMainMenuButton.interactable = true;
                            m_starBuyButton.interactable = true;

                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            // OnCloseStep is raised before ClosePanelTutorial, and
                            // OnShowSBTutorial only after ClosePanelTutorial has returned.
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                            ClosePanelTutorial();

                            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowSBTutorial();
                        }, true, -1, true);
            }
            // Step 18 locks the hub and top controls except the star buy button, which keeps its
            // current state. The callback unlocks the same six controls, saves the step and closes
            // the panel.
            if (tutorialStep == 18)
            {
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;
                m_deckButton.interactable = false;
                m_playButton.interactable = false;
                m_playButtonNonInteractable.interactable = false;
                m_starMainMenuButton.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Top, texts,
                        () =>
                        {

                            m_buttonMenu.interactable = true;
                            m_buttonReload.interactable = true;
                            m_deckButton.interactable = true;
                            m_playButton.interactable = true;
                            m_playButtonNonInteractable.interactable = true;
                            m_starMainMenuButton.interactable = true;

                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            ClosePanelTutorial();
                        }, true, 2, false, false, 1);

                // After setup, the tutorial panel and then the star building panel are each moved
                // last among their parents' children. The building panel is moved second, so if
                // both share a parent it ends up drawn over the tutorial panel.
                m_tutorialPanel.transform.SetAsLastSibling();
                m_starBuildingPanel.transform.SetAsLastSibling();

            }
            // Step 21 locks most controls but leaves two usable: the m_playButtonNonInteractable
            // button, and the star buy button. m_starBuyButton is first set false and then true,
            // so the later assignment wins and it stays clickable during the prompt.
            if (tutorialStep == 21)
            {
                m_starBuyButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;
                m_deckButton.interactable = false;
                m_playButton.interactable = false;
                m_playButtonNonInteractable.interactable = true;
                m_starMainMenuButton.interactable = false;
                m_starBuyButton.interactable = true;

                InitTutorialPanel(ShowTutorialWindow.Top, texts,
                        () =>
                        {
                            m_starBuyButton.interactable = true;
                            m_buttonMenu.interactable = true;
                            m_buttonReload.interactable = true;
                            m_deckButton.interactable = true;
                            m_playButton.interactable = true;
                            m_playButtonNonInteractable.interactable = true;
                            m_starMainMenuButton.interactable = true;

                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            ClosePanelTutorial();
                        }, true, 2);

                // Same ordering as step 18: the building panel is moved last after the tutorial
                // panel.
                m_tutorialPanel.transform.SetAsLastSibling();
                m_starBuildingPanel.transform.SetAsLastSibling();

            }
            // Steps 16 and 23 share one script. The play buttons stay usable while the rest are
            // locked, and the callback saves the step, raises OnCloseStep and closes the panel.
            // m_starBuyButton is written twice before the prompt and twice in the callback; only
            // the last write in each group counts. m_deckButton is locked here, and this branch's
            // callback does not set it back.
            if (tutorialStep == 16)
            {
                m_starBuyButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;
                m_starMainMenuButton.interactable = false;
                m_playButton.interactable = true;
                m_playButtonNonInteractable.interactable = true;
                m_deckButton.interactable = false;
                m_starBuyButton.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Top, texts,
                        () =>
                        {
                            m_starBuyButton.interactable = true;
                            m_buttonMenu.interactable = true;
                            m_buttonReload.interactable = true;
                            m_starMainMenuButton.interactable = true;
                            m_playButton.interactable = true;
                            m_playButtonNonInteractable.interactable = true;
                            m_starBuyButton.interactable = true;

                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            ClosePanelTutorial();
                        }, true, 1);
            }
            // Same sequence as step 16, with its own saved key.
            if (tutorialStep == 23)
            {
                m_starBuyButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;
                m_starMainMenuButton.interactable = false;
                m_playButton.interactable = true;
                m_playButtonNonInteractable.interactable = true;
                m_deckButton.interactable = false;
                m_starBuyButton.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Top, texts,
                        () =>
                        {
                            m_starBuyButton.interactable = true;
                            m_buttonMenu.interactable = true;
                            m_buttonReload.interactable = true;
                            m_starMainMenuButton.interactable = true;
                            m_playButton.interactable = true;
                            m_playButtonNonInteractable.interactable = true;
                            m_starBuyButton.interactable = true;

                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            ClosePanelTutorial();
                        }, true, 1);
            }
            // Steps 24, 25 and 26 form one else-if chain, and each locks the puzzle close, hint
            // and help buttons. Steps 24 and 25 pass a null callback, so this method neither
            // unlocks those buttons nor saves a key for them. Step 26's callback restores all
            // three and saves the key for 26.
            if (tutorialStep == 24)
            {
                m_puzzleCloseButton.interactable = false;
                m_buttonHint.interactable = false;
                m_puzzleHelpButton.interactable = false;

                // A null callback is passed, so no GameState entry is written for step 24 here.
                InitTutorialPanel(ShowTutorialWindow.Top, texts, null, true);
            }
            else if (tutorialStep == 25)
            {

                m_puzzleCloseButton.interactable = false;
                m_buttonHint.interactable = false;
                m_puzzleHelpButton.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Top, texts, null, true);
            }
            else if (tutorialStep == 26)
            {
                m_puzzleCloseButton.interactable = false;
                m_buttonHint.interactable = false;
                m_puzzleHelpButton.interactable = false;

                // Only this step of the three has a callback. It unlocks the puzzle buttons first,
                // then saves, raises OnCloseStep and closes.
                InitTutorialPanel(ShowTutorialWindow.Top, texts,
                        () =>
                        {
                            m_puzzleCloseButton.interactable = true;
                            m_buttonHint.interactable = true;
                            m_puzzleHelpButton.interactable = true;

                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            ClosePanelTutorial();
                        }, true, null, true);
            }

            // Step 28 locks nothing and is unguarded. Its callback only saves the step, raises
            // OnCloseStep and closes the panel.
            if (tutorialStep == 28)
            {

                InitTutorialPanel(ShowTutorialWindow.Top, texts,
                        () =>
                        {

                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                            ClosePanelTutorial();

                        }, false, 9, true);
            }
            // Step 29 repeats the star buy button script of steps 4 and 20, with its own key.
            if (tutorialStep == 29 && !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
            {

                m_starBuyButton.gameObject.SetActive(true);
                m_starBuyButton.transform.localPosition = new Vector3(m_starBuyButton.transform.localPosition.x, m_starBuyButton.transform.localPosition.y, -6500f);
                m_starBuyButton.interactable = true;
                m_buttonReload.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Top, texts,
                        () =>
                        {

                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            m_starBuyButton.transform.parent = m_topPanel.transform;
                            m_starBuyButton.transform.SetAsFirstSibling();

                            ClosePanelTutorial();
                        }, false, 1);
                m_starBuyButton.transform.parent = transform;
                m_starBuyButton.transform.SetAsLastSibling();
            }

            // Step 30 locks the main menu, play and star buy buttons but enables the deck button
            // for the prompt. The callback also enables menu and reload, which this branch never
            // disabled, so it releases locks left by earlier steps.
            if (tutorialStep == 30)
            {
                m_starMainMenuButton.interactable = false;
                m_playButton.interactable = false;
                m_playButtonNonInteractable.interactable = false;
                m_starBuyButton.interactable = false;
                m_deckButton.interactable = true;

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts,
                        () =>
                        {

                            m_buttonMenu.interactable = true;
                            m_buttonReload.interactable = true;
                            m_starMainMenuButton.interactable = true;
                            m_playButton.interactable = true;
                            m_playButtonNonInteractable.interactable = true;
                            m_starBuyButton.interactable = true;

                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                            ClosePanelTutorial();

                        }, true, 10);
            }
            // Step 31 changes nothing before the prompt. Its callback enables every hub and top
            // control, including m_cabinButton, which no other branch in this method touches. It
            // then saves the step, raises OnCloseStep and closes.
            if (tutorialStep == 31)
            {

                InitTutorialPanel(ShowTutorialWindow.Top, texts,
                        () =>
                        {

                            m_buttonMenu.interactable = true;
                            m_buttonReload.interactable = true;
                            m_starMainMenuButton.interactable = true;
                            m_playButton.interactable = true;
                            m_playButtonNonInteractable.interactable = true;
                            m_starBuyButton.interactable = true;
                            m_deckButton.interactable = true;
                            m_cabinButton.interactable = true;

                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                                .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                            ClosePanelTutorial();

                        }, false, -1, true);
            }





            // Step 101 has two guards: its key must be absent, and the current level model's
            // LevelNumber must be 4. The same call on any other level shows nothing. The callback
            // unlocks, saves, closes, raises OnCloseStep and then raises
            // OnShowMatchThreeTutorial(null, false).
            if (tutorialStep == 101 && m_currentLevelModel.LevelNumber == 4 && !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
            {

                m_starBuyButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {

                    m_starBuyButton.interactable = true;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.
                        SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                    ClosePanelTutorial();
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMatchThreeTutorial(null, false);


                }, true);
            }

            // From here to step 222 the branches form one else-if chain. Steps 102 to 137 each
            // test their key first. When it is absent, they lock star buy, menu and reload and
            // show the prompt. Their callbacks unlock, save, close, raise OnCloseStep, and then
            // raise either OnShowMatchThreeTutorial or OnStartCheckForPotentialMatches. The steps
            // differ only in window position, forwarded arguments, panel reordering and that final
            // event.
            if (tutorialStep == 102)
            {
                // When the key already exists the whole body is skipped, including the locks, so a
                // finished step leaves no control disabled.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {

                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                        // As in step 101, the follow-up is the match-three tutorial rather than
                        // the potential-match check.
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMatchThreeTutorial(null, false);


                    }, true);
                }


            }
            else if (tutorialStep == 103)
            {
                // Step 103's callback also writes the key for 104. Example: call 103 and let its
                // callback run, then call 104. HasKey for 104 is now true, so only the log at the
                // top prints and no prompt appears.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;


                        // The literal 103 is used rather than tutorialStep; inside this branch
                        // both give the same key.
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 103, 1);

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 104, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        // The potential-match check is started last, after the controls are
                        // unlocked and the panel is closed.
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                    }, true);
                }
            }
            else if (tutorialStep == 104)
            {
                // Step 104 only shows if step 103's callback has not yet run, because that
                // callback also saves 104.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                    }, true);
                }
            }
            else if (tutorialStep == 105)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    // Step 105 is top-placed. The trailing arguments (false, 3, true) are
                    // forwarded unchanged.
                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 3, true);
                    // The tutorial panel is moved last first, then m_bottomPanel. If they share a
                    // parent, the bottom panel ends up drawn over the tutorial panel, keeping its
                    // controls visible above the prompt.
                    m_tutorialPanel.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }
            }
            else if (tutorialStep == 106)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        // Step 106 saves both 106 and 107, mirroring step 103. Once 106 is done, a
                        // later call with 107 shows nothing. The literal 106 equals tutorialStep
                        // here.
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 106, 1);
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 107, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 107)
            {
                // Step 107 relates to 106 as step 104 relates to 103: it shows only while 106's
                // callback has not run.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }

            else if (tutorialStep == 108)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                        // Steps 108 and 109 end with OnShowMatchThreeTutorial(null, false), like
                        // 101 and 102, instead of the potential-match check.
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMatchThreeTutorial(null, false);


                    }, true);
                }
            }
            else if (tutorialStep == 109)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMatchThreeTutorial(null, false);

                    }, false, 4, true);
                    // Same reordering as step 105: m_bottomPanel is moved after the tutorial
                    // panel, so it ends up on top among shared siblings.
                    m_tutorialPanel.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }
            }
            else if (tutorialStep == 110)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    // Step 110 is bottom-placed but still reorders the panels like step 105.
                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {

                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                    m_tutorialPanel.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }
            }
            else if (tutorialStep == 111)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 112)
            {
                // Steps 111 and 112 are the plain form of the pattern: bottom placement, no
                // reordering, and the potential-match check last.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 113)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    // Step 113 is top-placed and passes true, 3, true, where most of the
                    // top-placed steps in this chain pass false, 3, true.
                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, 3, true);

                    m_tutorialPanel.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }
            }
            else if (tutorialStep == 114)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    // This log sits inside the key guard, so it prints only when the prompt is
                    // actually set up, unlike the log at the start of the method.
                    Debug.Log("114!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    // Step 114 is bottom-placed, passes false and 5, and then reorders the
                    // tutorial and bottom panels like step 105.
                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 5);
                    m_tutorialPanel.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }
            }
            else if (tutorialStep == 115)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("115!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 1151)
            {
                // Step 1151 sits between 115 and 116 in the chain. Its key is built from 1151 like
                // any other step, so it is stored separately from the key for 115.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("1151!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true, -1, true);
                }
            }
            else if (tutorialStep == 116)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("116!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 117)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("117!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    // Step 117 is top-placed with false, 3, true, like 113 and 120. Unlike them,
                    // no panel reordering follows the call.
                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 3, true);
                }
            }
            else if (tutorialStep == 118)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("118!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    // Steps 118 and 119 follow the plain bottom-placed form of the pattern.
                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 119)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("119!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 120)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("120!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    // Step 120 uses the top-placed form with the tutorial and bottom panels
                    // reordered afterwards. Steps 123, 126, 129, 132, 135 and 137 repeat this
                    // form.
                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();


                    }, false, 3, true);
                    m_tutorialPanel.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }
            }
            else if (tutorialStep == 121)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("121!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    // Steps 121 and 122 are plain bottom-placed steps, like 118 and 119.
                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 122)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("122!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 123)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("123!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();


                    }, false, 3, true);
                    // m_bottomPanel is again moved after the tutorial panel, so if they share a
                    // parent it draws over it.
                    m_tutorialPanel.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }
            }
            else if (tutorialStep == 124)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("124!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    // Steps 124 and 125 repeat the plain bottom-placed form.
                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 125)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("125!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 126)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("126!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 3, true);
                    m_tutorialPanel.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }
            }
            else if (tutorialStep == 127)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("127!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    // Steps 127 and 128 repeat the plain bottom-placed form.
                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 128)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("128!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 129)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("129!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 3, true);
                    m_tutorialPanel.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }
            }
            else if (tutorialStep == 130)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("130!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    // Step 130 is top-placed but passes only true and reorders nothing, unlike the
                    // top-placed steps around it.
                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 131)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("131!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    // Step 131 is a plain bottom-placed step.
                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 132)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("132!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 3, true);
                    m_tutorialPanel.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }
            }
            else if (tutorialStep == 133)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("133!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    // Steps 133 and 134 repeat the plain bottom-placed form.
                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 134)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("134!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 135)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("135!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 3, true);
                    m_tutorialPanel.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }
            }
            else if (tutorialStep == 136)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("136!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    // Step 136 is a plain bottom-placed step; steps 135 and 137 around it use the
                    // top-placed form with reordering.
                    InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, true);
                }
            }
            else if (tutorialStep == 137)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep))
                {
                    Debug.Log("137!");
                    m_starBuyButton.interactable = false;
                    m_buttonMenu.interactable = false;
                    m_buttonReload.interactable = false;

                    InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                    {
                        m_starBuyButton.interactable = true;
                        m_buttonMenu.interactable = true;
                        m_buttonReload.interactable = true;

                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                            .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                        ClosePanelTutorial();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                        Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();

                    }, false, 3, true);
                    m_tutorialPanel.transform.SetAsLastSibling();
                    m_bottomPanel.transform.SetAsLastSibling();
                }
            }
            else if (tutorialStep == 138)
            {

                // Step 138 has no key guard and uses the Big window. It forwards the int array
                // {11, 12}, true, false, -1 and the string "138". Its callback unlocks, saves,
                // closes and raises OnCloseStep, but starts no match check.
                Debug.Log("138!");
                m_starBuyButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Big, texts, () =>
                {
                    m_starBuyButton.interactable = true;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                        .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                    ClosePanelTutorial();

                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                }, true, new int[] { 11, 12 }, true, false, -1, "138");
                // Reordered like step 105, so among shared siblings m_bottomPanel ends up after
                // the tutorial panel.
                m_tutorialPanel.transform.SetAsLastSibling();
                m_bottomPanel.transform.SetAsLastSibling();
            }


            else if (tutorialStep == 139)
            {
                // Step 139 locks menu and reload and moves the star buy button under this panel.
                // It passes a null callback, so no key is saved here and nothing in this method
                // undoes the reparenting or the locks.
                Debug.Log("139!");
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;
                m_starBuyButton.transform.parent = transform;
                InitTutorialPanel(ShowTutorialWindow.Top, texts, null, false, 2, needOkBtn, false, -1);
                // The tutorial panel is activated explicitly after InitTutorialPanel returns, and
                // only then moved last.
                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();
                // The star buy button is moved last after the tutorial panel. If both are children
                // of this panel, the button draws over the tutorial panel.
                m_starBuyButton.transform.SetAsLastSibling();
            }
            else if (tutorialStep == 144)
            {
                // Steps 144 to 147 lock the menu, m_closeNoCompleteTiButton and the TI hint
                // button. Apart from 145, each also locks the loupe or rotate button. All four
                // pass a null callback, so this method saves no key for them and leaves the locks
                // in place.
                Debug.Log("144!");
                m_buttonMenu.interactable = false;
                m_closeNoCompleteTiButton.interactable = false;
                m_loupeButton.interactable = false;
                m_hintButtonTI.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, null, true, null, needOkBtn, false, -1);

                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();
            }
            else if (tutorialStep == 145)
            {
                Debug.Log("145!");
                m_buttonMenu.interactable = false;
                m_closeNoCompleteTiButton.interactable = false;

                m_hintButtonTI.interactable = false;

                // Step 145 forwards false where 144, 146 and 147 forward true, and it leaves the
                // loupe button usable.
                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, null, false, null, needOkBtn, false, -1);


                // The arrow is requested through EventHolder with offset (-80, 225, 0), the string
                // "isPlayBottom" and the loupe button's transform. How these are used is decided
                // by OnCreateTutorialArrow.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCreateTutorialArrow(
                    new Vector3(-80, 225, 0f), "isPlayBottom", m_loupeButton.transform);

                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();

                // The loupe button is moved under the tutorial panel after the panel itself is
                // activated and moved last. It is then made the panel's last child, so it draws
                // over the panel's other children. Nothing in this branch moves it back.
                m_loupeButton.transform.parent = m_tutorialPanel.transform;
                m_loupeButton.transform.SetAsLastSibling();
            }
            else if (tutorialStep == 146)
            {
                Debug.Log("146!");
                m_buttonMenu.interactable = false;
                m_closeNoCompleteTiButton.interactable = false;
                m_rotateButton.interactable = false;
                m_hintButtonTI.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, null, true, null, needOkBtn, false, -1);

                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();


            }

            else if (tutorialStep == 147)
            {
                Debug.Log("147!");
                m_buttonMenu.interactable = false;
                m_closeNoCompleteTiButton.interactable = false;
                m_rotateButton.interactable = false;
                m_hintButtonTI.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, null, true, null, needOkBtn, false, -1);

                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();

                // Step 147's arrow targets m_progressLineImage with offset (180, 0, -1) and the
                // string "isPlayLeft".
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCreateTutorialArrow(
                    new Vector3(180, 0, -1), "isPlayLeft", m_progressLineImage.transform);
            }
            else if (tutorialStep == 185)
            {
                // Steps 185 to 192 share one callback, and none of them is key-guarded. The
                // callback re-enables the rotate and TI hint buttons, runs OnTiComentsPanelClouse,
                // saves the step key, closes the panel and raises OnCloseStep. It does not
                // re-enable m_buttonMenu or m_closeNoCompleteTiButton, both of which each branch
                // locks.
                Debug.Log("185!");
                m_buttonMenu.interactable = false;
                m_closeNoCompleteTiButton.interactable = false;
                m_rotateButton.interactable = false;
                m_hintButtonTI.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {

                    m_rotateButton.interactable = true;
                    m_hintButtonTI.interactable = true;
                    OnTiComentsPanelClouse();

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);
                    ClosePanelTutorial();

                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                }, true, null, needOkBtn, false, -1);
                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();

                // Step 185 also asks for a neon arrow: index 0, layer "Map", parented to
                // ToolsInspectionController, position (3.4, -0.5, 0) and rotation (0, 0, -180).
                // The object is only built here and handed to OnCreateNeonTutorialArrow.
                var arr = new NeonTutorialArrow
                {
                    ArrowIndex = 0,
                    ArrowLayer = "Map",
                    ArrowParent = Singleton<ApplicationContainer>.Instance.ToolsInspectionController.transform,
                    ArrowPosition = new Vector3(3.4f, -0.5f, 0),
                    ArrowRotation = new Vector3(0, 0, -180)
                };

                Singleton<ApplicationContainer>.Instance.EventHolder.OnCreateNeonTutorialArrow(arr);

            }
            else if (tutorialStep == 186)
            {
                Debug.Log("186!");
                m_buttonMenu.interactable = false;
                m_closeNoCompleteTiButton.interactable = false;
                m_rotateButton.interactable = false;
                m_hintButtonTI.interactable = false;

                // Step 186 is the bare form of the group: it adds no arrow and enables no tool.
                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {

                    m_rotateButton.interactable = true;
                    m_hintButtonTI.interactable = true;
                    OnTiComentsPanelClouse();

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);
                    ClosePanelTutorial();

                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                }, true, null, needOkBtn, false, -1);
                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();

            }
            else if (tutorialStep == 187)
            {
                Debug.Log("187!");
                m_buttonMenu.interactable = false;
                m_closeNoCompleteTiButton.interactable = false;
                // Step 187 keeps the rotate button usable and points an arrow at it, so the player
                // can press it while the prompt is up.
                m_rotateButton.interactable = true;
                m_hintButtonTI.interactable = false;

                Singleton<ApplicationContainer>.Instance.EventHolder.OnCreateTutorialArrow(
                    new Vector3(-80, 225, 0f), "isPlayBottom", m_rotateButton.transform);

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {

                    m_rotateButton.interactable = true;
                    m_hintButtonTI.interactable = true;
                    OnTiComentsPanelClouse();

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);
                    ClosePanelTutorial();

                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                }, true, null, needOkBtn, false, -1);
                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();

            }

            else if (tutorialStep == 188)
            {
                // Step 188 is the bare form of the group, like 186.
                Debug.Log("188!");
                m_buttonMenu.interactable = false;
                m_closeNoCompleteTiButton.interactable = false;
                m_rotateButton.interactable = false;
                m_hintButtonTI.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {

                    m_rotateButton.interactable = true;
                    m_hintButtonTI.interactable = true;
                    OnTiComentsPanelClouse();

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);
                    ClosePanelTutorial();

                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                }, true, null, needOkBtn, false, -1);
                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();

            }

            else if (tutorialStep == 189)
            {
                Debug.Log("189!");
                m_buttonMenu.interactable = false;
                m_closeNoCompleteTiButton.interactable = false;
                // Steps 189 and 190 enable the loupe button instead. Their callbacks still set the
                // rotate and TI hint buttons, like the rest of the group, and only 189 adds an
                // arrow at the loupe.
                m_loupeButton.interactable = true;
                m_hintButtonTI.interactable = false;

                Singleton<ApplicationContainer>.Instance.EventHolder.OnCreateTutorialArrow(
                    new Vector3(-80, 225, 0f), "isPlayBottom", m_loupeButton.transform);

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {

                    m_rotateButton.interactable = true;
                    m_hintButtonTI.interactable = true;
                    OnTiComentsPanelClouse();

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);
                    ClosePanelTutorial();

                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                }, true, null, needOkBtn, false, -1);
                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();


            }

            else if (tutorialStep == 190)
            {
                Debug.Log("190!");
                m_buttonMenu.interactable = false;
                m_closeNoCompleteTiButton.interactable = false;
                m_loupeButton.interactable = true;
                m_hintButtonTI.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {

                    m_rotateButton.interactable = true;
                    m_hintButtonTI.interactable = true;
                    OnTiComentsPanelClouse();

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);
                    ClosePanelTutorial();

                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                }, true, null, needOkBtn, false, -1);
                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();
            }
            else if (tutorialStep == 191)
            {
                // Step 191 is the bare form of the group.
                Debug.Log("191!");
                m_buttonMenu.interactable = false;
                m_closeNoCompleteTiButton.interactable = false;
                m_rotateButton.interactable = false;
                m_hintButtonTI.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {

                    m_rotateButton.interactable = true;
                    m_hintButtonTI.interactable = true;
                    OnTiComentsPanelClouse();

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);
                    ClosePanelTutorial();

                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                }, true, null, needOkBtn, false, -1);
                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();

            }
            else if (tutorialStep == 192)
            {
                Debug.Log("192!");
                m_buttonMenu.interactable = false;
                m_closeNoCompleteTiButton.interactable = false;
                m_rotateButton.interactable = false;
                m_hintButtonTI.interactable = false;

                // Step 192's arrow targets m_allInspectedButton with offset (0, 225, 0) and the
                // string "isPlayBottom".
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCreateTutorialArrow(
                    new Vector3(0, 225, 0f), "isPlayBottom", m_allInspectedButton.transform);

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {

                    m_rotateButton.interactable = true;
                    m_hintButtonTI.interactable = true;
                    OnTiComentsPanelClouse();

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);
                    ClosePanelTutorial();

                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                }, true, null, needOkBtn, false, -1);
                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();

            }
            else if (tutorialStep == 149)
            {
                // Step 149 calls SetActiveHubButton(false) and disables menu, reload, star buy and
                // both play buttons. It passes a null callback, so nothing in this method unlocks
                // them or saves a key.
                Debug.Log("149!");
                SetActiveHubButton(false);
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;
                m_starBuyButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_playButton.interactable = false;
                m_playButtonNonInteractable.interactable = false;



                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, null, true, null, needOkBtn, false, 1);

                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();
            }
            else if (tutorialStep == 155)
            {
                // Step 155 locks nothing and saves no key. Its callback zooms the camera to
                // CAMERA_MIN_ZOOM, starts a fade on m_fadePlane, hides the tutorial panel directly
                // instead of through ClosePanelTutorial, and raises OnCloseStep.
                Debug.Log("155!");

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, () =>
                {
                    Debug.Log("155 OnFinish");

                    Singleton<ApplicationContainer>.Instance.EventHolder.CameraZoomTo(Singleton<ApplicationContainer>.Instance.GlobalConst.CAMERA_MIN_ZOOM);


                    // The coroutine is started on this panel. Under Unity, deactivating this
                    // panel's GameObject stops it, and then its completion lambda never runs. That
                    // lambda re-enables the map pins hidden in step 14, hides m_fadePlane and
                    // opens dialog "001_intro_C2". The arguments 1, 1 are forwarded to Fade as
                    // they are.
                    StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.Fade(m_fadePlane, 1, 1, () =>
                    {
                        Singleton<ApplicationContainer>.Instance.EventHolder.MapPinsSetActive(true);
                        m_fadePlane.gameObject.SetActive(false);

                        Singleton<ApplicationContainer>.Instance.EventHolder.ShowDialog("001_intro_C2");
                    }));


                    // This line and OnCloseStep run right after StartCoroutine returns; they do
                    // not wait for the fade to finish.
                    m_tutorialPanel.gameObject.SetActive(false);


                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                }, true, null, needOkBtn, false, -1);
                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();
            }

            else if (tutorialStep == 156)
            {
                // Step 156 repeats step 139: locks, the star buy button reparented and moved last,
                // and a null callback. It forwards the int array {2} and 1 where 139 forwards 2
                // and -1.
                Debug.Log("156!");
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                m_starBuyButton.transform.parent = transform;


                InitTutorialPanel(ShowTutorialWindow.Top, texts, null, false, new int[] { 2 }, needOkBtn, false, 1);

                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();
                m_starBuyButton.transform.SetAsLastSibling();

            }
            else if (tutorialStep == 160)
            {
                // Step 160 locks the same controls as step 149, without the SetActiveHubButton
                // call, and forwards -1 where 149 forwards 1.
                Debug.Log("160!");
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                m_starBuyButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_playButton.interactable = false;
                m_playButtonNonInteractable.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, null, true, null, needOkBtn, false, -1);

                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();
            }
            else if (tutorialStep == 162)
            {
                // Step 162 runs the same statements as step 139, with the same arguments.
                Debug.Log("162!");
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;

                m_starBuyButton.transform.parent = transform;


                InitTutorialPanel(ShowTutorialWindow.Top, texts, null, false, 2, needOkBtn, false, -1);

                m_tutorialPanel.gameObject.SetActive(true);
                m_tutorialPanel.transform.SetAsLastSibling();
                m_starBuyButton.transform.SetAsLastSibling();

            }
            else if (tutorialStep == 180)
            {
                // Step 180 is step 138's script with null in place of {11, 12} and the string
                // "180".
                Debug.Log("180!");
                m_starBuyButton.interactable = false;
                m_buttonMenu.interactable = false;
                m_buttonReload.interactable = false;


                InitTutorialPanel(ShowTutorialWindow.Big, texts, () =>
                {
                    m_starBuyButton.interactable = true;
                    m_buttonMenu.interactable = true;
                    m_buttonReload.interactable = true;

                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                        .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                    ClosePanelTutorial();


                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                }, true, null, true, false, -1, "180");
                m_tutorialPanel.transform.SetAsLastSibling();
                m_bottomPanel.transform.SetAsLastSibling();
            }

            else if (tutorialStep == 210)
            {
                // Steps 210 to 214 lock m_closeFPButton. Steps 210 to 212 also lock
                // m_helpFPButton, while 214 enables it. Each passes a null callback and saves no
                // key. Apart from 212, each points an arrow at one FP tool button.
                Debug.Log("210!");
                m_closeFPButton.interactable = false;
                m_helpFPButton.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, null, true, -1, needOkBtn);
                m_tutorialPanel.transform.SetAsLastSibling();


                // Step 210's arrow targets the powder button with offset (-310, -100, 0) and the
                // string "isPlayRight".
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCreateTutorialArrow(
                    new Vector3(-310, -100, 0), "isPlayRight", m_powderFPButton.transform);

            }

            else if (tutorialStep == 211)
            {
                Debug.Log("211!");

                m_closeFPButton.interactable = false;
                m_helpFPButton.interactable = false;

                InitTutorialPanel(ShowTutorialWindow.Bottom, texts, null, true, -1, needOkBtn);
                m_tutorialPanel.transform.SetAsLastSibling();


                // Step 211's arrow uses the same x and the string "isPlayRight" as 210, with y 70,
                // and targets the brush button.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCreateTutorialArrow(
                    new Vector3(-310, 70, 0), "isPlayRight", m_brushFPButton.transform);

            }
            else if (tutorialStep == 212)
            {
                Debug.Log("212!");
                m_closeFPButton.interactable = false;
                m_helpFPButton.interactable = false;


                // Step 212 switches to Top placement and adds no arrow.
                InitTutorialPanel(ShowTutorialWindow.Top, texts, null, true, -1, needOkBtn);
                m_tutorialPanel.transform.SetAsLastSibling();

            }

            else if (tutorialStep == 214)
            {
                Debug.Log("214!");
                m_closeFPButton.interactable = false;
                m_helpFPButton.interactable = true;

                InitTutorialPanel(ShowTutorialWindow.Top, texts, null, true, -1, needOkBtn);
                m_tutorialPanel.transform.SetAsLastSibling();


                // Step 214's arrow targets the photo button with offset (310, 160, 0) and the
                // string "isPlayLeft".
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCreateTutorialArrow(
                    new Vector3(310, 160, 0), "isPlayLeft", m_photoFPButton.transform);

            }

            else if (tutorialStep == 220)
            {
                // Steps 220 to 222 work inside FingerprintConparisonPanel. The tutorial panel is
                // moved under it with SetParent, which keeps world position by default, and is
                // then made its last child.
                Debug.Log("220!");

                InitTutorialPanel(ShowTutorialWindow.Top, texts, null, false, -1, needOkBtn);
                m_tutorialPanel.transform.SetParent(Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.transform);
                m_tutorialPanel.transform.SetAsLastSibling();

                // PersonFiles[7] is moved under the tutorial panel first. Its Back and Fingerprint
                // objects are then reparented to FileFolder, so they end up under FileFolder
                // whatever their parent was before.
                Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.PersonFiles[7].transform.parent = m_tutorialPanel.transform;


                Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.PersonFiles[7]
                    .Back.transform.parent = Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.FileFolder.transform;


                Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.PersonFiles[7]
                    .Fingerprint.transform.parent = Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.FileFolder.transform;


                // Reordering FolderFront comes after the moves, because each child given a new
                // parent is appended at the end of that parent's children. If FolderFront shares
                // FileFolder as parent, this keeps it after the parts just added.
                Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.FolderFront.transform.SetAsLastSibling();



            }
            else if (tutorialStep == 221)
            {
                Debug.Log("221!");

                // Step 221 repeats the move of the tutorial panel. No move in steps 220 or 221 is
                // reversed in this method, and their null callbacks save no key.
                InitTutorialPanel(ShowTutorialWindow.Top, texts, null, false, -1, needOkBtn);
                m_tutorialPanel.transform.SetParent(Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.transform);
                m_tutorialPanel.transform.SetAsLastSibling();

                Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.PersonFiles[7].transform.parent = m_tutorialPanel.transform;

                
                // InspectedFingerprintObject and PhotoStickerSuspect are also moved under the
                // tutorial panel, each appended after the children already there.
                Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.InspectedFingerprintObject.transform.parent = m_tutorialPanel.transform;


                Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.PhotoStickerSuspect.transform.parent = m_tutorialPanel.transform;


                // PersonFiles[7] is made last after the other two were appended, so among the
                // tutorial panel's children it draws over them.
                Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.PersonFiles[7].transform.SetAsLastSibling();





            }

            else if (tutorialStep == 222)
            {
                // Of steps 220 to 222, only this one has a callback. It saves the key for 222,
                // closes the panel and raises OnCloseStep.
                Debug.Log("222!");

                InitTutorialPanel(ShowTutorialWindow.Top, texts, () =>
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState
                     .SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + tutorialStep, 1);

                    ClosePanelTutorial();

                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                }, false, -1, true);
                // Here the reparenting under FingerprintConparisonPanel happens after
                // InitTutorialPanel returns, as in 220 and 221, so the tutorial panel ends as that
                // panel's last child.
                m_tutorialPanel.transform.SetParent(Singleton<ApplicationContainer>.Instance.UIController.FingerprintConparisonPanel.transform);
                m_tutorialPanel.transform.SetAsLastSibling();
            }
        }
    }
}
