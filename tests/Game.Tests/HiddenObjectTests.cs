using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.HO;
using Assets.Scripts.System.Application;
using Assets.Scripts.UI.Panel.IngamePanel;
using Assets.Scripts.UI.Window.CreateProfile;
using Assets.Scripts.UI.Window.LevelBegin;
using Assets.Scripts.UI.Window.LevelComplete;
using Assets.Scripts.UI.Window.MessageWindow;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class HiddenObjectTests
    {
        private readonly ITestOutputHelper m_out;
        public HiddenObjectTests(ITestOutputHelper output) { m_out = output; }

        [Fact]
        public void PairsAreFoundUntilTheLevelIsWonAndSaved()
        {
            LevelHO level = Enter(0);
            IngamePanel hud = Game.Shown<IngamePanel>();
            string time = Field<Text>(hud, "m_time").text;
            Game.Frames(40);
            Assert.NotEqual(time, Field<Text>(hud, "m_time").text);

            List<List<HO_Element>> pairs = Groups();
            Assert.Equal(5, pairs.Count);
            Tap(pairs[0][0]);
            Game.Frames(5);
            Assert.Equal(5, Groups().Count);
            Tap(pairs[0][1]);
            Tap(pairs[1][0]);
            Tap(pairs[1][1]);
            Assert.NotNull(Game.Shown<Assets.Scripts.UI.Tools.ComboTips>());
            Assert.Equal("3", Field<Text>(hud, "m_currentMatchesCount").text);
            Assert.True(Game.Until(() => Groups().Count == 3));
            foreach (List<HO_Element> pair in Groups())
                pair.ForEach(Tap);
            Assert.True(Game.Until(() => Game.Shown<LevelComplete>() != null));
            Assert.True(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetScore(0) > 0);
            Assert.True(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount() > 0);
        }

        [Fact]
        public void TriplesMatchOnlyWhenAllThreeAreFound()
        {
            Enter(20);
            List<List<HO_Element>> triples = Groups();
            Assert.Equal(new[] { 3, 3, 3 }, triples.Select(t => t.Count));
            Tap(triples[0][0]);
            Tap(triples[0][1]);
            Game.Frames(30);
            Assert.Equal(3, Groups().Count);
            Tap(triples[0][2]);
            Assert.True(Game.Until(() => Groups().Count == 2));
        }

        [Theory]
        [InlineData(21)]
        [InlineData(23)]
        public void HeapAndHomonymPairsLeaveWhenBothAreFound(int levelIndex)
        {
            Enter(levelIndex);
            List<List<HO_Element>> pairs = Groups();
            Assert.Equal(3, pairs.Count);
            Tap(pairs[1][0]);
            Tap(pairs[0][0]);
            Tap(pairs[0][1]);
            Assert.True(Game.Until(() => Groups().Count == 2));
            Assert.Equal("2", Field<Text>(Game.Shown<IngamePanel>(), "m_currentMatchesCount").text);
        }

        [Fact]
        public void BigAndSmallMatchOnlyAsABigAndASmall()
        {
            Enter(22);
            List<HO_Element> group = Groups()[0];
            Assert.Equal(4, group.Count);
            HO_Element[] small = group.Where(e => e.CurrentType == ElementType.HoElementSmol).ToArray();
            HO_Element[] big = group.Where(e => e.CurrentType == ElementType.HoElementBig).ToArray();
            Tap(small[0]);
            Tap(small[1]);
            Game.Frames(30);
            Assert.Equal(4, Groups()[0].Count);
            Tap(big[0]);
            Assert.True(Game.Until(() => Groups()[0].Count == 2));
            Assert.Equal("3", Field<Text>(Game.Shown<IngamePanel>(), "m_currentMatchesCount").text);
        }

        [Fact]
        public void WhenTheTimeRunsOutTheLevelIsLostAndStartsAgain()
        {
            Enter(20);
            Tap(Groups()[0][0]);
            Assert.True(Game.Until(() => Game.Shown<MessageWindow>() != null, 900));
            IngamePanel hud = Game.Shown<IngamePanel>();
            Assert.Equal("0:00", Field<Text>(hud, "m_time").text);
            Tap(Groups()[0][1]);
            Tap(Groups()[0][2]);
            Game.Frames(30);
            Assert.Equal(3, Groups().Count);

            Game.Shown<MessageWindow>().OnButtonClick();
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() == null));
            Game.Frames(30);
            Assert.Equal("0:19", Field<Text>(hud, "m_time").text);
            Assert.Null(Game.Shown<LevelComplete>());
            Assert.True(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetScore(20) <= 0);
        }

        /// <summary>
        /// A new profile in timed mode with the first avatar (what the difficulty and avatar windows
        /// set), Play as for a returning player, then straight to the level, until its begin window
        /// has closed.
        /// </summary>
        private static LevelHO Enter(int levelIndex)
        {
            Game.Boot();
            Assert.True(Game.Until(() => Game.Shown<CreateProfile>() != null));
            CreateProfile profile = Game.Shown<CreateProfile>();
            profile.OnTextChange("Tester");
            profile.OnButtonOkClick();
            ApplicationContainer.Instance.EventHolder.OnSetMode(1);
            ApplicationContainer.Instance.EventHolder.OnSetAvatarIndex(0);
            ApplicationContainer.Instance.EventHolder.OnPlayButtonClick();
            ApplicationContainer.Instance.EventHolder.OnLevelLoad(levelIndex, null);
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() != null));
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() == null));
            return (LevelHO)ApplicationContainer.Instance.LevelController.CurrentLevel;
        }

        private static void Tap(Component item)
        {
            Engine.Call(item, "OnMouseDown", null);
            Engine.Call(item, "OnMouseUp", null);
        }

        /// <summary>
        /// The items still to find, by group.
        /// </summary>
        private static List<List<HO_Element>> Groups()
        {
            return Object.FindObjectsOfType<HO_Element>().Where(e => e.KeyPair >= 0 && e.CurrentType != ElementType.Cristal && !e.IsMatchItem)
                .GroupBy(e => e.KeyPair).OrderBy(g => g.Key).Select(g => g.ToList()).ToList();
        }

        private static T Field<T>(object target, string name)
        {
            for (System.Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null)
                    return (T)field.GetValue(target);
            }
            throw new System.MissingFieldException(name);
        }
    }
}
