/*
 * Runs an assembly puzzle. It spawns the puzzle prefab by id, restores from saved game state which
 * tiles were already placed, and checks each released tile against its true position. Every
 * placement is saved under a key built from the set id and the tile's index, and the placed count
 * is then compared to the tile count. When all tiles are in, dragging is turned off, the assembled
 * picture is faded, and after a short wait the minigame is reported complete. Initialize must run
 * before InstantiatePuzzle so the prefab container is ready and the unload, hint and help events
 * are hooked.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using I2.Loc;
using System;
using UnityEngine;

namespace Assets.Scripts.Core.Puzzle
{
    public class AssemblyPuzzle : MonoBehaviour
    {
        private const float SCALENORMAL = 1f;
        /// <summary>
        /// Largest distance, on x and on y separately, in local units at which a released tile
        /// still snaps to its true position.
        /// </summary>
        private const float ERRORFACTOR = 0.3f;

        [SerializeField]
        private PrefabContainer m_puzzlePrefabs;
        [SerializeField]
        private Transform m_puzzleParent;
        /// <summary>
        /// Id of the shown puzzle set; it is part of every saved key.
        /// </summary>
        private string m_currentPuzzlesSetId = string.Empty;
        /// <summary>
        /// Blocks further hints while a hinted tile is still moving.
        /// </summary>
        private bool m_isHintInProgress;
        private AssemblyPuzzleData m_instant;

        private Action m_onPressDown;

        public void Initialize()
        {
            m_puzzlePrefabs.Initialize();
            InitEvents();
        }

        private void InitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadPuzzleEvent += Unload;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnHintButtonClickEvent += OnHintClick;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnHelpButtonClickEvent += OnHelpClick;
        }
        private void UnInitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadPuzzleEvent -= Unload;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnHintButtonClickEvent -= OnHintClick;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnHelpButtonClickEvent -= OnHelpClick;
        }
        public void InstantiatePuzzle(string puzzleId)
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAssemblyPuzzleActive();
            m_currentPuzzlesSetId = puzzleId;
            m_instant = Instantiate(m_puzzlePrefabs[puzzleId], m_puzzleParent).GetComponent<AssemblyPuzzleData>();
            // Initialize
            for (int i = 0; i < m_instant.Tiles.Count; i++)
            {
                m_instant.Tiles[i].gameObject.SetActive(true);
                // A tile with a saved placed key starts placed and fixed, and the others start
                // loose and draggable. IndexOf returns i here unless a tile is listed twice.
                if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.PUZZLE_PLACED + "_" + m_currentPuzzlesSetId + "_" + m_instant.Tiles.IndexOf(m_instant.Tiles[i])))
                    m_instant.Tiles[i].InitializePuzzle(true, false, OnPuzzlePlace);
                else
                    m_instant.Tiles[i].InitializePuzzle(false, true, OnPuzzlePlace);
            }
            // A set restored with every tile placed completes at once.
            CheckComplete();
        }

        private void OnDestroy()
        {
        }
        /// <summary>
        /// Events are unhooked before the object is destroyed, so the shared event holder does not
        /// call a destroyed component.
        /// </summary>
        private void Unload()
        {
            UnInitEvents();
            Destroy(gameObject);
        }


        /// <summary>
        /// Called by a tile on release, and z is ignored. For example, a tile released at (2.2,
        /// 1.0) with true position (2.0, 1.1) is off by 0.2 and 0.1, both under 0.3, so it snaps.
        /// </summary>
        private void OnPuzzlePlace(AssemblyPuzzleItem tile)
        {
            if (Mathf.Abs(tile.transform.localPosition.x - tile.TruePosition.x) < ERRORFACTOR)
            {
                if (Mathf.Abs(tile.transform.localPosition.y - tile.TruePosition.y) < ERRORFACTOR)
                {
                    SetAsPlased(tile);
                    tile.transform.localPosition = tile.TruePosition;

                    // Random.Range with integers excludes the upper bound, so this picks sound 1
                    // or 2.
                    int correctVariant = UnityEngine.Random.Range(1, 3);
                    Singleton<ApplicationContainer>.Instance.AudioController.PlaySound(string.Format("puzzle/Puzzle_paper_correct{0}", correctVariant));
                    return;
                }
            }
            int wrongVariant = UnityEngine.Random.Range(1, 3);
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound(string.Format("puzzle/Puzzle_paper_wrong{0}", wrongVariant));
        }
        /// <summary>
        /// The tile is saved before the completion check, so a tile that finishes the set is
        /// already stored when completion is recorded.
        /// </summary>
        private void SetAsPlased(AssemblyPuzzleItem tile)
        {
            tile.IsPlased = true;
            tile.IsDragable = false;
            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.PUZZLE_PLACED + "_" + m_currentPuzzlesSetId + "_" + m_instant.Tiles.IndexOf(tile).ToString(), 1);
            CheckComplete();
        }

        private void CheckComplete()
        {
            if (PlacedTileCount() >= m_instant.Tiles.Count)
            {
                // Records completion under a chapter key, with the set id as the value.
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.CURRENT_PUZZLE_COMPLETE_CHAPTER + m_currentPuzzlesSetId, m_currentPuzzlesSetId);
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("puzzle/Vitcory");
                AllTilesPlaced();
            }
        }
        private void SetDragable(bool value)
        {
            for (int i = 0; i < m_instant.Tiles.Count; i++)
            {
                m_instant.Tiles[i].IsDragable = value;
            }
        }
        /// <summary>
        /// Dragging is disabled first so no tile moves during the fade. Completion runs only after
        /// the fade's callback and a further 0.5 wait.
        /// </summary>
        private void AllTilesPlaced()
        {
            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(string.Format("{0}_completed",m_currentPuzzlesSetId),1);
            SetDragable(false);
            StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.Fade(m_instant.Assembled, 1, 0.8f,
                () =>
                {
                    StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.WaitFor(0.5f, () =>
                     {
                         CompleteMinigame();
                     }));
                }));
        }

        private void CompleteMinigame()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.UnloadPuzzle();
            Singleton<ApplicationContainer>.Instance.EventHolder.ShowMainHub();
            Singleton<ApplicationContainer>.Instance.StorylineController.CompleteCurrentMinigame(true);
        }

        private int PlacedTileCount()
        {
            int placed = 0;
            foreach (AssemblyPuzzleItem tile in m_instant.Tiles)
            {
                if (tile.IsPlased)
                    placed++;
            }
            return placed;
        }

        /// <summary>
        /// The count is read from the current profile and lowered as a local copy; the new value
        /// reaches the rest of the game only through the two events. A click during a running hint
        /// is ignored silently, while a click with no hints left plays a sound.
        /// </summary>
        private void OnHintClick()
        {
            int hintCount = Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.HintCount;

            if (m_isHintInProgress || hintCount <= 0)
            {
                if (!m_isHintInProgress)
                    Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("no_hint");
                return;
            }

            hintCount--;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetHintCount(hintCount);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeHintCount(hintCount);
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("hint work");

            ApplyHint();
        }

        /// <summary>
        /// Moves the first unplaced tile in list order to its true position; the flag is cleared
        /// when the move ends.
        /// </summary>
        private void ApplyHint()
        {
            foreach (AssemblyPuzzleItem tile in m_instant.Tiles)
            {
                if (!tile.IsPlased)
                {
                    m_isHintInProgress = true;
                    RelocateTile(tile, tile.TruePosition, Vector3.one, () => m_isHintInProgress = false);
                    return;
                }
            }
        }

        /// <summary>
        /// When the move ends at the true position, SetAsPlased places the tile, saves it and
        /// checks for completion, all before onFinish runs.
        /// </summary>
        private void RelocateTile(AssemblyPuzzleItem tile, Vector3 newPosition, Vector3 scale, Action onFinish = null)
        {
            tile.RelocationInProgress = true;
            StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusMove(tile.transform, tile.transform.localPosition,
                newPosition, 0.4f,
                () =>
                {
                    tile.RelocationInProgress = false;
                    if (newPosition == tile.TruePosition)
                        SetAsPlased(tile);

                    onFinish?.Invoke();
                }));
        }

        /// <summary>
        /// The dialog's OK unpauses the game through the event holder.
        /// </summary>
        private void OnHelpClick()
        {
            string messageText = LocalizationManager.GetTranslation("Help/help_assemblyPuzzle");
            Action okClick = () =>
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetGamePaused(false);
            };
            Singleton<ApplicationContainer>.Instance.UIController.ShowMessageDialog(messageText,  okClick);
        }

    }
}
