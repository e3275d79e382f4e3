using System;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The debug console (--debug): a line typed into it and entered runs its command, and the
    /// answer is what the console window shows.
    /// </summary>
    public class ConsoleTests : IDisposable
    {
        private string m_shown = string.Empty;
        private readonly ApplicationContainer m_app;

        public ConsoleTests()
        {
            GUI.LabelDrawn += OnLabel;
            m_app = Game.Boot(debug: true);
        }

        public void Dispose()
        {
            GUI.LabelDrawn -= OnLabel;
        }

        private void OnLabel(string text)
        {
            m_shown = text;
        }

        private static void Type(string line)
        {
            Input.Type(line);
            Game.Frames(1);
            Input.Press(KeyCode.Return);
            Game.Frames(1);
            Input.Release(KeyCode.Return);
            Game.Frames(1);
        }

        /// <summary>
        /// Types the line in one frame and presses Return in the next, as the host does; returns
        /// what the console window shows after the line.
        /// </summary>
        private string Enter(string line)
        {
            string before = m_shown;
            Type(line);
            string added = m_shown.StartsWith(before, StringComparison.Ordinal) ? m_shown.Substring(before.Length) : m_shown;
            Assert.StartsWith(line + "\n", added);
            return added.Substring(line.Length + 1);
        }

        [Fact]
        public void ShellCommandsListClearAndQuit()
        {
            string help = Enter("help");
            foreach (string command in new[] { "winlevel", "loadlevel", "addhint", "clr", "exit", "hierarchy", "setstarbuilding", "setvariable", "openquest", "completequest", "setchapternumber", "settutorialstep", "getopenedquest" })
                Assert.Contains("\n" + command + "\n", help);

            Assert.Equal("command not found\n", Enter("nosuchcommand"));
            // The command name is matched in any case.
            Assert.Contains("Registered commands:", Enter("HELP"));

            string roots = Enter("hierarchy 1");
            Assert.Contains("ApplicationContainer\n", roots);
            Assert.Contains("Main Camera\n", roots);
            Assert.DoesNotContain("\t", roots);
            Assert.Equal("Incorrect parameter, it must be positive integer\n", Enter("hierarchy x"));

            Type("clr");
            Assert.Equal("\n", m_shown);

            Assert.Equal("exiting\n", Enter("exit"));
            Assert.True(UnityEngine.Application.IsQuitting);
        }

        [Fact]
        public void ProgressCommandsSetTheSavedState()
        {
            Assert.Equal("Executing SetStarCount Command\n", Enter("setstarbuilding 7"));
            Assert.Equal(7, m_app.DataBaseHolder.LevelDataController.GetStarCount());

            Enter("setchapternumber 3");
            Assert.Equal(2, m_app.DataBaseHolder.LevelDataController.GetCurrentChapter());

            Enter("settutorialstep 2");
            for (int i = 0; i <= 2; i++)
                Assert.True(m_app.DataBaseHolder.GameState.HasKey(m_app.GlobalConst.TUTORIAL_STEP_NUMBER + i));
            Assert.False(m_app.DataBaseHolder.GameState.HasKey(m_app.GlobalConst.TUTORIAL_STEP_NUMBER + 3));

            Assert.Equal("not enough arguments\n", Enter("setstarbuilding"));

            // Saved: a new start of the program reads them back.
            Assert.Equal(7, Game.Restart().DataBaseHolder.LevelDataController.GetStarCount());
        }

        [Fact]
        public void LevelCommandsRaiseTheirEvents()
        {
            List<string> raised = new List<string>();
            m_app.EventHolder.OnWinLevelCommandEvent += () => raised.Add("win");
            m_app.EventHolder.OnWinLevelWithScoreCommandEvent += score => raised.Add("win " + score);
            m_app.EventHolder.OnUnloadLevelEvent += () => raised.Add("unload");
            m_app.EventHolder.OnLevelLoadEvent += (index, id) => raised.Add("load " + index);
            m_app.EventHolder.OnBonuselevelLoadEvent += (index, id, bonus) => raised.Add("bonus " + index + " " + bonus);
            m_app.EventHolder.OnAddHintEvent += count => raised.Add("hint " + count);
            m_app.EventHolder.OnCloseStepTutorialEvent += () => raised.Add("close step");

            Assert.Equal("Executing WinLevel Command\n", Enter("winlevel"));
            Enter("winlevel 250");
            // Levels are typed from 1 and loaded from 0.
            Assert.Equal("loading level: 4\n", Enter("loadlevel 4"));
            Enter("loadlevel 2 3");
            Assert.Equal("adding 3 hints\n", Enter("addhint 3"));
            Enter("closetutorial");
            Assert.Equal(new[] { "win", "win 250", "unload", "load 3", "unload", "bonus 1 2", "hint 3", "close step" }, raised);

            Assert.Equal("not enough arguments\n", Enter("loadlevel"));
            Assert.Equal("not enough arguments\n", Enter("addhint"));
            Assert.Equal(8, raised.Count);
        }

        [Fact]
        public void StoryCommandsReachTheStoryline()
        {
            Assert.Equal("Try to apply...\n", Enter("setvariable clues 3"));
            Assert.Equal(3, m_app.StorylineController.GetVariable("clues"));
            Assert.Equal("Argument error\n", Enter("setvariable clues"));

            Assert.Equal("Try to apply...\n", Enter("openquest q_tools"));
            Assert.Equal("\n\r\t first\n\r\t q_tools\n", Enter("getopenedquest"));
            Assert.Equal("Key not found\n", Enter("openquest nosuchquest"));

            Assert.Equal("Try to apply...\n", Enter("completequest q_tools"));
            Assert.Equal(4, m_app.StorylineController.GetVariable("clues"));
            Assert.Equal("Key not found\n", Enter("completequest nosuchquest"));
            Assert.Equal("Argument error\n", Enter("openquest"));
            Assert.Equal("Argument error\n", Enter("dodialog"));
        }
    }
}
