/*
 * Picks at most one match-three tutorial step for the current level and shows it, based on which
 * step keys the saved game state already holds. Each supported level number has a chain of step
 * checks that runs in order. The first step whose key is missing builds a TutorialData and raises
 * OnShowTutorial through the shared EventHolder. Steps that point at the board collect the item,
 * cell and tile GameObjects at fixed positions of m_fieldCellsArray, and most of them refill the
 * shared m_potentialMatches list with the items they highlight. Many steps also switch the erase
 * control off before the tutorial event is raised.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using I2.Loc;
using DG.Tweening;

using Assets.Scripts.Core.Level.MatchThree;
using Random = System.Random;
using Assets.Scripts.DataTools;
using Assets.Scripts.Core.Level.MatchThree;
using System;
using UnityEngine.UI;

using Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles;
using Assets.Scripts.System.Application;


namespace Assets.Scripts.Core.Level.MatchThree
{
public partial class LevelMatchThree : LevelBase
{
    /// <summary>
    /// Does nothing when a tutorial is already active or when the level number matches none of the
    /// branches below. Otherwise it shows at most one step per call, because every level's checks
    /// form a single else-if chain. The first step whose saved key is absent wins, and the steps
    /// after it wait for later calls. The isLevelStart flag changes only the checks for steps 104,
    /// 107 and 112. With it set, those steps are passed over and the chain goes on to whatever
    /// check follows them.
    /// </summary>
    private void ShowMatchThreeTutorial(List<GameObject> externalObjects = null, bool isLevelStart = false)
    {
        // Leaving here stops a second step from being raised while the controller still shows one.
        // A later call reads the same saved keys again, so the step that was pending is offered
        // once more, provided its key is still missing.
        if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
            return;

        // Level 4 has five steps, 101 through 105, checked in that order. A step is chosen only
        // when every earlier check in the chain found its key already present in the saved game
        // state. For example, with keys for 101 and 102 saved and none for 103, the branch for 103
        // runs and the checks for 104 and 105 are never reached on this call.
        if (CurrentLevelModel.LevelNumber == 4)
        {
            // The key is built as TUTORIAL_STEP_NUMBER + 101, and every step below builds its key
            // the same way with its own number. Whatever marks a step as done must store a key
            // made by that exact expression, or the step keeps being offered. This method only
            // reads keys and never writes one.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 101))
            {
                // objs collects every GameObject that the tutorial brings forward. cell lists the
                // board positions in the order in which their items are added.
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // The four positions are (1,5), (2,5), (2,6) and (2,7). Three of them share first
                // index 2 with consecutive second indices, and (1,5) sits next to (2,5), which is
                // added last. Each index pair must lie inside m_fieldCellsArray for this level's
                // layout, or the array lookup throws before anything is shown.
                cell.Add(m_fieldCellsArray[1, 5]);
                cell.Add(m_fieldCellsArray[2, 6]);
                cell.Add(m_fieldCellsArray[2, 7]);
                cell.Add(m_fieldCellsArray[2, 5]);

                // m_potentialMatches is state shared across the class. It is created on first use
                // and emptied on later calls, so after this block it holds only the items of the
                // step being shown and nothing left from an earlier step.
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();

                // The first pass puts the items at the front of objs, one per cell, in the order
                // of the cell list. Each listed cell must hold an item when this runs, because
                // ItemOnCell is used without a null check. The same items, in the same order, go
                // into m_potentialMatches.
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                // The second pass appends each cell followed directly by the tiles on that cell.
                // With four cells that each carry one tile, objs ends up with 12 entries: item1 to
                // item4, then cell1, tile1, cell2, tile2, cell3, tile3, cell4, tile4. A cell with
                // no tiles adds only itself.
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // The values 1 and 2 are passed to TutorialData as they are. Nothing here checks
                // them against the length of objs.
                List<int> indexes = new List<int>() { 1, 2 };
                // The text comes from LocalizationManager under a key made by string.Format, here
                // Tutorial/Tutorial_step_101. Texts always holds one string. Z is read from
                // MATCHTHREE_TUTORIAL_OBJECT_Z, which every step in this method uses.
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 101)) },
                    Step = 101,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // Erase is switched off before the show event is raised, so listeners of
                // OnShowTutorial already see the control disabled. This step itself never switches
                // it back on.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(false);
                // Raising the event is the final action of the branch. The step's saved key is not
                // written anywhere in this method.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 102))
            {
                // Step 102 is reached only when a key for 101 already exists.
                Debug.Log("show 102");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // The positions are (3,3) and (3,4), which share first index 3, and (4,4) and
                // (5,4), which share second index 4 with (3,4). The shared cell (3,4) is added
                // last, so its item is the last of the four items at the front of objs.
                cell.Add(m_fieldCellsArray[3, 3]);
                cell.Add(m_fieldCellsArray[4, 4]);
                cell.Add(m_fieldCellsArray[5, 4]);
                cell.Add(m_fieldCellsArray[3, 4]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                // Items are collected in the same item-first order as in step 101, so objs again
                // starts with four items and m_potentialMatches again holds four.
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // The same two index values as step 101 are passed, for the same number of cells.
                List<int> indexes = new List<int>() { 1, 2 };
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 102)) },
                    Step = 102,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // As in 101 and 102, the control is disabled first and the tutorial is shown
                // second.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(false);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 103))
            {
                // Step 103 follows once keys for 101 and 102 are both present.
                Debug.Log("show 103");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // Five positions: (5,5), (5,6), (5,7) and (5,8) run along first index 5, and (4,7)
                // sits beside (5,7), which is added last. The array must reach second index 8 in
                // this level.
                cell.Add(m_fieldCellsArray[4, 7]);
                cell.Add(m_fieldCellsArray[5, 5]);
                cell.Add(m_fieldCellsArray[5, 6]);
                cell.Add(m_fieldCellsArray[5, 8]);
                cell.Add(m_fieldCellsArray[5, 7]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                // With five cells, objs starts with five items and m_potentialMatches ends with
                // five entries.
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // Three index values are passed for five cells, while steps 101 and 102 passed two
                // for four.
                List<int> indexes = new List<int>() { 1, 2, 3};
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 103)) },
                    Step = 103,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // Erase stays disabled through this step as well, since the call passes false
                // again.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(false);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 104) && !isLevelStart)
            {
                // Logging marks which branch was taken, which helps when tracing the order of
                // steps.
                Debug.Log("show 104");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // Only one position, (5,7), is highlighted.
                cell.Add(m_fieldCellsArray[5, 7]);
                // The list is emptied but no item is added to it afterwards, so m_potentialMatches
                // stays empty while step 104 is shown.
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                foreach (var c in cell)
                {
                    // Only the item goes into objs here. It is not recorded as a potential match.
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // Indexes is null, not an empty list. The erase control is not touched in this
                // step, so it keeps whatever state the earlier calls left it in.
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 104)) },
                    Step = 104,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // Raised with two or more objects: the item of (5,7), the cell itself and each of
                // its tiles.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 105))
            {
                // Step 105 clears the shared list and adds nothing to it.
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();

                // objects and Indexes are both null, so nothing on the board is highlighted.
                // IsArrow is true and IndexArrow is 3, and no other step in this method sets
                // either field.
                TutorialData tutorialData = new TutorialData()
                {
                    objects = null,
                    Indexes = null,
                    IndexArrow = 3,
                    IsArrow = true,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 105)) },
                    Step = 105,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // No call to OnSetEraseInteractable precedes this event.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
        }
        else if (CurrentLevelModel.LevelNumber == 9)
        {
            // Level 9 has two steps: 106 and then 107.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 106))
            {
                Debug.Log("show 106");
                // The same item-first collection is used with six cells, so the counts grow to
                // match.
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();

                // Six positions: (3,0), (3,1) and (3,2) lie along first index 3, and (2,1), (4,1)
                // and (5,1) lie along second index 1. The two lines cross at (3,1), which is added
                // last. Second index 0 must exist in this level's array.
                cell.Add(m_fieldCellsArray[2, 1]);
                cell.Add(m_fieldCellsArray[3, 0]);
                cell.Add(m_fieldCellsArray[3, 2]);
                cell.Add(m_fieldCellsArray[4, 1]);
                cell.Add(m_fieldCellsArray[5, 1]);
                cell.Add(m_fieldCellsArray[3, 1]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                // Six items are taken in list order, so the item of (3,1) is the sixth, both in
                // objs and in m_potentialMatches.
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // Four index values are passed for six cells.
                List<int> indexes = new List<int>() { 1, 2, 3, 4};
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 106)) },
                    Step = 106,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // Erase is disabled for step 106. It is switched back on only by step 107's
                // handler below.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(false);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 107) && !isLevelStart)
            {
                Debug.Log("show 107");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();

                // Two positions, (5,1) and then (4,1), both on second index 1. Both of their items
                // are recorded as potential matches.
                cell.Add(m_fieldCellsArray[5, 1]);
                cell.Add(m_fieldCellsArray[4, 1]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // An empty list, not null, is passed as Indexes.
                List<int> indexes = new List<int>() { };
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 107)) },
                    Step = 107,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // Erase is disabled here, the same as in 106, before the tutorial is raised.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(false);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);

                // The handler is attached to the same TutorialData object after OnShowTutorial has
                // been raised with it. When Onfinish is invoked, erase becomes interactable again.
                // No other step in this method attaches such a handler.
                tutorialData.Onfinish += () => {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                };
            }
        }
        else if (CurrentLevelModel.LevelNumber == 14)
        {
            // Level 14 runs steps 108, 109 and 110 in order.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 108))
            {
                Debug.Log("show 108");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // Two positions, (3,6) and (4,6), which share second index 6.
                cell.Add(m_fieldCellsArray[3, 6]);
                cell.Add(m_fieldCellsArray[4, 6]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                // Both items go into m_potentialMatches, so the list holds exactly two entries for
                // this step.
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                
                // Indexes is null even though two cells are highlighted, and erase is disabled
                // before showing.
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 108)) },
                    Step = 108,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(false);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 109))
            {
                // Step 109 shows only text.
                Debug.Log("show 109");
                List<GameObject> objs = new List<GameObject>();
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();

                // Because objects and Indexes are null, this step passes only the localized text
                // for 109, the step number and Z.
                TutorialData tutorialData = new TutorialData()
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 109)) },
                    Step = 109,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 110))
            {
                // Step 110 is reached once keys for 108 and 109 both exist.
                Debug.Log("show 110");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // Five positions: (2,1), (3,1), (4,1) and (5,1) run along second index 1, and
                // (4,2) sits beside (4,1), which is added last.
                cell.Add(m_fieldCellsArray[4, 2]);
                cell.Add(m_fieldCellsArray[2, 1]);
                cell.Add(m_fieldCellsArray[3, 1]);
                cell.Add(m_fieldCellsArray[5, 1]);
                cell.Add(m_fieldCellsArray[4, 1]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                foreach (var c in cell)
                {
                    // Each cell's GameObject name is logged just before its item is collected.
                    Debug.Log("cell " + c.name);
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // Two named children are appended after all items, cells and tiles. transform.Find
                // returns null when no child has the given name, so cell (3,1) must have a child
                // named angle_4 and cell (5,1) one named angle_2, or reading .gameObject throws.
                objs.Add(m_fieldCellsArray[3, 1].transform.Find("angle_4").gameObject);
                objs.Add(m_fieldCellsArray[5, 1].transform.Find("angle_2").gameObject);
                // Three index values are passed for five cells plus the two extra child objects.
                List<int> indexes = new List<int>() { 1, 2, 3};
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 110)) },
                    Step = 110,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // Erase is disabled, matching steps 108 and the other multi-cell steps that call
                // it.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(false);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
        }
        else if (CurrentLevelModel.LevelNumber == 19)
        {
            // Level 19 has steps 111 and 112.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 111))
            {
                Debug.Log("show 111");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // Four positions: (4,3), (4,4) and (4,5) lie along first index 4, and (3,4) sits
                // next to (4,4), which is added last.
                cell.Add(m_fieldCellsArray[3, 4]);
                cell.Add(m_fieldCellsArray[4, 3]);
                cell.Add(m_fieldCellsArray[4, 5]);
                cell.Add(m_fieldCellsArray[4, 4]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                // All four items become potential matches.
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // Indexes is null. This step does not call OnSetEraseInteractable, unlike most
                // multi-cell steps in this method.
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 111)) },
                    Step = 111,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // The tutorial is shown straight away, with the erase control left unchanged.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 112) && !isLevelStart)
            {
                Debug.Log("show 112");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // Only (5,4) is highlighted, and m_potentialMatches is left empty after being
                // cleared.
                cell.Add(m_fieldCellsArray[5, 4]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // Indexes is null and no erase call is made for step 112.
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 112)) },
                    Step = 112,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }        
        }
        else if (CurrentLevelModel.LevelNumber == 5)
        {
            // Level 5 checks 114, then 115, then 1151. The last one runs only when the first two
            // keys are both saved.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 114))
            {
                Debug.Log("show 114");
                // Step 114 is text only and clears the shared list.
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                // Passes null objects and null Indexes, so no board part is highlighted.
                TutorialData tutorialData = new TutorialData()
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 114)) },
                    Step = 114,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 115))
            {
                // Step 115 highlights one cell and one extra object.
                Debug.Log("show 115");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // Cell (5,8) is highlighted, and its item is not added to m_potentialMatches.
                cell.Add(m_fieldCellsArray[5, 8]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // m_hammerHlObject is appended after the item, the cell and the cell's tiles, so
                // it is always the final entry of objs. It must be assigned when this runs, or the
                // access throws.
                objs.Add(m_hammerHlObject.gameObject);               
                // An empty Indexes list is passed.
                List<int> indexes = new List<int>() { };
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 115)) },
                    Step = 115,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 1151))
            {
                // Step 1151 follows 115 in the chain.
                Debug.Log("show 1151");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();

                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();

                // objs and cell stay empty, so objects becomes a zero-length array here, not null
                // as in 114. Indexes is an empty list.
                List<int> indexes = new List<int>() { };
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 1151)) },
                    Step = 1151,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // No erase change is made before this step is shown.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
        }

        else if (CurrentLevelModel.LevelNumber == 24)
        {
            // Level 24 has steps 116 and 117.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 116))
            {
                Debug.Log("show 116");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // Four positions: (6,7), (6,8) and (6,9) lie along first index 6, and (5,9) sits
                // beside (6,9). Second index 9 and first index 6 must exist in this layout.
                cell.Add(m_fieldCellsArray[5, 9]);
                cell.Add(m_fieldCellsArray[6, 7]);
                cell.Add(m_fieldCellsArray[6, 8]);
                cell.Add(m_fieldCellsArray[6, 9]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                foreach (var c in cell)
                {
                    // Each cell's name is logged before its item is collected.
                    Debug.Log("adding cell" + c.name);
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // Two index values are passed for four cells.
                List<int> indexes = new List<int>() { 1, 2 };
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 116)) },
                    Step = 116,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // Erase is switched off before step 116 is shown.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(false);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 117))
            {
                // Step 117 is text only.
                Debug.Log("show 117");
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                List<int> indexes = new List<int>() { };
                // objects is null and Indexes is an empty list.
                TutorialData tutorialData = new TutorialData()
                {
                    objects = null,
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 117)) },
                    Step = 117,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
        } 
        else if (CurrentLevelModel.LevelNumber == 34)
        {
            // Level 34 runs step 118 and then step 119.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 118))
            {
                Debug.Log("show 118");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // (2,9), (3,9) and (4,9) share second index 9, and (2,10) sits beside (2,9), which
                // is added last.
                cell.Add(m_fieldCellsArray[2, 10]);
                cell.Add(m_fieldCellsArray[3, 9]);
                cell.Add(m_fieldCellsArray[4, 9]);
                cell.Add(m_fieldCellsArray[2, 9]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // Two index values are passed for four cells.
                List<int> indexes = new List<int>() { 1, 2};
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 118)) },
                    Step = 118,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // Erase is disabled before the step is shown.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(false);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 119))
            {
                Debug.Log("show 119");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // Five positions: (3,1), (3,2), (3,3) and (3,4) run along first index 3, and (2,2)
                // sits beside (3,2), which is added last.
                cell.Add(m_fieldCellsArray[2, 2]);
                cell.Add(m_fieldCellsArray[3, 1]);
                cell.Add(m_fieldCellsArray[3, 3]);
                cell.Add(m_fieldCellsArray[3, 4]);
                cell.Add(m_fieldCellsArray[3, 2]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                // Five items are collected into both objs and m_potentialMatches.
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // Three index values are passed for five cells.
                List<int> indexes = new List<int>() { 1, 2, 3};
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 119)) },
                    Step = 119,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // Erase is disabled here as well.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(false);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);                
            }          
        }
        else if (CurrentLevelModel.LevelNumber == 43)
        {
            // Level 43 has a single step, 120, with text only.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 120))
            {
                Debug.Log("show 120");
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                List<int> indexes = new List<int>() { };
                // objects is null and Indexes is an empty list. The erase control is not changed.
                TutorialData tutorialData = new TutorialData()
                {
                    objects = null,
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 120)) },
                    Step = 120,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
        }
        else if (CurrentLevelModel.LevelNumber == 53)
        {
            // Level 53 runs steps 121, 122 and 123.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 121))
            {
                Debug.Log("show 121");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();

                // Seven positions: a two-by-three block of (3,5), (3,6), (3,7), (4,5), (4,6) and
                // (4,7), plus (2,7) above the block's corner. The last one added is (3,7).
                cell.Add(m_fieldCellsArray[2, 7]);
                cell.Add(m_fieldCellsArray[3, 5]);
                cell.Add(m_fieldCellsArray[3, 6]);
                cell.Add(m_fieldCellsArray[4, 5]);
                cell.Add(m_fieldCellsArray[4, 6]);
                cell.Add(m_fieldCellsArray[4, 7]);
                cell.Add(m_fieldCellsArray[3, 7]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                // Seven items are collected, more than in any step outside this level.
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // Five index values are passed for seven cells.
                List<int> indexes = new List<int>() { 1, 2, 3, 4, 5 };
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 121)) },
                    Step = 121,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // Erase is disabled before step 121 is shown.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(false);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 122))
            {
                Debug.Log("show 122");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();

                // The same layout moved one step in the first index: the block (4,5) to (5,7) plus
                // (3,7), with (4,7) added last.
                cell.Add(m_fieldCellsArray[3, 7]);
                cell.Add(m_fieldCellsArray[4, 6]);
                cell.Add(m_fieldCellsArray[4, 5]);
                cell.Add(m_fieldCellsArray[5, 5]);
                cell.Add(m_fieldCellsArray[5, 6]);
                cell.Add(m_fieldCellsArray[5, 7]);
                cell.Add(m_fieldCellsArray[4, 7]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                // Seven items again fill m_potentialMatches.
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // Five index values, the same as in 121.
                List<int> indexes = new List<int>() { 1, 2, 3, 4, 5 };
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 122)) },
                    Step = 122,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // Erase is disabled for step 122 too.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(false);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 123))
            {
                // Step 123 is text only, with null objects and an empty Indexes list.
                Debug.Log("show 123");
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                List<int> indexes = new List<int>() { };
                TutorialData tutorialData = new TutorialData()
                {
                    objects = null,
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 123)) },
                    Step = 123,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            } 
        }
        else if (CurrentLevelModel.LevelNumber == 63)
        {
            // Level 63 runs steps 124, 125 and 126.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 124))
            {
                Debug.Log("show 124");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // Six positions: (2,5), (2,6) and (2,7) lie along first index 2, and (1,6), (3,6)
                // and (4,6) lie along second index 6. They cross at (2,6), which is added last.
                cell.Add(m_fieldCellsArray[1, 6]);
                cell.Add(m_fieldCellsArray[2, 5]);
                cell.Add(m_fieldCellsArray[2, 7]);
                cell.Add(m_fieldCellsArray[3, 6]);
                cell.Add(m_fieldCellsArray[4, 6]);
                cell.Add(m_fieldCellsArray[2, 6]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // Four index values are passed for six cells.
                List<int> indexes = new List<int>() { 1, 2, 3, 4};
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 124)) },
                    Step = 124,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // Erase is disabled before step 124 is shown.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(false);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 125))
            {
                Debug.Log("show 125");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();

                // Only (5,6) is highlighted. Unlike the single-cell steps 104, 112 and 115, its
                // item is added to m_potentialMatches.
                cell.Add(m_fieldCellsArray[5, 6]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        objs.Add(tile.gameObject);
                    }
                }
                // An empty Indexes list is passed, and the erase control is left unchanged.
                List<int> indexes = new List<int>() { };
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 125)) },
                    Step = 125,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 126))
            {
                // Step 126 is text only.
                Debug.Log("show 126");
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                List<int> indexes = new List<int>() { };
                TutorialData tutorialData = new TutorialData()
                {
                    objects = null,
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 126)) },
                    Step = 126,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
        }
        else if (CurrentLevelModel.LevelNumber == 39)
        {
            // Level 39 has one step, 127.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 127))
            {
                Debug.Log("show 127");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // (2,3), (3,3) and (4,3) share second index 3, and (3,2) sits beside (3,3). Here
                // the last cell added is (4,3).
                cell.Add(m_fieldCellsArray[2, 3]);
                cell.Add(m_fieldCellsArray[3, 2]);
                cell.Add(m_fieldCellsArray[3, 3]);
                cell.Add(m_fieldCellsArray[4, 3]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        // Tiles of type TileGnomes or TileIce are left out of objs, while the cell
                        // and its other tiles are still added. For example, a cell carrying an ice
                        // tile and one other tile adds only the cell and that other tile. The
                        // steps that follow in this method apply the same filter.
                        if (tile is TileGnomes || tile is TileIce)
                            continue;

                        objs.Add(tile.gameObject);
                    }
                }
                // The index values here are 0 and 3.
                List<int> indexes = new List<int>() { 0, 3 };
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 127)) },
                    Step = 127,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                // No erase change is made before step 127 is shown.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
        }
        else if (CurrentLevelModel.LevelNumber == 49)
        {
            // Level 49 has a single step, 128.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 128))
            {
                Debug.Log("show 128");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // (4,4), (4,5) and (4,6) share first index 4, and (3,6) sits beside (4,6), which
                // is added last.
                cell.Add(m_fieldCellsArray[3, 6]);
                cell.Add(m_fieldCellsArray[4, 4]);
                cell.Add(m_fieldCellsArray[4, 5]);
                cell.Add(m_fieldCellsArray[4, 6]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        // Gnome and ice tiles are skipped when tiles are collected here too.
                        if (tile is TileGnomes || tile is TileIce)
                            continue;

                        objs.Add(tile.gameObject);
                    }
                }
                // Two index values are passed for four cells.
                List<int> indexes = new List<int>() { 1, 2 };
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 128)) },
                    Step = 128,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
        }
        else if (CurrentLevelModel.LevelNumber == 54)
        {
            // Level 54 checks the key for 128 and then the key for 129. The first step shows Step
            // 128 with the step 128 text.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 128))
            {
                Debug.Log("show 128");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // (2,6), (3,6) and (4,6) share second index 6, and (2,7) sits beside (2,6), which
                // is added last.
                cell.Add(m_fieldCellsArray[2, 7]);
                cell.Add(m_fieldCellsArray[3, 6]);
                cell.Add(m_fieldCellsArray[4, 6]);
                cell.Add(m_fieldCellsArray[2, 6]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        if (tile is TileGnomes || tile is TileIce)
                            continue;

                        objs.Add(tile.gameObject);
                    }
                }
                // Two index values are passed. This step makes no erase call.
                List<int> indexes = new List<int>() { 1, 2};
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 128)) },
                    Step = 128,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 129))
            {
                // Step 129 is text only and clears the shared list.
                Debug.Log("show 129");
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();

                List<int> indexes = new List<int>() {  };
                TutorialData tutorialData = new TutorialData()
                {
                    objects = null,
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 129)) },
                    Step = 129,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
        }
        else if (CurrentLevelModel.LevelNumber == 42)
        {
            // Level 42 runs steps 130, 131 and 132.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 130))
            {
                Debug.Log("show 130");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // (8,5), (8,6) and (8,7) lie along first index 8, and (9,6) sits beside (8,6),
                // which is added last. The array must reach first index 9 in this level.
                cell.Add(m_fieldCellsArray[9, 6]);
                cell.Add(m_fieldCellsArray[8, 5]);
                cell.Add(m_fieldCellsArray[8, 7]);
                cell.Add(m_fieldCellsArray[8, 6]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        if (tile is TileGnomes || tile is TileIce)
                            continue;

                        objs.Add(tile.gameObject);
                    }
                }
                // Two index values are passed for four cells.
                List<int> indexes = new List<int>() { 1, 2 };
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 130)) },
                    Step = 130,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 131))
            {
                Debug.Log("show 131");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // Four positions in one line along first index 4, from (4,7) to (4,10). The cell
                // (4,10) is added first and (4,9) last.
                cell.Add(m_fieldCellsArray[4, 10]);
                cell.Add(m_fieldCellsArray[4, 7]);
                cell.Add(m_fieldCellsArray[4, 8]);
                cell.Add(m_fieldCellsArray[4, 9]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        if (tile is TileGnomes || tile is TileIce)
                            continue;

                        objs.Add(tile.gameObject);
                    }
                }
                // Two index values are passed. The erase control is not changed for this step.
                List<int> indexes = new List<int>() { 1, 2};
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 131)) },
                    Step = 131,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 132))
            {
                // Step 132 is text only, with a fresh empty Indexes list.
                Debug.Log("show 132");
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();

                List<int> indexes = new List<int>();
                TutorialData tutorialData = new TutorialData()
                {
                    objects = null,
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 132)) },
                    Step = 132,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
        }
        else if (CurrentLevelModel.LevelNumber == 50)
        {
            // Level 50 runs steps 133, 134 and 135.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 133))
            {
                Debug.Log("show 133");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // (4,5), (4,6) and (4,7) share first index 4, and (3,7) sits beside (4,7), which
                // is added last.
                cell.Add(m_fieldCellsArray[3, 7]);
                cell.Add(m_fieldCellsArray[4, 5]);
                cell.Add(m_fieldCellsArray[4, 6]);
                cell.Add(m_fieldCellsArray[4, 7]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        if (tile is TileGnomes || tile is TileIce)
                            continue;

                        objs.Add(tile.gameObject);
                    }
                }
                // Two index values are passed for four cells.
                List<int> indexes = new List<int>() { 1, 2 };
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 133)) },
                    Step = 133,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 134))
            {
                Debug.Log("show 134");
                List<GameObject> objs = new List<GameObject>();
                List<MatchThreeCell> cell = new List<MatchThreeCell>();
                // (3,9), (3,10) and (3,11) share first index 3, and (4,11) sits beside (3,11).
                // Second index 11 must exist in this level's array.
                cell.Add(m_fieldCellsArray[3, 11]);
                cell.Add(m_fieldCellsArray[3, 9]);
                cell.Add(m_fieldCellsArray[3, 10]);
                cell.Add(m_fieldCellsArray[4, 11]);
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();
                foreach (var c in cell)
                {
                    objs.Add(c.CellModel.ItemOnCell.gameObject);
                    m_potentialMatches.Add(c.CellModel.ItemOnCell);
                }
                foreach (var c in cell)
                {
                    objs.Add(c.gameObject);
                    foreach (var tile in c.CellModel.TilesOnCell)
                    {
                        if (tile is TileGnomes || tile is TileIce)
                            continue;

                        objs.Add(tile.gameObject);
                    }
                }
                // Two index values are passed. No erase call is made before showing.
                List<int> indexes = new List<int>() { 1, 2 };
                TutorialData tutorialData = new TutorialData()
                {
                    objects = objs.ToArray(),
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 134)) },
                    Step = 134,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 135))
            {
                // Step 135 is text only, with null objects and an empty Indexes list.
                Debug.Log("show 135");
                if (m_potentialMatches == null)
                    m_potentialMatches = new List<MatchThreeItem>();
                else
                    m_potentialMatches.Clear();

                List<int> indexes = new List<int>();
                TutorialData tutorialData = new TutorialData()
                {
                    objects = null,
                    Indexes = indexes,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 135)) },
                    Step = 135,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
        }
        else if (CurrentLevelModel.LevelNumber == 69)
        {
        }
    }

}
}
