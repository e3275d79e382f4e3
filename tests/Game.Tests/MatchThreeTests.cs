using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.UI.Panel.IngamePanel;
using Assets.Scripts.UI.Window.CreateProfile;
using Assets.Scripts.UI.Window.LevelBegin;
using Assets.Scripts.UI.Window.LevelComplete;
using Assets.Scripts.UI.Window.MessageWindow;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The match-three level of the data (level 6, MatchThreeMarkup/Levels/6.xml): a 5x5 field
    /// under a row of factories, played by tapping pieces.
    /// </summary>
    public class MatchThreeTests
    {
        private const int Rows = 5;
        private const int Columns = 5;

        private LevelMatchThree m_level;

        // ---- Jobs ----

        [Fact]
        public void SwappingTwoNeighboursIntoALineClearsItRefillsTheFieldAndSpendsAMove()
        {
            Load();
            (MatchThreeCell a, MatchThreeCell b) = FindSwap(t => true);

            Tap(a);
            Tap(b);
            Settle();

            Assert.Equal("19", Hud("m_m3_MovesText"));
            Assert.True(Panel<UnityEngine.UI.Image>("m_proggersLine").fillAmount > 0);
            // The line went, pieces fell and the factories filled the field again, with no line
            // left standing.
            AssertFullWithoutLines();
        }

        [Fact]
        public void ASwapThatMakesNoLineSwapsBackAndSpendsNoMove()
        {
            Load();
            MatchThreeCell a = Field().First(c => IsChip(c) && c.Column < Columns - 1 && IsChip(Cell(c.Row - 1, c.Column + 1))
                && ChipAt(c.Row - 1, c.Column, null, null) != ChipAt(c.Row - 1, c.Column + 1, null, null)
                && !LineThrough(c, c, Cell(c.Row - 1, c.Column + 1)) && !LineThrough(Cell(c.Row - 1, c.Column + 1), c, Cell(c.Row - 1, c.Column + 1)));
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
        public void CollectingEveryTaskWinsAndSavesScoreAndStars()
        {
            Load();
            Assert.Equal("10", Hud("m_m3_TaskOneText"));
            int moves = 0;
            while (Hud("m_m3_TaskOneText") != "0")
            {
                Assert.True(++moves <= 20, "not won in 20 moves");
                (MatchThreeCell a, MatchThreeCell b) = FindSwap(t => t == MatchThreeElementType.M3_Chip_White);
                Tap(a);
                Tap(b);
                Game.Until(() => Hud("m_m3_TaskOneText") == "0" || Settled());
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
                (MatchThreeCell a, MatchThreeCell b) = FindSwap(t => t != MatchThreeElementType.M3_Chip_White);
                Tap(a);
                Tap(b);
                Game.Until(() => Game.Shown<MessageWindow>() != null || Hud("m_m3_MovesText") == (move - 1).ToString() && Settled(), 600);
                System.Console.WriteLine("DBG move " + move + " hud " + Hud("m_m3_MovesText") + " task " + Hud("m_m3_TaskOneText") + " settled " + Settled() + " " + string.Join(" ", Field().Select(c => c.CellModel.CellType.ToString().Substring(5, 2) + (c.IsSwap ? "S" : "") + (c.CellModel.ItemOnCell.m_spriteRenderer.GetComponent<BoxCollider2D>().enabled ? "" : "x"))));
            }
            Assert.NotEqual("0", Hud("m_m3_TaskOneText"));

            Assert.True(Game.Until(() => Game.Shown<MessageWindow>() != null));
            Assert.Equal("common/M3_Lose_level", Panel<UnityEngine.UI.Text>(Game.Shown<MessageWindow>(), "m_message").text);
            Game.Shown<MessageWindow>().OnButtonClick();
            Settle();
            Assert.Equal("20", Hud("m_m3_MovesText"));
            Assert.Equal("10", Hud("m_m3_TaskOneText"));
            AssertFullWithoutLines();
        }

        [Fact]
        public void Probe()
        {
            Load();
            Dump();
        }

        private void Dump()
        {
            for (int r = 0; r <= Rows; r++)
            {
                string line = "";
                for (int c = 0; c < Columns; c++)
                {
                    MatchThreeCell cell = m_level.FieldCellsArray[r, c];
                    MatchThreeItem item = cell.CellModel.ItemOnCell;
                    line += string.Format("{0,-26}", cell.CellModel.CellType.ToString().Replace("Cell_", "") + ":" + (item == null ? "-" : item.CurrentMatchThreeType.ToString().Replace("M3_", "").Replace("Chip_", ""))
                        + "[" + string.Join(",", cell.CellModel.TilesOnCell.Select(t => t.CurrentMatchThreeType.ToString().Replace("M3_", ""))) + "]");
                }
                System.Console.WriteLine(line);
            }
            System.Console.WriteLine();
        }

        // ---- Helpers ----

        /// <summary>
        /// A new profile in the limited-moves mode starts to play (as the difficulty window does),
        /// then the level is loaded as the map's play button loads it.
        /// </summary>
        private void Load(int seed = 1)
        {
            Game.Boot();
            Assert.True(Game.Until(() => Game.Shown<CreateProfile>() != null));
            CreateProfile window = Game.Shown<CreateProfile>();
            window.OnTextChange("Tester");
            window.OnButtonOkClick();
            ApplicationContainer.Instance.EventHolder.OnSetMode(GameMode.Arcade);
            ApplicationContainer.Instance.EventHolder.OnSetAvatarIndex(0);
            ApplicationContainer.Instance.EventHolder.OnFirstPlay();
            ApplicationContainer.Instance.EventHolder.OnShowIngamePanel();
            Game.Frames(5);
            Random.InitState(seed);
            ApplicationContainer.Instance.EventHolder.OnLevelLoad(6, null);
            m_level = Game.Shown<LevelMatchThree>();
            // The loading screen, then the card with the level's goals.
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

        /// <summary>
        /// The chip type on a cell of the field, with two cells' pieces exchanged.
        /// </summary>
        private MatchThreeElementType ChipAt(int row, int column, MatchThreeCell a, MatchThreeCell b)
        {
            if (row < 0 || row >= Rows || column < 0 || column >= Columns)
                return MatchThreeElementType.M3_None;
            MatchThreeCell cell = Cell(row, column);
            cell = cell == a ? b : cell == b ? a : cell;
            return IsChip(cell) ? cell.CellModel.ItemOnCell.CurrentMatchThreeType : MatchThreeElementType.M3_None;
        }

        private bool LineThrough(MatchThreeCell at, MatchThreeCell a, MatchThreeCell b)
        {
            int row = at.Row - 1;
            MatchThreeElementType type = ChipAt(row, at.Column, a, b);
            if (type == MatchThreeElementType.M3_None)
                return false;
            int across = 1, down = 1;
            for (int d = 1; ChipAt(row, at.Column - d, a, b) == type; d++) across++;
            for (int d = 1; ChipAt(row, at.Column + d, a, b) == type; d++) across++;
            for (int d = 1; ChipAt(row - d, at.Column, a, b) == type; d++) down++;
            for (int d = 1; ChipAt(row + d, at.Column, a, b) == type; d++) down++;
            return across >= 3 || down >= 3;
        }

        /// <summary>
        /// Two neighbouring chips whose exchange makes a line, the first line maker of the wanted
        /// type when there is one.
        /// </summary>
        private (MatchThreeCell, MatchThreeCell) FindSwap(System.Func<MatchThreeElementType, bool> wanted)
        {
            List<(MatchThreeCell, MatchThreeCell)> swaps = new List<(MatchThreeCell, MatchThreeCell)>();
            foreach (MatchThreeCell a in Field().Where(IsChip))
            {
                foreach (MatchThreeCell b in new[] { (0, 1), (1, 0) }.Where(d => a.Row - 1 + d.Item1 < Rows && a.Column + d.Item2 < Columns)
                    .Select(d => Cell(a.Row - 1 + d.Item1, a.Column + d.Item2)).Where(IsChip))
                {
                    if (LineThrough(a, a, b) || LineThrough(b, a, b))
                        swaps.Add((a, b));
                }
            }
            return swaps.FirstOrDefault(s => wanted(s.Item1.CellModel.ItemOnCell.CurrentMatchThreeType) && LineThrough(s.Item2, s.Item1, s.Item2)
                || wanted(s.Item2.CellModel.ItemOnCell.CurrentMatchThreeType) && LineThrough(s.Item1, s.Item1, s.Item2)) is var found && found.Item1 != null ? found : swaps.First();
        }

        private void AssertFullWithoutLines()
        {
            foreach (MatchThreeCell cell in Field())
            {
                Assert.Equal(TypeOfCell.Cell_Full, cell.CellModel.CellType);
                Assert.Contains("Chip", cell.CellModel.ItemOnCell.CurrentMatchThreeType.ToString());
                Assert.False(LineThrough(cell, null, null), cell.name + " is in a line");
            }
        }
    }
}
