using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.UI.Panel.IngamePanel;
using Assets.Scripts.UI.Window.CreateProfile;
using Assets.Scripts.UI.Window.LevelBegin;
using Assets.Scripts.UI.Window.LevelComplete;
using Assets.Scripts.UI.Window.MessageWindow;
using Assets.Scripts.UI.Window.YesNoDialog;
using Assets.Scripts.UI.Panel.MainMenu;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The match-three level of the data (level 6, MatchThreeMarkup/Levels/6.xml): a 7x7 field
    /// under a row of factories, with tiles, a bomb, a rainbow, an anchor and a portal, played by
    /// tapping pieces.
    /// </summary>
    public class MatchThreeTests
    {
        private const int Rows = 7;
        private const int Columns = 7;

        private LevelMatchThree m_level;

        // ---- Jobs ----

        [Fact]
        public void SwappingTwoNeighboursIntoALineClearsItRefillsTheFieldAndSpendsAMove()
        {
            Load();
            (MatchThreeCell a, MatchThreeCell b) = FindSwap();

            Tap(a);
            Tap(b);
            Settle();

            Assert.Equal("19", Hud("m_m3_MovesText"));
            Assert.True(Panel<UnityEngine.UI.Image>("m_proggersLine").fillAmount > 0);
            // The line went, pieces fell and the factories filled the field again, with no line
            // left standing.
            AssertSettledWithoutLines();
        }

        [Fact]
        public void ASwapThatMakesNoLineSwapsBackAndSpendsNoMove()
        {
            Load();
            MatchThreeCell a = Field().First(c => IsChip(c) && c.Column < Columns - 1 && IsChip(Cell(c.Row - 1, c.Column + 1))
                && ChipAt(c.Row - 1, c.Column, null, null) != ChipAt(c.Row - 1, c.Column + 1, null, null)
                && LineThrough(c, c, Cell(c.Row - 1, c.Column + 1)).Count == 0 && LineThrough(Cell(c.Row - 1, c.Column + 1), c, Cell(c.Row - 1, c.Column + 1)).Count == 0);
            MatchThreeCell b = Cell(a.Row - 1, a.Column + 1);
            MatchThreeItem pieceA = a.CellModel.ItemOnCell, pieceB = b.CellModel.ItemOnCell;

            Tap(a);
            Tap(b);
            Game.Frames(3);
            Assert.True(a.IsSwap);
            Settle();

            Assert.Same(pieceA, a.CellModel.ItemOnCell);
            Assert.Same(pieceB, b.CellModel.ItemOnCell);
            Assert.Equal(a.transform.position.x, pieceA.transform.position.x, 3);
            Assert.Equal(b.transform.position.x, pieceB.transform.position.x, 3);
            Assert.Equal("20", Hud("m_m3_MovesText"));
        }

        [Fact]
        public void DraggingAPieceOntoItsNeighbourSwapsThem()
        {
            Load();
            (MatchThreeCell a, MatchThreeCell b) = FindSwap();

            Engine.Call(a.CellModel.ItemOnCell, "OnMouseDown", null);
            Engine.Call(b.CellModel.ItemOnCell, "OnMouseEnter", null);
            Engine.Call(b.CellModel.ItemOnCell, "OnMouseUp", null);
            Settle();

            Assert.Equal("19", Hud("m_m3_MovesText"));
            AssertSettledWithoutLines();
        }

        [Fact]
        public void CollectingEveryTaskWinsAndSavesScoreAndStars()
        {
            Load();
            Assert.Equal("10", Hud("m_m3_TaskOneText"));
            Assert.Equal("3", Hud("m_m3_TaskTwoText"));
            // The bomb first: it takes the grass beside it.
            Tap(Cell(6, 2));
            Tap(Cell(6, 2));
            Settle();
            int moves = 1;
            while (Hud("m_m3_TaskOneText") != "0" || Hud("m_m3_TaskTwoText") != "0")
            {
                Assert.True(++moves <= 20, "not won in 20 moves");
                // Lines over grass first, then white lines, while each task is open; the hammer
                // for grass that no line reaches.
                System.Func<(MatchThreeCell cell, MatchThreeElementType chip), int> value = p =>
                    (HasTile(p.cell, MatchThreeElementType.M3_Grass_1) && Hud("m_m3_TaskTwoText") != "0" ? 10 : 0)
                    + (p.chip == MatchThreeElementType.M3_Chip_White && Hud("m_m3_TaskOneText") != "0" ? 1 : 0);
                MatchThreeCell grass = Field().FirstOrDefault(c => HasTile(c, MatchThreeElementType.M3_Grass_1));
                if (Hud("m_m3_TaskOneText") == "0" && grass != null && Swaps().All(s => s.line.Sum(value) < 10))
                {
                    moves--;
                    Game.Shown<IngamePanel>().OnEraseButtonClick();
                    Engine.Call(grass.CellModel.TilesOnCell.First(t => t.CurrentMatchThreeType == MatchThreeElementType.M3_Grass_1), "OnMouseDown", null);
                    Game.Until(() => !HasTile(grass, MatchThreeElementType.M3_Grass_1), 90);
                }
                else
                {
                    (MatchThreeCell a, MatchThreeCell b) = FindSwap(value);
                    Tap(a);
                    Tap(b);
                }
                Game.Until(() => Hud("m_m3_TaskOneText") == "0" && Hud("m_m3_TaskTwoText") == "0" || Settled());
            }

            Assert.True(Game.Until(() => Game.Shown<LevelComplete>() != null));
            Game.Frames(300);

            // Saved under the level's number, with the count of completed levels and the stars.
            Game.Restart();
            LevelDataController progress = ApplicationContainer.Instance.DataBaseHolder.LevelDataController;
            Assert.Equal(1, progress.GetLevelCountComplete());
            Assert.True(ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateFloatValue(
                ProgresType.HiddenObject + "_" + ApplicationContainer.Instance.GlobalConst.LEVEL_SCORE + "_6") > 0);
            Assert.InRange(progress.GetStarCount(), 1, 3);
        }

        [Fact]
        public void RunningOutOfMovesLosesAndTheLevelStartsAgain()
        {
            Load();
            for (int move = 20; move > 0; move--)
            {
                Assert.Null(Game.Shown<MessageWindow>());
                // Lines away from the tasks.
                (MatchThreeCell a, MatchThreeCell b) = FindSwap(p =>
                    -(HasTile(p.cell, MatchThreeElementType.M3_Grass_1) ? 10 : 0) - (p.chip == MatchThreeElementType.M3_Chip_White ? 1 : 0));
                Tap(a);
                Tap(b);
                Game.Until(() => Game.Shown<MessageWindow>() != null || Hud("m_m3_MovesText") == (move - 1).ToString() && Settled(), 900);
            }
            Assert.False(Hud("m_m3_TaskOneText") == "0" && Hud("m_m3_TaskTwoText") == "0");

            Assert.True(Game.Until(() => Game.Shown<MessageWindow>() != null));
            Assert.Equal(I2.Loc.LocalizationManager.GetTranslation("common/M3_Lose_level"), Panel<UnityEngine.UI.Text>(Game.Shown<MessageWindow>(), "m_message").text);
            Game.Shown<MessageWindow>().OnButtonClick();
            PastTheIntro();
            Assert.Equal("20", Hud("m_m3_MovesText"));
            Assert.Equal("10", Hud("m_m3_TaskOneText"));
            Assert.Equal("3", Hud("m_m3_TaskTwoText"));
            AssertSettledWithoutLines();
        }

        [Fact]
        public void ABombTappedTwiceBlowsUpItsSquareAndTheTilesInItReact()
        {
            Load();
            MatchThreeCell bomb = Cell(6, 2);
            Assert.Equal(MatchThreeElementType.M3_Bomb_1, bomb.CellModel.ItemOnCell.CurrentMatchThreeType);

            Tap(bomb);
            Tap(bomb);
            Settle();

            Assert.Equal("19", Hud("m_m3_MovesText"));
            Assert.Null(bomb.CellModel.BombOnCell);
            Assert.DoesNotContain(Field(), c => c.CellModel.ItemOnCell != null && c.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Bomb"));
            // The 3x3 mask (bombExplosion.xml): the carton box opens, the ice breaks, the grass
            // goes and counts; the grass two cells away stays. Bombs leave the anchor: it falls
            // onto the getter under it, which collects it.
            Assert.False(HasTile(Cell(5, 3), MatchThreeElementType.M3_Carton_Box_1));
            Assert.Equal(TypeOfCell.Cell_Full, Cell(5, 3).CellModel.CellType);
            Assert.False(HasTile(Cell(6, 3), MatchThreeElementType.M3_Ice_1));
            Assert.Equal("2", Hud("m_m3_TaskTwoText"));
            Assert.True(HasTile(Cell(4, 4), MatchThreeElementType.M3_Grass_1));
            Assert.DoesNotContain(Field(), c => c.CellModel.ItemOnCell?.CurrentMatchThreeType == MatchThreeElementType.M3_Anchor);
            // With the ice and the grass gone, the darkness and the slime spread at the move's end.
            Assert.True(HasTile(Cell(6, 3), MatchThreeElementType.M3_Darkness));
            Assert.True(HasTile(Cell(6, 1), MatchThreeElementType.M3_Slim));
            // The cells under the gap (fed by the portal above it) are full again, and the gap
            // itself stays out of play.
            Assert.Equal(TypeOfCell.Cell_Full, Cell(5, 2).CellModel.CellType);
            Assert.Equal(TypeOfCell.Cell_Absent, Cell(4, 2).CellModel.CellType);
        }

        [Fact]
        public void ARainbowSwappedWithAChipClearsEveryChipOfItsColour()
        {
            Load();
            MatchThreeCell rainbow = Cell(4, 3), chip = Cell(3, 3);
            Assert.Equal(MatchThreeElementType.M3_Rainbow, rainbow.CellModel.ItemOnCell.CurrentMatchThreeType);
            MatchThreeElementType colour = chip.CellModel.ItemOnCell.CurrentMatchThreeType;
            List<MatchThreeItem> pieces = Field().Where(c => c.CellModel.CellType != TypeOfCell.Cell_Virtual_Hold && c.CellModel.ItemOnCell?.CurrentMatchThreeType == colour)
                .Select(c => c.CellModel.ItemOnCell).ToList();

            Tap(rainbow);
            Tap(chip);
            // Each piece of that colour is hit by a comet, which clears it as its clip fires.
            Assert.True(Game.Until(() => pieces.All(p => p.CurrentMatchThreeType != colour || p.MorphingRenderer.offset == new Vector2(-1, -1)), 300));
            Settle();

            Assert.Equal("19", Hud("m_m3_MovesText"));
            Assert.DoesNotContain(Field(), c => c.CellModel.ItemOnCell?.CurrentMatchThreeType == MatchThreeElementType.M3_Rainbow);
            if (colour == MatchThreeElementType.M3_Chip_White)
                Assert.True(int.Parse(Hud("m_m3_TaskOneText")) <= System.Math.Max(0, 10 - pieces.Count));
            AssertSettledWithoutLines();
        }

        [Fact]
        public void ALineOverTheCloudsSpreadsThemOverTheLine()
        {
            Load();
            // The data puts white at (3,0), (3,1) under the clouds and (2,2).
            Assert.True(HasTile(Cell(3, 1), MatchThreeElementType.M3_Clouds));
            Assert.False(HasTile(Cell(3, 0), MatchThreeElementType.M3_Clouds));

            Tap(Cell(2, 2));
            Tap(Cell(3, 2));
            Settle();

            Assert.True(HasTile(Cell(3, 0), MatchThreeElementType.M3_Clouds));
            Assert.Equal("19", Hud("m_m3_MovesText"));
            Assert.True(int.Parse(Hud("m_m3_TaskOneText")) <= 7);
        }

        [Fact]
        public void TheHammerClearsTheTappedPieceOrTile()
        {
            Load();
            Assert.Equal("5", Hud("m_eraseCount"));

            // The eraser on a plain piece: it goes and a new one falls in.
            Game.Shown<IngamePanel>().OnEraseButtonClick();
            MatchThreeCell plain = Cell(1, 5);
            MatchThreeItem piece = plain.CellModel.ItemOnCell;
            Assert.True(piece.IsReadyForErase);
            Tap(plain);
            Assert.True(Game.Until(() => piece.MorphingRenderer.offset == new Vector2(-1, -1), 90));
            Settle();
            Assert.Equal("4", Hud("m_eraseCount"));
            Assert.Equal("20", Hud("m_m3_MovesText"));
            Assert.False(piece.IsReadyForErase);

            // The eraser on the grass over the anchor getter: the grass goes and counts, and the
            // anchor above falls onto the getter, which collects it.
            Game.Shown<IngamePanel>().OnEraseButtonClick();
            Engine.Call(Cell(6, 1).CellModel.TilesOnCell.Single(t => t.CurrentMatchThreeType == MatchThreeElementType.M3_Grass_1), "OnMouseDown", null);
            Assert.True(Game.Until(() => !HasTile(Cell(6, 1), MatchThreeElementType.M3_Grass_1), 90));
            Settle();
            Assert.Equal("2", Hud("m_m3_TaskTwoText"));
            Assert.Equal("3", Hud("m_eraseCount"));
            Assert.DoesNotContain(Field(), c => c.CellModel.ItemOnCell?.CurrentMatchThreeType == MatchThreeElementType.M3_Anchor);

            // On the box: it opens and a piece falls into its cell. On the chain: it breaks and
            // the piece it held stays, free. On the grass under the gnome: the gnome flies off.
            MatchThreeItem chained = Cell(5, 0).CellModel.ItemOnCell;
            TileGnomes gnome = (TileGnomes)Cell(4, 1).CellModel.TilesOnCell.Single(t => t.CurrentMatchThreeType == MatchThreeElementType.M3_Gnome);
            foreach ((MatchThreeCell cell, MatchThreeElementType tile) in new[] { (Cell(5, 4), MatchThreeElementType.M3_Box_1),
                (Cell(5, 0), MatchThreeElementType.M3_Chain_1), (Cell(4, 1), MatchThreeElementType.M3_Grass_1) })
            {
                Game.Shown<IngamePanel>().OnEraseButtonClick();
                Engine.Call(cell.CellModel.TilesOnCell.Single(t => t.CurrentMatchThreeType == tile), "OnMouseDown", null);
                Assert.True(Game.Until(() => !HasTile(cell, tile), 90));
                Settle();
            }
            Assert.Equal(TypeOfCell.Cell_Full, Cell(5, 4).CellModel.CellType);
            Assert.Same(chained, Cell(5, 0).CellModel.ItemOnCell);
            Assert.Equal(ItemHoldType.Item_Can_Move_Diagonal, chained.ItemHoldType);
            Assert.Equal("1", Hud("m_m3_TaskTwoText"));
            Assert.True(Game.Until(() => gnome == null, 150));
            Assert.Equal("0", Hud("m_eraseCount"));
        }

        [Fact]
        public void TheHintShowsAPossibleMove()
        {
            Load();
            // After ten idle seconds the pieces of a possible line grow and the piece to move
            // leans toward the neighbour it should swap with.
            Assert.True(Game.Until(() => Field().Any(c => c.CellModel.ItemOnCell != null && c.CellModel.ItemOnCell.transform.localScale.x > 0.8f), 15 * 30));
            MatchThreeCell moved = null;
            Vector3 lean = Vector3.zero;
            Assert.True(Game.Until(() =>
            {
                moved = Field().FirstOrDefault(c => IsChip(c) && (c.CellModel.ItemOnCell.transform.localPosition - c.transform.localPosition - new Vector3(0, 0, -3)).magnitude > 0.05f);
                lean = moved == null ? Vector3.zero : moved.CellModel.ItemOnCell.transform.localPosition - moved.transform.localPosition;
                return moved != null;
            }, 60));
            MatchThreeCell towards = Mathf.Abs(lean.x) > Mathf.Abs(lean.y)
                ? Cell(moved.Row - 1, moved.Column + (lean.x > 0 ? 1 : -1))
                : Cell(moved.Row - 1 + (lean.y > 0 ? -1 : 1), moved.Column);

            Assert.NotEmpty(LineThrough(towards, moved, towards));
            Tap(moved);
            Tap(towards);
            Settle();
            Assert.Equal("19", Hud("m_m3_MovesText"));
        }

        [Fact]
        public void RestartingBuildsTheLevelAgainFromItsData()
        {
            Load();
            Tap(Cell(6, 2));
            Tap(Cell(6, 2));
            Settle();
            Assert.Equal("19", Hud("m_m3_MovesText"));

            Game.Shown<IngamePanel>().OnReloadButtonClick();
            Game.Shown<YesNoDialog>().OnYesButtonClick();
            PastTheIntro();

            Assert.Same(m_level, Game.Shown<LevelMatchThree>());
            Assert.Equal("20", Hud("m_m3_MovesText"));
            Assert.Equal("10", Hud("m_m3_TaskOneText"));
            Assert.Equal("3", Hud("m_m3_TaskTwoText"));
            Assert.Equal(MatchThreeElementType.M3_Bomb_1, Cell(6, 2).CellModel.ItemOnCell.CurrentMatchThreeType);
            Assert.True(HasTile(Cell(5, 3), MatchThreeElementType.M3_Carton_Box_1));
            Assert.True(HasTile(Cell(6, 1), MatchThreeElementType.M3_Grass_1));
            Assert.Single(Object.FindObjectsOfType<MatchThreeCell>().Where(c => c.Row == 7 && c.Column == 2));
            AssertSettledWithoutLines();
            (MatchThreeCell a, MatchThreeCell b) = FindSwap();
            Tap(a);
            Tap(b);
            Settle();
            Assert.Equal("19", Hud("m_m3_MovesText"));
        }

        [Fact]
        public void LeavingForTheMainMenuUnloadsTheLevelAndItLoadsAgain()
        {
            Load();
            Game.Shown<IngamePanel>().OnMainMenuButtonClick();
            Game.Frames(5);
            Assert.Null(Game.Shown<LevelMatchThree>());
            Assert.Empty(Object.FindObjectsOfType<MatchThreeItem>());
            Assert.NotNull(Game.Shown<MainMenu>());

            // Play again (the main menu's first play) and the same level.
            ApplicationContainer.Instance.EventHolder.OnFirstPlay();
            ApplicationContainer.Instance.EventHolder.OnShowIngamePanel();
            StartLevel();
            (MatchThreeCell a, MatchThreeCell b) = FindSwap();
            Tap(a);
            Tap(b);
            Settle();
            Assert.Equal("19", Hud("m_m3_MovesText"));
            AssertSettledWithoutLines();
        }

        [Fact]
        public void ALineOfFourOrMoreLeavesABomb()
        {
            Load(2);
            var swap = Swaps().First(x => x.line.Count >= 4);
            int bombs = Field().Count(c => c.CellModel.BombOnCell != null);

            Tap(swap.a);
            Tap(swap.b);
            Settle();

            Assert.True(Field().Count(c => c.CellModel.BombOnCell != null) > bombs);
            Assert.Contains(Field(), c => c.CellModel.BombOnCell != null && c.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().StartsWith("M3_Bomb_") && c != Cell(6, 2));
        }

        [Fact]
        public void AWinWithMovesLeftButNoFreeChipLeftStillEndsTheLevel()
        {
            // Level 6 with darkness over every cell, an anchor in the last cell and one darkness
            // to clear: no chip is ever free to become a bomb for the moves left.
            Play();
            MatchThreeMarckUpModel level = Markup();
            for (int row = 1; row <= Rows; row++)
                for (int column = 0; column < Columns; column++)
                    if (level.CellsMarkup[row, column] == 2)
                        level.TilesOnCellMarkup[row, column] = ":" + (int)MatchThreeElementType.M3_Darkness;
            level.ItemsMarkup[Rows, Columns - 1] = (int)MatchThreeElementType.M3_Anchor;
            level.TaskOneType = (int)MatchThreeElementType.M3_Darkness;
            level.TaskOneCount = 1;
            level.TaskTwoCount = 0;
            ApplicationContainer.Instance.EventHolder.OnLevelLoad(6, null);
            m_level = Game.Shown<LevelMatchThree>();
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() != null));
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() == null));

            // The hammer on the anchor's darkness wins with all 20 moves left.
            Game.Shown<IngamePanel>().OnEraseButtonClick();
            Engine.Call(Cell(Rows - 1, Columns - 1).CellModel.TilesOnCell.Single(t => t.CurrentMatchThreeType == MatchThreeElementType.M3_Darkness), "OnMouseDown", null);
            Assert.True(Game.Until(() => Hud("m_m3_TaskOneText") == "0", 90));
            Assert.Equal("20", Hud("m_m3_MovesText"));
            Assert.True(Game.Until(() => Game.Shown<LevelComplete>() != null, 900));
        }

        [Fact]
        public void ALevelOfOneColourIsStillBuilt()
        {
            // Every colour re-rolled for a piece that makes a line makes it again; the build must
            // end all the same (a hang fails the wait).
            bool built = System.Threading.Tasks.Task.Run(() =>
            {
                Play();
                Markup().LevelColors = new List<int> { (int)MatchThreeElementType.M3_Chip_White };
                ApplicationContainer.Instance.EventHolder.OnLevelLoad(6, null);
                Assert.True(Game.Until(() => Game.Shown<LevelBegin>() != null));
            }).Wait(System.TimeSpan.FromSeconds(60));
            Assert.True(built, "the level's build hung");
        }

        // ---- Helpers ----

        /// <summary>
        /// A new profile in the limited-moves mode starts to play (as the difficulty window does),
        /// then the level is loaded as the map's play button loads it.
        /// </summary>
        private void Load(int seed = 1)
        {
            Play(seed);
            StartLevel();
        }

        /// <summary>
        /// A new profile in the limited-moves mode starts to play, as the difficulty window does.
        /// </summary>
        private static void Play(int seed = 1)
        {
            Game.NewProfile();
            ApplicationContainer.Instance.EventHolder.OnSetMode(GameMode.Arcade);
            ApplicationContainer.Instance.EventHolder.OnSetAvatarIndex(0);
            ApplicationContainer.Instance.EventHolder.OnFirstPlay();
            ApplicationContainer.Instance.EventHolder.OnShowIngamePanel();
            Game.Frames(5);
            Random.InitState(seed);
        }

        /// <summary>
        /// Level 6's markup as read from its file; the level is built from it when it loads.
        /// </summary>
        private static MatchThreeMarckUpModel Markup()
        {
            return ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(6, null, ProgresType.HiddenObject).ModelForMatchTree;
        }

        /// <summary>
        /// The level as the map's play button loads it.
        /// </summary>
        private void StartLevel()
        {
            ApplicationContainer.Instance.EventHolder.OnLevelLoad(6, null);
            m_level = Game.Shown<LevelMatchThree>();
            PastTheIntro();
        }

        /// <summary>
        /// Runs frames past the loading screen and the card with the level's goals.
        /// </summary>
        private void PastTheIntro()
        {
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() != null));
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() == null));
            Settle();
        }

        /// <summary>
        /// The cell at a row and column of the level's markup (row 0 is the first row under the
        /// factories).
        /// </summary>
        private MatchThreeCell Cell(int row, int column)
        {
            return m_level.FieldCellsArray[row + 1, column];
        }

        private IEnumerable<MatchThreeCell> Field()
        {
            for (int row = 0; row < Rows; row++)
                for (int column = 0; column < Columns; column++)
                    yield return Cell(row, column);
        }

        /// <summary>
        /// A tap on the piece standing on the cell.
        /// </summary>
        private static void Tap(MatchThreeCell cell)
        {
            Engine.Call(cell.CellModel.ItemOnCell, "OnMouseDown", null);
            Engine.Call(cell.CellModel.ItemOnCell, "OnMouseUp", null);
        }

        /// <summary>
        /// Runs frames until nothing moves and the pieces take taps again.
        /// </summary>
        private void Settle()
        {
            int frames = 0;
            Assert.True(Game.Until(() => ++frames > 10 && Settled(), 1800));
        }

        private bool Settled()
        {
            return Field().All(c => c.CellModel.CellType != TypeOfCell.Cell_In_Action && c.CellModel.CellType != TypeOfCell.Cell_Emty && !c.IsSwap
                && (c.CellModel.ItemOnCell == null || c.CellModel.ItemOnCell.m_spriteRenderer.GetComponent<BoxCollider2D>().enabled));
        }

        private static T Panel<T>(string field)
        {
            return Panel<T>(Game.Shown<IngamePanel>(), field);
        }

        private static T Panel<T>(object panel, string field)
        {
            return (T)panel.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
        }

        private static string Hud(string field)
        {
            return Panel<UnityEngine.UI.Text>(field).text;
        }

        private static bool IsChip(MatchThreeCell cell)
        {
            return cell.CellModel.ItemOnCell != null && cell.CellModel.CellType == TypeOfCell.Cell_Full
                && cell.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Chip");
        }

        private static bool HasTile(MatchThreeCell cell, MatchThreeElementType tile)
        {
            return cell.CellModel.TilesOnCell.Any(t => t.CurrentMatchThreeType == tile);
        }

        /// <summary>
        /// The chip type that lines count on a cell of the field, with two cells' pieces exchanged:
        /// held cells (chains, boxes) still make lines with their chip's colour.
        /// </summary>
        private MatchThreeElementType ChipAt(int row, int column, MatchThreeCell a, MatchThreeCell b)
        {
            if (row < 0 || row >= Rows || column < 0 || column >= Columns)
                return MatchThreeElementType.M3_None;
            MatchThreeCell cell = Cell(row, column);
            cell = cell == a ? b : cell == b ? a : cell;
            bool lines = IsChip(cell) || cell.CellModel.CellType == TypeOfCell.Cell_Virtual_Hold_Matching
                && cell.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Chip");
            return lines ? cell.CellModel.ItemOnCell.CurrentMatchThreeType : MatchThreeElementType.M3_None;
        }

        /// <summary>
        /// The cells of the lines of three or more through a cell, with two cells' pieces
        /// exchanged.
        /// </summary>
        private List<MatchThreeCell> LineThrough(MatchThreeCell at, MatchThreeCell a = null, MatchThreeCell b = null)
        {
            List<MatchThreeCell> line = new List<MatchThreeCell>();
            int row = at.Row - 1;
            MatchThreeElementType type = ChipAt(row, at.Column, a, b);
            if (type == MatchThreeElementType.M3_None)
                return line;
            foreach ((int dr, int dc) in new[] { (0, 1), (1, 0) })
            {
                List<MatchThreeCell> run = new List<MatchThreeCell> { at };
                for (int d = 1; ChipAt(row - d * dr, at.Column - d * dc, a, b) == type; d++)
                    run.Add(Cell(row - d * dr, at.Column - d * dc));
                for (int d = 1; ChipAt(row + d * dr, at.Column + d * dc, a, b) == type; d++)
                    run.Add(Cell(row + d * dr, at.Column + d * dc));
                if (run.Count >= 3)
                    line.AddRange(run);
            }
            return line;
        }

        /// <summary>
        /// Exchanges of two neighbouring chips that make a line, with the line's cells and the
        /// chip each gets.
        /// </summary>
        private List<(MatchThreeCell a, MatchThreeCell b, List<(MatchThreeCell cell, MatchThreeElementType chip)> line)> Swaps()
        {
            var swaps = new List<(MatchThreeCell, MatchThreeCell, List<(MatchThreeCell, MatchThreeElementType)>)>();
            foreach (MatchThreeCell a in Field().Where(IsChip))
            {
                foreach (MatchThreeCell b in new[] { (0, 1), (1, 0) }.Where(d => a.Row - 1 + d.Item1 < Rows && a.Column + d.Item2 < Columns)
                    .Select(d => Cell(a.Row - 1 + d.Item1, a.Column + d.Item2)).Where(IsChip))
                {
                    var line = LineThrough(a, a, b).Union(LineThrough(b, a, b)).Select(c => (c, ChipAt(c.Row - 1, c.Column, a, b))).ToList();
                    if (line.Count > 0)
                        swaps.Add((a, b, line));
                }
            }
            return swaps;
        }

        /// <summary>
        /// The exchange that makes a line, the most valued first.
        /// </summary>
        private (MatchThreeCell, MatchThreeCell) FindSwap(System.Func<(MatchThreeCell cell, MatchThreeElementType chip), int> value = null)
        {
            var swaps = Swaps();
            Assert.NotEmpty(swaps);
            var best = swaps.OrderByDescending(s => value == null ? 0 : s.line.Sum(value)).First();
            return (best.a, best.b);
        }

        private void AssertSettledWithoutLines()
        {
            foreach (MatchThreeCell cell in Field())
            {
                Assert.NotEqual(TypeOfCell.Cell_Emty, cell.CellModel.CellType);
                Assert.NotEqual(TypeOfCell.Cell_In_Action, cell.CellModel.CellType);
                Assert.True(cell.CellModel.CellType == TypeOfCell.Cell_Absent || cell.CellModel.ItemOnCell.CurrentMatchThreeType != MatchThreeElementType.M3_Emty_Item, cell.name);
                Assert.Empty(LineThrough(cell));
            }
        }
    }
}
