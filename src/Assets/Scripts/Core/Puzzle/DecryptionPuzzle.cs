/*
 * Runs a decryption minigame made of a sequence of tile puzzles from one prefab set. The player
 * drags tiles into an outlined area, where they snap to a grid and count as placed once they sit
 * near their true position; polygon tests keep tiles inside the outline and apart from each other.
 * When every tile is placed, progress is saved, a press animation plays, and the shared press
 * handler m_onPressDown switches from loading the next task to stamping glyphs and rolling the
 * word onto an eight-slot letter board. Saved keys let a set resume at its first unfinished
 * puzzle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Puzzle
{
    /// <summary>
    /// Initialize must run before InstantiatePuzzle, because it prepares the prefab and glyph
    /// lookups and subscribes the handlers that drive the rest of the flow.
    /// </summary>
    public class DecryptionPuzzle : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Prefab lists keyed by puzzle set id; each set's list gives its puzzles in play order.
        /// </summary>
        [SerializeField]
        private PrefabListContainer m_puzzlePrefabs;

        /// <summary>
        /// Cell size used both to snap dropped tiles and to place glyphs in CreatePerforations.
        /// </summary>
        [SerializeField]
        private float m_gridSize = 0.8f;

        /// <summary>
        /// Z given to every tile that AlignOnGrid snaps.
        /// </summary>
        [SerializeField]
        private float m_tilesZ = -2;

        [SerializeField]
        private Transform m_puzzleParent;

        /// <summary>
        /// Set id used to look up prefabs and to build every saved progress key.
        /// </summary>
        private string m_currentPuzzlesSetId = string.Empty;

        /// <summary>
        /// Starts true, so hints are ignored until the intro animation of a puzzle finishes, and it
        /// is set true again once all tiles are placed.
        /// </summary>
        private bool m_animationInProgress = true;

        /// <summary>
        /// Grid origin offset: it is subtracted before snapping and added back after, and it is
        /// also passed to each tile.
        /// </summary>
        [SerializeField]
        private Vector3 m_gridShift = Vector3.zero;

        /// <summary>
        /// Letter board slots; the code indexes slots 0 to 7, so at least eight entries are needed.
        /// </summary>
        [SerializeField]
        private List<TextMeshPro> m_letters;

        [SerializeField]
        private Animator m_pressAnim;

        /// <summary>
        /// Blocks a second hint while a hinted tile is still moving; it is cleared in the hint's
        /// completion callback.
        /// </summary>
        private bool m_isHintInProgress;

        private const float SCALENORMAL = 1;

        /// <summary>
        /// Length of one letter board tick in seconds.
        /// </summary>
        private const float CHANGE_LETTER_ANIM_DURATION = 0.1f;

        private GeometricAnalysis m_geometricAnalysis = new GeometricAnalysis();

        [SerializeField]
        private SpriteContainer m_glyphAlfabet;

        #endregion

        #region Methods

        public void Initialize()
        {
            m_puzzlePrefabs.Initialize();
            m_glyphAlfabet.Initialize();
            InitEvents();
        }
        
        private void InitEvents()
        {
            // Unload removes these same handlers, so any handler added here must also be removed
            // there, or the shared event holder keeps calling a destroyed object.
            ApplicationContainer.Instance.EventHolder.OnUnloadPuzzleEvent += Unload;
            ApplicationContainer.Instance.EventHolder.OnCryptwriterPressDownAnimationEvent += OnPressDown;
            ApplicationContainer.Instance.EventHolder.OnHintButtonClickEvent += OnHintClick;
            ApplicationContainer.Instance.EventHolder.OnHelpButtonClickEvent += OnHelpClick;
            ApplicationContainer.Instance.EventHolder.OnShowDecryptionPuzzleTutorialEvent += ShowTutorial;
        }
        
        private void UnInitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnUnloadPuzzleEvent -= Unload;
            ApplicationContainer.Instance.EventHolder.OnCryptwriterPressDownAnimationEvent -= OnPressDown;
            ApplicationContainer.Instance.EventHolder.OnHintButtonClickEvent -= OnHintClick;
            ApplicationContainer.Instance.EventHolder.OnHelpButtonClickEvent -= OnHelpClick;
            ApplicationContainer.Instance.EventHolder.OnShowDecryptionPuzzleTutorialEvent -= ShowTutorial;
        }

        public void InstantiatePuzzle(string puzzleId)
        {
            // Finished sub-puzzles are skipped by probing "{set}_{index}_completed" keys from
            // index 0 upward, and the saved word of each one is shown again. For example, if keys
            // exist for indexes 0 and 1, words 0 and 1 are shown and play resumes at index 2. If
            // every index is already done, the minigame completes at once.
            ApplicationContainer.Instance.EventHolder.OnDecryptionPuzzleActive();
            m_currentPuzzlesSetId = puzzleId;
            m_insetIndex = 0;
            while(ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(string.Format("{0}_{1}_completed", m_currentPuzzlesSetId, m_insetIndex)))
            {
                var word = LocalizationManager.GetTranslation("Quest/decrypted_" + ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateStringValue(string.Format("{0}_{1}_word", m_currentPuzzlesSetId, m_insetIndex)));
                ApplicationContainer.Instance.EventHolder.ShowDecryptionWord(word, m_insetIndex);
                m_insetIndex++;
            }
            // Until all tiles of this puzzle are placed, a press loads the current task again.
            m_onPressDown = ChangeTask;
            if(m_insetIndex < m_puzzlePrefabs[puzzleId].Count)
            {
                InstantiatePuzzle(m_currentPuzzlesSetId, m_insetIndex);
            }
            else
            {
                CompleteMinigame();
            }
        }
        
        public void InstantiatePuzzle(string puzzleId, int index)
        {
            // The instance lives until ChangeTask or Unload destroys it, and every other method
            // reads it through m_instant.
            m_instant = Instantiate(m_puzzlePrefabs[puzzleId][index], m_puzzleParent).GetComponent<DecryptionPuzzleData>();
            ApplicationContainer.Instance.AudioController.PlaySound("decryption/Appear_Puzzle");
            // The frame starts fully transparent and fades in after the manuscript lands.
            m_instant.FrameSprite.color = new Color(1,1,1,0);
            for(int i = 0; i < m_instant.Tiles.Count; i++)
            {
                m_instant.Tiles[i].gameObject.SetActive(true);
                m_instant.Tiles[i].InitializePuzzle(false, OnPuzzlePlace, m_gridShift);
                // Each tile is raised 5 units and then slides back down to its start position,
                // which gives the drop-in effect.
                m_instant.Tiles[i].transform.localPosition += Vector3.up * 5;
                RelocateTile(m_instant.Tiles[i], m_instant.Tiles[i].StartPosition, Vector3.one * SCALENORMAL);
            }

            // The manuscript slides from 10 units above down to its place over 1.2 s. Only after
            // that do the frame fade, the "?" letter slots and hint input start.
            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove(m_instant.ManuscryptTransform,
                m_instant.ManuscryptTransform.localPosition + Vector3.up * 10,
                m_instant.ManuscryptTransform.localPosition,
                1.2f,
                ()=> 
                {
                    StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.Fade(m_instant.FrameSprite, 1, 0.4f, ShowTutorial));
                    for(int i = 0; i < 8; i++)
                    {
                        LetterAnim("?", i);
                    }
                    m_animationInProgress = false;
                }));
            // A puzzle whose tiles already count as placed goes straight to the completion
            // sequence.
            CheckComplete();
        }

        private DecryptionPuzzleData m_instant;

        private void OnDestroy()
        {
        }

        private void Unload()
        {
            // Unsubscribing before Destroy stops the event holder from calling this object after
            // it is gone.
            m_pressAnim.StopPlayback();
            UnInitEvents();
            Destroy(gameObject);
        }

        /// <summary>
        /// Called back by a tile after a drop. A valid spot is snapped to the grid and marks the
        /// tile as in the area. The tile counts as placed only if the snapped position is within
        /// 0.1 of TruePosition on both x and y. An invalid drop sends the tile back to its start.
        /// </summary>
        private void OnPuzzlePlace(DecryptionPuzzleItem tile)
        {
            if (CheckPosition(tile, tile.transform.localPosition))
            {
                ApplicationContainer.Instance.AudioController.PlaySound("decryption/DecryptManuscript_tileDown");
                tile.IsInArea = true;
                AlignOnGrid(tile.transform);
                if (Mathf.Abs(tile.transform.localPosition.x - tile.TruePosition.x) < 0.1f)
                {
                    if (Mathf.Abs(tile.transform.localPosition.y - tile.TruePosition.y) < 0.1f)
                    {
                        SetAsPlased(tile);
                    }
                }

                // The first valid drop closes tutorial step 25 and records it, so ShowTutorial
                // moves on to step 26.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 25))
                {
                    ApplicationContainer.Instance.EventHolder.OnCloseStep();

                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 25, 1);
                    ShowTutorial();
                }
            }
            else
            {
                tile.IsInArea = false;
                RelocateTile(tile, tile.StartPosition, Vector3.one * SCALENORMAL);
            }
        }
        
        /// <summary>
        /// ShapePath is in tile-local coordinates. Adding the candidate position moves it into the
        /// same space as AreaPath before the tests. A spot is valid only if every vertex lies
        /// inside the area and the shape overlaps no other settled tile.
        /// </summary>
        private bool CheckPosition(DecryptionPuzzleItem tile, Vector3 position)
        {
            Vector2[] shapeA = tile.ShapePath;
            for(int i = 0; i < shapeA.Length; i++)
            {
                shapeA[i] += new Vector2(position.x, position.y);
            }

            return AllPointsInside(shapeA, m_instant.AreaPath) && CheckIntersection(tile, shapeA);
        }
        
        /// <summary>
        /// Stops at the first vertex that IsInside rejects; an empty shapeA counts as inside.
        /// </summary>
        private bool AllPointsInside(Vector2[] shapeA, Vector2[] shapeB)
        {
            List<Vector2> inside = new List<Vector2>();
            List<Vector2> outside = new List<Vector2>();
            foreach(var point in shapeA)
            {
                if(m_geometricAnalysis.IsInside(point, shapeB))
                {
                    inside.Add(point);
                }
                else
                {
                    outside.Add(point);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True as soon as any vertex of shapeA lies inside shapeB.
        /// </summary>
        private bool ExistsPointInside(Vector2[] shapeA, Vector2[] shapeB)
        {
            for(int i = 0; i < shapeA.Length; i++)
            {
                if(m_geometricAnalysis.IsInside(shapeA[i], shapeB))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the smallest segment distance over all consecutive edges plus the closing edge
        /// from the last point back to the first. For example, for a square path with four points,
        /// four edges are measured.
        /// </summary>
        private float MinDistanceToEdge(Vector2 point, Vector2[] path)
        {
            float result = float.MaxValue;
            float temp = 0;
            for(int i = 0; i < path.Length - 1; i++)
            {
                temp = m_geometricAnalysis.Distance(point, path[i], path[i + 1]);
                if(temp < result)
                {
                    result = temp;
                }
            }
            temp = m_geometricAnalysis.Distance(point, path[path.Length - 1], path[0]);
            if(temp < result)
            {
                result = temp;
            }
            return result;
        }

        /// <summary>
        /// Only tiles that are in the area and not mid-move are obstacles. RelocateTile sets
        /// RelocationInProgress as soon as a move starts, so a tile being sent away stops blocking
        /// others right away.
        /// </summary>
        private bool CheckIntersection(DecryptionPuzzleItem tile, Vector2[] shapeA)
        {
            foreach(DecryptionPuzzleItem item in m_instant.Tiles)
            {
                if(tile != item)
                {
                    if(item.IsInArea && !item.RelocationInProgress)
                    {
                        Vector2[] shapeB = item.ShapePath;
                        for(int i = 0; i < shapeB.Length; i++)
                        {
                            shapeB[i] += new Vector2(item.transform.localPosition.x, item.transform.localPosition.y);
                        }
                        if(IntersectWith(shapeA, shapeB))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// Shapes overlap if a vertex of either lies inside the other, or if any edge between
        /// consecutive vertices of shapeA crosses one of shapeB. The containment test catches one
        /// shape lying fully inside the other, which produces no edge crossing.
        /// </summary>
        private bool IntersectWith(Vector2[] shapeA, Vector2[] shapeB)
        {
            if(ExistsPointInside(shapeA, shapeB) || ExistsPointInside(shapeB, shapeA))
            {
                return true;
            }
            for(int i = 0; i < shapeA.Length - 1; i++)
            {
                for(int j = 0; j < shapeB.Length - 1; j++)
                {
                    if(m_geometricAnalysis.IsCrossed(shapeA[i], shapeA[i + 1], shapeB[j], shapeB[j + 1]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void SetAsPlased(DecryptionPuzzleItem tile)
        {
            tile.IsPlased = true;
            // Saved per tile as PUZZLE_PLACED_{set}_{tile index}, so the key depends on the tile's
            // order in Tiles.
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.PUZZLE_PLACED
                + "_" + m_currentPuzzlesSetId + "_"
                + m_instant.Tiles.IndexOf(tile).ToString(), 1);
            CheckComplete();
        }

        private void CheckComplete()
        {
            // Counts flags rather than calls, so placing the same tile twice does not advance
            // completion.
            if(PlacedTileCount() >= m_instant.Tiles.Count)
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.CURRENT_PUZZLE_COMPLETE_CHAPTER + m_currentPuzzlesSetId, m_currentPuzzlesSetId);
                AllTilesPlaced();
            }
        }

        private void SetDragable(bool value)
        {
            for(int i = 0; i < m_instant.Tiles.Count; i++)
            {
                m_instant.Tiles[i].IsDragable = value;
            }
        }

        private void AllTilesPlaced()
        {
            // This blocks hints, saves the completion and word keys that InstantiatePuzzle reads
            // on re-entry, freezes dragging, and makes the next press stamp the glyphs.
            m_animationInProgress = true;
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format("{0}_{1}_completed", m_currentPuzzlesSetId, m_insetIndex), 1);
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(string.Format("{0}_{1}_word", m_currentPuzzlesSetId, m_insetIndex), m_instant.Word);
            SetDragable(false);
            m_onPressDown = CreatePerforations;
            m_pressAnim.SetTrigger("Play");
            ApplicationContainer.Instance.AudioController.PlaySound("decryption/DecryptManuscript_down");
        }

        private void CompleteMinigame()
        {
            ApplicationContainer.Instance.EventHolder.UnloadPuzzle();
            ApplicationContainer.Instance.EventHolder.ShowMainHub();
            ApplicationContainer.Instance.StorylineController.CompleteCurrentMinigame(true);
        }

        private int PlacedTileCount()
        {
            int result = 0;
            foreach(var tile in m_instant.Tiles)
            {
                if(tile.IsPlased)
                {
                    result++;
                }
            }
            return result;
        }

        private void OnHintClick()
        {
            if(m_animationInProgress)
            {
                return;
            }
            int hintCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.HintCount;
            // A click during a running hint returns silently. With no hints left, it plays
            // "no_hint" instead.
            if (m_isHintInProgress || hintCount <= 0)
            {
                if (!m_isHintInProgress)
                {
                    ApplicationContainer.Instance.AudioController.PlaySound("no_hint");
                }
                return;
            }
            else
            {
                // The decremented count is only sent through the two events; this method does not
                // write it back to the profile.
                hintCount--;
                ApplicationContainer.Instance.EventHolder.OnSetHintCount(hintCount);
                ApplicationContainer.Instance.EventHolder.OnChangeHintCount(hintCount);
                ApplicationContainer.Instance.AudioController.PlaySound("hint work");
            }
            ApplyHint();
        }

        private Action m_onPressDown;

        private int m_insetIndex;
        
        /// <summary>
        /// Runs whichever step m_onPressDown currently holds: ChangeTask before completion,
        /// CreatePerforations after it.
        /// </summary>
        public void OnPressDown()
        {
            if (m_onPressDown != null)
                m_onPressDown();
        }

        /// <summary>
        /// Destroys the current instance first, so only one puzzle instance exists at a time.
        /// </summary>
        private void ChangeTask()
        {
            if(m_instant != null)
                Destroy(m_instant.gameObject);
            InstantiatePuzzle(m_currentPuzzlesSetId, m_insetIndex);
        }
        
        /// <summary>
        /// Each letter's glyph goes at the center of its grid cell: with m_gridSize 0.8, cell (2,1)
        /// gives (1.2, 0.4). The letter board starts at 1.4 s and runs 48 ticks of 0.1 s. At 6 s
        /// the word is shown, and the instance then either slides up 10 units before the next task
        /// or waits 1.5 s and ends the minigame.
        /// </summary>
        private void CreatePerforations()
        {
            for(int i = 0; i < m_instant.letters.Count; i++)
            {
                ConstructPerforation(m_instant.letters[i], new Vector3(
                    m_instant.positions[i].x * m_gridSize - m_gridSize * 0.5f,
                    m_instant.positions[i].y * m_gridSize - m_gridSize * 0.5f,
                    -0.1f));
            }
            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(1.4f, () =>
            {
                StartCoroutine(LetterBoardAnimation(m_instant.letters));
            }));
            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(6f, ()=>
            {
                ApplicationContainer.Instance.EventHolder.ShowDecryptionWord(LocalizationManager.GetTranslation("Quest/decrypted_" + m_instant.Word), m_insetIndex);
                if(m_insetIndex < m_puzzlePrefabs[m_currentPuzzlesSetId].Count - 1)
                {
                    m_insetIndex++;
                    StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove(
                        m_instant.transform,
                        m_instant.transform.localPosition, 
                        m_instant.transform.localPosition + Vector3.up * 10,
                        1.2f,
                        ChangeTask));
                }
                else
                {
                    StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(1.5f, CompleteMinigame));
                }
            }));
        }

        /// <summary>
        /// The sprite is parented under the frame, so it is destroyed together with the puzzle
        /// instance.
        /// </summary>
        private void ConstructPerforation(string letter, Vector2 position)
        {
            var sprite = new GameObject(letter).AddComponent<SpriteRenderer>();
            sprite.sprite = m_glyphAlfabet[letter];
            sprite.transform.SetParent(m_instant.FrameSprite.gameObject.transform);
            sprite.transform.localPosition = position;
        }

        /// <summary>
        /// Runs 48 ticks, j from 1 to 48. On every sixth tick the next slot locks, and the slots
        /// still unlocked show random letters A to Z, since the int Range upper bound of 91 is
        /// exclusive. For the word "KEY", slot 0 locks to K at tick 6, E at 12 and Y at 18, and
        /// slots 3 to 7 lock blank at ticks 24 through 48. Only the first eight letters of a longer
        /// word can appear.
        /// </summary>
        private IEnumerator LetterBoardAnimation(List<string> letterList)
        {
            int stop = 0;
            for (int j = 1+0; j < 7+42; j++)
            {
                if (j % 6 == 0)
                {
                    if(stop < m_instant.letters.Count)
                    {
                        LetterAnim(m_instant.letters[stop], stop);
                    }
                    else
                    {
                        LetterAnim(string.Empty, stop);
                    }
                    stop++;
                }
                for (int i = stop; i < 8; i++)
                {
                    char a = (char)UnityEngine.Random.Range(65, 91);
                    LetterAnim(a.ToString(), i);
                }
                yield return new WaitForSeconds(CHANGE_LETTER_ANIM_DURATION);
            }
        }

        /// <summary>
        /// Flattens the slot's parent to scale (1,0,0) over 0.05 s, swaps the text while it is
        /// flat, then scales it back to one. A sound plays on every call.
        /// </summary>
        private void LetterAnim(string letter, int index)
        {
            ApplicationContainer.Instance.AudioController.PlaySound("decryption/Apper_Code_Phrase");
            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.SinusScale(m_letters[index].transform.parent, Vector3.one, Vector3.right, 0.05f, ()=>
            {
                m_letters[index].text = letter;
                StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.SinusScale(m_letters[index].transform.parent, Vector3.right, Vector3.one, 0.05f, () => { }));
            }));
        }

        /// <summary>
        /// Picks one tile to move to its TruePosition. If every tile in the area is already placed,
        /// a random tile from outside the area is chosen. If exactly one tile is in the area and it
        /// is unplaced, that tile is chosen. Otherwise the first unplaced in-area tile whose target
        /// is free moves there. RelocateTile arrival then marks the chosen tile as placed.
        /// </summary>
        private void ApplyHint()
        {
            m_isHintInProgress = true;
            Action onCompleteHint = ()=> 
            { 
                m_isHintInProgress = false; 
            };

            List<DecryptionPuzzleItem> inArea = new List<DecryptionPuzzleItem>();
            List<DecryptionPuzzleItem> outArea = new List<DecryptionPuzzleItem>();
            foreach(var tile in m_instant.Tiles)
            {
                if(tile.IsInArea)
                    inArea.Add(tile);
                else
                    outArea.Add(tile);
            }
            var plased = inArea.FindAll( x => x.IsPlased);

            if(inArea.Count == plased.Count)
            {
                var element = outArea[UnityEngine.Random.Range(0, outArea.Count - 1)];
                RelocateTile(element, element.TruePosition, Vector3.one, onCompleteHint);
            }
            else if(inArea.Count == 1 && !inArea[0].IsPlased)
            {
                RelocateTile(inArea[0], inArea[0].TruePosition, Vector3.one, onCompleteHint);
            }
            else
            {
                for(int i = 0; i < inArea.Count; i++)
                {
                    if(!inArea[i].IsPlased && CheckPosition(inArea[i], inArea[i].TruePosition))
                    {
                        RelocateTile(inArea[i], inArea[i].TruePosition, Vector3.one, onCompleteHint);
                        return;
                    }
                }
                // Every unplaced target is blocked at this point. Going from the back, each
                // blocked tile is sent to its start; because moving tiles stop counting as
                // obstacles, a later CheckPosition can then succeed.
                for (int i = inArea.Count - 1; i >= 0 ; i--)
                {
                    if(!inArea[i].IsPlased)
                    {
                        if(CheckPosition(inArea[i], inArea[i].TruePosition))
                        {
                            RelocateTile(inArea[i], inArea[i].TruePosition, Vector3.one, onCompleteHint);
                            return;
                        }
                        RelocateTile(inArea[i], inArea[i].StartPosition, Vector3.one * SCALENORMAL);
                        inArea.RemoveAt(i);
                    }
                }
            }
        }
        
        [ContextMenu("Set True Position For Puzzles")]
        private void SetTruePositionInInspector()
        {
            // Works only while a puzzle instance exists, that is, in play mode after
            // InstantiatePuzzle.
            foreach(var item in m_instant.Tiles)
            {
                item.SetTruePositionInInspector();
            }
        }

        private void ShowTutorial()
        {
            // Tutorial steps run in order 24, 25, 26, each shown while its game-state key is
            // missing. Step 24 points at tile index 5, so the puzzle needs at least six tiles.
            // Step 25 puts the arrow below the puzzle, rotated 180 degrees. Step 26 asks for an OK
            // press and removes the arrow.
            if(!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 24))
            {
                Debug.Log("show 24");
                GameObject[] objs = { m_instant.Tiles[5].gameObject };

                string text = LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 24));
                TutorialData tutoData = new TutorialData { objects = objs, Texts = new List<string> { text }, Z = 50, Step = 24, IsArrow = false, IsHidPanel = true };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutoData);
                var arrow = new Assets.Scripts.UI.Tools.NeonTutorialArrow();
                arrow.ArrowIndex = 0;
                arrow.ArrowLayer = "UI";
                arrow.ArrowParent = m_puzzleParent;
                arrow.ArrowPosition = new Vector3(0, 1.2f, 0);
                
                ApplicationContainer.Instance.EventHolder.OnCreateNeonTutorialArrow(arrow);
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 25))
            {
                Debug.Log("show 25");
                string text = LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 25));
                TutorialData tutoData = new TutorialData { Texts = new List<string> { text }, Z = 50, Step = 25, IsArrow = false, IsHidPanel=true };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutoData);
                var arrow = new Assets.Scripts.UI.Tools.NeonTutorialArrow();
                arrow.ArrowIndex = 0;
                arrow.ArrowLayer = "UI";
                arrow.ArrowParent = m_puzzleParent;
                arrow.ArrowPosition = new Vector3(0, -1.2f, 0);
                arrow.ArrowRotation = new Vector3(0, 0, 180);
                ApplicationContainer.Instance.EventHolder.OnCreateNeonTutorialArrow(arrow);
            }
            else if(!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 26))
            {
                Debug.Log("show 26");
                GameObject[] objs = null;

                string text = LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 26));
                TutorialData tutoData = new TutorialData
                {
                    objects = objs,
                    Indexes = null,
                    Texts = new List<string> { text },
                    Z = 50,
                    Step = 26,
                    IsArrow = false,
                    NeedOkBtn = true,
                    IsHidPanel = true
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutoData);


                ApplicationContainer.Instance.EventHolder.OnDestroyNeonTutorialArrow();
            }
        }

        /// <summary>
        /// Snaps relative to m_gridShift. With size 0.8 and zero shift, x 1.3 becomes 1.3 / 0.8 =
        /// 1.625, which rounds to 2 and gives 1.6. Z is forced to m_tilesZ.
        /// </summary>
        private void AlignOnGrid(Transform objTransform)
        {
            var localPos = objTransform.localPosition - m_gridShift;
            var connectgoingLocalPositionX = Mathf.Round(localPos.x / m_gridSize) * m_gridSize + m_gridShift.x;
            var connectgoingLocalPositionY = Mathf.Round(localPos.y / m_gridSize) * m_gridSize + m_gridShift.y;
            objTransform.localPosition = new Vector3(connectgoingLocalPositionX, connectgoingLocalPositionY, m_tilesZ);
        }

        private void RelocateTile(DecryptionPuzzleItem tile, Vector3 newPosition, Vector3 scale, Action onFinish = null)
        {
            // Set before the move starts, so CheckIntersection ignores this tile while it travels.
            tile.RelocationInProgress = true;
            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove(tile.transform, tile.transform.localPosition, newPosition, 0.4f, ()=> 
            {
                tile.RelocationInProgress = false;
                // Arriving exactly at TruePosition, as Vector3 == compares, puts the tile in the
                // area and marks it placed, which can complete the puzzle.
                if(newPosition == tile.TruePosition)
                {
                    tile.IsInArea = true;
                    SetAsPlased(tile);
                }
                if(onFinish != null)
                {
                    onFinish();
                }
            }));
        }

        private void OnHelpClick()
        {
            string message = LocalizationManager.GetTranslation("Help/help_decryptionPuzzle");
            // Closing the help dialog unpauses the game.
            Action onCloseHelp = () =>
            {
                ApplicationContainer.Instance.EventHolder.OnSetGamePaused(false);
            };
            ApplicationContainer.Instance.UIController.ShowMessageDialog(message, onCloseHelp);
        }

        #endregion
    }
}
