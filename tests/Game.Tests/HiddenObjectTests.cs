/*
 * Plays hidden-object levels of several kinds through the game's own boot, events and panel. Enter
 * creates a profile on a new data directory, sets timed mode and the first avatar, loads a level
 * by index and waits until its begin window has come and gone. Tap sends an item OnMouseDown and
 * OnMouseUp in one call, and Groups rereads from the scene the items still to find. The checks
 * read the panel's private fields through Game.Field, the win through OnLevelCompleteEvent and the
 * running score through OnAddScoreEvent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.HO;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using Assets.Scripts.UI.Panel.IngamePanel;
using Assets.Scripts.UI.Window.CreateProfile;
using Assets.Scripts.UI.Window.LevelBegin;
using Assets.Scripts.UI.Window.LevelComplete;
using Assets.Scripts.UI.Window.MessageWindow;
using Assets.Scripts.UI.Window.YesNoDialog;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The hidden-object level in each of its modes, played as a player plays it: taps on the items
    /// (the Unity mouse messages they receive), the panel's buttons, frames.
    /// </summary>
    public class HiddenObjectTests
    {
        [Fact]
        public void PairsAreFoundUntilTheLevelIsWonAndSaved()
        {
            Enter(0);
            // Hooked before play, so the win's data is copied in when it comes.
            LevelData won = Won();
            float score = 0;
            // Each event overwrites score with its value, so after the last pair it holds the
            // running total without the win's bonuses. Example: a total of 60 with 12.34 seconds
            // left gives 60 + 123 + 500 = 683 as the saved score.
            ApplicationContainer.Instance.EventHolder.OnAddScoreEvent += (value, bonus) => score = value;
            IngamePanel hud = Game.Shown<IngamePanel>();
            string time = Game.Field<Text>(hud, "m_time").text;
            // Forty frames must change the clock's text, which proves the timer runs once the
            // begin window is gone.
            Game.Frames(40);
            Assert.NotEqual(time, Game.Field<Text>(hud, "m_time").text);

            // Captured once, so pairs keeps its indices while Groups() shrinks as groups are
            // matched.
            List<List<HO_Element>> pairs = Groups();
            Assert.Equal(5, pairs.Count);
            // One item alone matches nothing, and five frames later all five groups remain.
            Tap(pairs[0][0]);
            Game.Frames(5);
            Assert.Equal(5, Groups().Count);
            Tap(pairs[0][1]);
            Tap(pairs[1][0]);
            Tap(pairs[1][1]);
            // Two pairs tapped in the same frame bring up ComboTips. The counter already shows 3
            // left while the groups leave the scene over later frames.
            Assert.NotNull(Game.Shown<Assets.Scripts.UI.Tools.ComboTips>());
            Assert.Equal("3", Game.Field<Text>(hud, "m_currentMatchesCount").text);
            Assert.True(Game.Until(() => Groups().Count == 3));
            foreach (List<HO_Element> pair in Groups())
                pair.ForEach(Tap);
            Assert.True(Game.Until(() => Game.Shown<LevelComplete>() != null));
            // Only the free hint of a first entry was used: the no-hint bonus is kept.
            Assert.Equal(score + (int)(won.TimeLeft * 10) + 500, won.Score);
            // The level's saved score equals the win's score. The new profile's star count equals
            // this level's stars, which must be at least one.
            Assert.Equal(won.Score, ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetScore(0));
            Assert.Equal(won.StarCount, ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount());
            Assert.True(won.StarCount > 0);
        }

        [Fact]
        public void TriplesMatchOnlyWhenAllThreeAreFound()
        {
            // Level 20 holds three groups of three. Two items of a group match nothing even after
            // thirty frames, and the third takes the whole group away.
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
            // Both levels hold three pairs. An item of the second pair tapped first does not stop
            // the first pair matching, and the counter then shows 2.
            Enter(levelIndex);
            List<List<HO_Element>> pairs = Groups();
            Assert.Equal(3, pairs.Count);
            Tap(pairs[1][0]);
            Tap(pairs[0][0]);
            Tap(pairs[0][1]);
            Assert.True(Game.Until(() => Groups().Count == 2));
            Assert.Equal("2", Game.Field<Text>(Game.Shown<IngamePanel>(), "m_currentMatchesCount").text);
        }

        [Fact]
        public void BigAndSmallMatchOnlyAsABigAndASmall()
        {
            Enter(22);
            List<HO_Element> group = Groups()[0];
            Assert.Equal(4, group.Count);
            // Level 22's first group holds four items: two of type HoElementSmol and two of
            // HoElementBig. Two small ones match nothing. A big one then matches with a small one
            // picked before, which leaves two items and the counter at 3.
            HO_Element[] small = group.Where(e => e.CurrentType == ElementType.HoElementSmol).ToArray();
            HO_Element[] big = group.Where(e => e.CurrentType == ElementType.HoElementBig).ToArray();
            Tap(small[0]);
            Tap(small[1]);
            Game.Frames(30);
            Assert.Equal(4, Groups()[0].Count);
            Tap(big[0]);
            Assert.True(Game.Until(() => Groups()[0].Count == 2));
            Assert.Equal("3", Game.Field<Text>(Game.Shown<IngamePanel>(), "m_currentMatchesCount").text);
        }

        [Fact]
        public void WhenTheTimeRunsOutTheLevelIsLostAndStartsAgain()
        {
            Enter(20);
            Tap(Groups()[0][0]);
            // Level 20 with one item picked waits up to 900 frames for the loss message. The clock
            // then reads 0:00, and later taps match nothing.
            Assert.True(Game.Until(() => Game.Shown<MessageWindow>() != null, 900));
            IngamePanel hud = Game.Shown<IngamePanel>();
            Assert.Equal("0:00", Game.Field<Text>(hud, "m_time").text);
            Tap(Groups()[0][1]);
            Tap(Groups()[0][2]);
            Game.Frames(30);
            Assert.Equal(3, Groups().Count);

            // The message's button restarts the level. Once the begin window has closed and thirty
            // frames have passed, the clock reads 0:19, no win is shown and no positive score is
            // saved for level 20.
            Game.Shown<MessageWindow>().OnButtonClick();
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() == null));
            Game.Frames(30);
            Assert.Equal("0:19", Game.Field<Text>(hud, "m_time").text);
            Assert.Null(Game.Shown<LevelComplete>());
            Assert.True(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetScore(20) <= 0);
        }

        [Fact]
        public void TheHintButtonShowsAPairSpendsAHintAndCancelsTheNoHintBonus()
        {
            Enter(24);
            LevelData won = Won();
            IngamePanel hud = Game.Shown<IngamePanel>();
            // The first entry into a level kind shows a hint for free.
            Assert.NotEmpty(HintCircles());
            // The free hint leaves the count at 5, and its circles go away by themselves.
            Assert.Equal("5", Game.Field<Text>(hud, "m_hintCount").text);
            Assert.True(Game.Until(() => HintCircles().Count == 0));

            // A paid hint costs one and circles the group with the highest KeyPair. Positions are
            // compared as 2D points sorted by x, so the order of the circles does not matter.
            hud.OnHintButtonClick();
            Assert.Equal("4", Game.Field<Text>(hud, "m_hintCount").text);
            List<HO_Element> hinted = Groups().Last();
            Assert.Equal(hinted.Select(e => (Vector2)e.transform.position).OrderBy(p => p.x),
                HintCircles().Select(c => (Vector2)c.transform.position).OrderBy(p => p.x));

            float score = 0;
            ApplicationContainer.Instance.EventHolder.OnAddScoreEvent += (value, bonus) => score = value;
            Groups().ForEach(pair => pair.ForEach(Tap));
            // Waits until the win handler has set LevelNumber from -1 to 24.
            Assert.True(Game.Until(() => won.LevelNumber == 24));
            // A spent hint drops the 500 no-hint bonus, and here each second left is worth 50.
            // Example: a running total of 60 with 8.5 seconds left scores 60 + 425 = 485.
            Assert.Equal(score + (int)(won.TimeLeft * 50), won.Score);
        }

        [Fact]
        public void EveryTenthCrystalAddsAHint()
        {
            Enter(24);
            IngamePanel hud = Game.Shown<IngamePanel>();
            List<HO_Element> crystals = Object.FindObjectsOfType<HO_Element>().Where(e => e.CurrentType == ElementType.Cristal).ToList();
            Assert.Equal(10, crystals.Count);
            // The first is tapped again below while it flies away: it counts once.
            Tap(crystals[0]);
            crystals.Take(9).ToList().ForEach(Tap);
            // Nine distinct crystals leave the count at 5. The tenth brings it to 6, and every
            // crystal then leaves the scene.
            Assert.Equal("5", Game.Field<Text>(hud, "m_hintCount").text);
            Tap(crystals[9]);
            Assert.Equal("6", Game.Field<Text>(hud, "m_hintCount").text);
            Assert.True(Game.Until(() => Object.FindObjectsOfType<HO_Element>().All(e => e.CurrentType != ElementType.Cristal)));
        }

        [Fact]
        public void ABombScattersTheOtherItems()
        {
            Enter(24);
            // Single fails unless level 24 holds exactly one bomb.
            HO_Element bomb = Object.FindObjectsOfType<HO_Element>().Single(e => e.CurrentType == ElementType.Bomb);
            List<HO_Element> pair = Groups()[0];
            Vector3[] before = pair.Select(e => e.transform.localPosition).ToArray();
            Tap(bomb);
            Game.Frames(1);
            // One frame after the bomb, the pair's items cannot be clicked while they move. When
            // they are clickable again they stand elsewhere, and the destroyed bomb tests false
            // under Unity's object bool.
            Assert.All(pair, e => Assert.False(e.IsAvailableForClick));
            Assert.True(Game.Until(() => pair.All(e => e.IsAvailableForClick)));
            Assert.False(bomb);
            Assert.NotEqual(before, pair.Select(e => e.transform.localPosition).ToArray());
            pair.ForEach(Tap);
            // The scattered pair still matches where it landed, until eighteen groups remain.
            Assert.True(Game.Until(() => Groups().Count == 18));
        }

        [Fact]
        public void ALeafDraggedAsideSettlesOnTheNearestFreeCell()
        {
            LevelHO level = Enter(24);
            // The first hint may move leaves away from the hinted pair: they settle first.
            Game.Frames(40);
            LeavesHO[] leaves = Object.FindObjectsOfType<LeavesHO>();
            Assert.Equal(2, leaves.Length);
            LeavesHO leaf = leaves[0];
            Vector3 other = leaves[1].transform.localPosition;
            Camera camera = Camera.main;
            Input.mousePosition = camera.WorldToScreenPoint(leaf.transform.position);
            // The pointer is set over the leaf before the press and then moved beside the other
            // leaf. Five frames later the leaf's x follows it within 0.001.
            Engine.Call(leaf, "OnMouseDown", null);
            Input.mousePosition = camera.WorldToScreenPoint(other + new Vector3(0.3f, 0.2f, 0));
            Game.Frames(5);
            Assert.Equal(other.x + 0.3f, leaf.transform.localPosition.x, 3);
            Vector2 drop = leaf.transform.localPosition;
            Engine.Call(leaf, "OnMouseUp", null);
            Game.Frames(60);
            // The cell under the drop is the other leaf's: the leaf settles on the nearest free one.
            Vector2 expected = Game.Field<List<Vector2>>(level, "m_gridPos").Where(c => c != (Vector2)other).OrderBy(c => Vector2.Distance(c, drop)).First();
            Assert.Equal(expected, (Vector2)leaf.transform.localPosition);
        }

        [Fact]
        public void SilhouettesShowWhatToFindAndFoundItemsFlyToTheirSlot()
        {
            Enter(25);
            IngamePanel hud = Game.Shown<IngamePanel>();
            List<Image> slots = Game.Field<List<Image>>(hud, "m_siluetImages");
            List<List<HO_Element>> pairs = Groups();
            // The first two slots show the sprites of groups 2 and then 1, read from each group's
            // first item.
            Assert.Equal(new[] { pairs[2][0].SpriteRenderer.sprite, pairs[1][0].SpriteRenderer.sprite }, slots.Take(2).Select(i => i.sprite));
            // Group 0 has no slot among these, so its pair matches nothing.
            pairs[0].ForEach(Tap);
            Game.Frames(30);
            Assert.Equal(3, Groups().Count);

            pairs[2].ForEach(Tap);
            Vector3 slot = slots[0].transform.position;
            // Found items fly to the first slot, and a destroyed item counts as arrived. Group 0's
            // sprite then takes the freed slot.
            Assert.True(Game.Until(() => pairs[2].All(e => !e || (Vector2)e.transform.position == (Vector2)slot)));
            Assert.True(Game.Until(() => slots[0].sprite == pairs[0][0].SpriteRenderer.sprite));
            pairs[0].ForEach(Tap);
            pairs[1].ForEach(Tap);
            Assert.True(Game.Until(() => Game.Shown<LevelComplete>() != null));
        }

        [Fact]
        public void WordsNameWhatToFindAndFoundItemsFlyToTheirWord()
        {
            Enter(26);
            List<Text> words = Game.Field<List<Text>>(Game.Shown<IngamePanel>(), "m_wordsMesh");
            List<List<HO_Element>> pairs = Groups();
            // A word is "Tools/" followed by the sprite name of the group's first item.
            string Word(int group) => "Tools/" + pairs[group][0].SpriteRenderer.sprite.name;
            Assert.Equal(new[] { Word(2), Word(1) }, words.Take(2).Select(w => w.text));

            pairs[2].ForEach(Tap);
            Vector3 slot = words[0].transform.position;
            // Found items fly to the first word's position, and group 0's word takes their place.
            Assert.True(Game.Until(() => pairs[2].All(e => !e || (Vector2)e.transform.position == (Vector2)slot)));
            Assert.True(Game.Until(() => words[0].text == Word(0)));
            pairs[0].ForEach(Tap);
            pairs[1].ForEach(Tap);
            Assert.True(Game.Until(() => Game.Shown<LevelComplete>() != null));
        }

        [Fact]
        public void FoundItemsGoIntoTheBoxOfTheirKind()
        {
            Enter(27);
            IngamePanel hud = Game.Shown<IngamePanel>();
            List<Text> counters = Game.Field<List<Text>>(hud, "m_boxCounters");
            // The box counters start at 1 and 2.
            Assert.Equal(new[] { "1", "2" }, counters.Take(2).Select(c => c.text));
            List<HO_Element> pair = Groups().First(g => g[0].BoxType == BoxType.Wood);
            pair.ForEach(Tap);
            // The wood pair sent to box 0 is not taken, so three groups remain.
            hud.OnBoxClick(0);
            Game.Frames(30);
            Assert.Equal(3, Groups().Count);

            pair.ForEach(Tap);
            // Sent to box 1, the pair is taken: its counter drops from 2 to 1 and the items fly to
            // box 1's image.
            hud.OnBoxClick(1);
            Assert.Equal("1", counters[1].text);
            Vector3 box = Game.Field<List<Image>>(hud, "m_boxImages")[1].transform.position;
            Assert.True(Game.Until(() => pair.All(e => !e || (Vector2)e.transform.position == (Vector2)box)));
            Assert.Equal(2, Groups().Count);
        }

        [Fact]
        public void AfterTheCountdownTheBotFindsPairsAndWinsFirstToTheTarget()
        {
            Enter(1);
            IngamePanel hud = Game.Shown<IngamePanel>();
            Assert.True(Game.Field<GameObject>(hud, "m_battleCountPanel").activeSelf);
            Assert.Null(Object.FindObjectOfType<BotController>());
            Assert.True(Game.Until(() => Object.FindObjectOfType<BotController>() != null));
            // The countdown panel shows while no bot exists and is hidden once the bot appears.
            Assert.False(Game.Field<GameObject>(hud, "m_battleCountPanel").activeSelf);

            Assert.True(Game.Until(() => Groups().Count == 4));
            // One bot pair fills half the bot's bar, so the target is two pairs. The second pair
            // brings the loss message, with three groups left and no win.
            Assert.Equal(0.5f, Game.Field<Image>(hud, "m_botScore").fillAmount);
            Assert.True(Game.Until(() => Game.Shown<MessageWindow>() != null));
            Assert.Equal(3, Groups().Count);
            Assert.Null(Game.Shown<LevelComplete>());
        }

        [Fact]
        public void APlayerFasterThanTheBotWins()
        {
            Enter(1);
            Assert.True(Game.Until(() => Object.FindObjectOfType<BotController>() != null));
            List<List<HO_Element>> pairs = Groups();
            pairs[0].ForEach(Tap);
            pairs[1].ForEach(Tap);
            Assert.True(Game.Until(() => Game.Shown<LevelComplete>() != null));
            Assert.Equal(3, Groups().Count);
            // Two pairs tapped at once beat the bot, and the player's bar is full.
            Assert.Equal(1f, Game.Field<Image>(Game.Shown<IngamePanel>(), "m_playerScore").fillAmount);
        }

        [Fact]
        public void CardPairsAreFoundUntilTheStackIsDealt()
        {
            Enter(2);
            // Cards are dealt over frames, so each round waits for an open pair before tapping it.
            // After two rounds the level is won and the counter shows 0.
            for (int found = 0; found < 2; found++)
            {
                Assert.True(Game.Until(() => OpenPair() != null));
                OpenPair().ForEach(Tap);
            }
            Assert.True(Game.Until(() => Game.Shown<LevelComplete>() != null));
            Assert.Equal("0", Game.Field<Text>(Game.Shown<IngamePanel>(), "m_currentMatchesCount").text);
        }

        [Fact]
        public void AFalseCardIsSkippedForTheTrueOne()
        {
            LevelHO level = Enter(28);
            Assert.True(Game.Until(() => OpenPair() != null));
            OpenPair().ForEach(Tap);
            // After the first pair the deal is a false card: sixty frames bring no open pair. The
            // skip button then deals a true one.
            Assert.True(Game.Until(() => level.CardsController.IsFalseCard));
            Game.Frames(60);
            Assert.Null(OpenPair());

            Game.Shown<IngamePanel>().OnSkipCardButtonClick();
            Assert.True(Game.Until(() => OpenPair() != null));
            Assert.False(level.CardsController.IsFalseCard);
            OpenPair().ForEach(Tap);
            Assert.True(Game.Until(() => OpenPair() != null));
            OpenPair().ForEach(Tap);
            Assert.True(Game.Until(() => Game.Shown<LevelComplete>() != null));
        }

        [Fact]
        public void TheBotLaysItsCardsOnTheCentralCardAndWins()
        {
            Enter(29);
            IngamePanel hud = Game.Shown<IngamePanel>();
            Assert.True(Game.Until(() => Object.FindObjectOfType<BotController>() != null));
            // Level 29's bot lays its cards alone. Its bar reaches a half, then fills completely
            // with the loss message and no win.
            Assert.True(Game.Until(() => Game.Field<Image>(hud, "m_botScore").fillAmount == 0.5f));
            Assert.True(Game.Until(() => Game.Shown<MessageWindow>() != null));
            Assert.Equal(1f, Game.Field<Image>(hud, "m_botScore").fillAmount);
            Assert.Null(Game.Shown<LevelComplete>());
        }

        [Fact]
        public void AHintWhileACardMovesShowsNothingAndTheNextOneShowsAPair()
        {
            Enter(29);
            IngamePanel hud = Game.Shown<IngamePanel>();
            // Waits for the bot, an open pair and the free hint's circles to be gone, all at once,
            // so later circles come only from the button.
            Assert.True(Game.Until(() => Object.FindObjectOfType<BotController>() != null && OpenPair() != null && HintCircles().Count == 0));
            OpenPair().ForEach(Tap);
            // Right after the tap, while the cards move, a hint shows no circles.
            hud.OnHintButtonClick();
            Assert.Empty(HintCircles());

            Assert.True(Game.Until(() => OpenPair() != null));
            List<HO_Element> pair = OpenPair();
            // With the next pair open, the hint circles exactly its two items.
            hud.OnHintButtonClick();
            Assert.Equal(pair.Select(e => (Vector2)e.transform.position).OrderBy(p => p.x),
                HintCircles().Select(c => (Vector2)c.transform.position).OrderBy(p => p.x));
        }

        [Fact]
        public void TheTwoHalvesOfAnItemAreJoined()
        {
            Enter(30);
            List<HO_Halves> pieces = Object.FindObjectsOfType<HO_Halves>().ToList();
            Assert.Equal(3, pieces.Count);
            // Picking one half marks piece 0's first half active, and a half of another piece then
            // clears it.
            TapHalf(pieces[0], 0);
            Assert.True(pieces[0].IsActive_1);
            TapHalf(pieces[1], 1);
            Assert.False(pieces[0].IsActive_1);

            TapHalf(pieces[0], 0);
            // Both halves of one piece join it. The piece becomes active and matched, the counter
            // shows 2, and the piece is then destroyed.
            TapHalf(pieces[0], 1);
            Assert.True(pieces[0].IsActive);
            // Matched: a bomb now leaves its halves to the join.
            Assert.True(pieces[0].IsMatchItem);
            Assert.Equal("2", Game.Field<Text>(Game.Shown<IngamePanel>(), "m_currentMatchesCount").text);
            Assert.True(Game.Until(() => !pieces[0]));
            pieces.Skip(1).ToList().ForEach(piece => { TapHalf(piece, 0); TapHalf(piece, 1); });
            Assert.True(Game.Until(() => Game.Shown<LevelComplete>() != null));
        }

        [Fact]
        public void TheReloadButtonAsksAndStartsTheLevelAgain()
        {
            Enter(0);
            IngamePanel hud = Game.Shown<IngamePanel>();
            Groups()[0].ForEach(Tap);
            Assert.True(Game.Until(() => Groups().Count == 4));

            hud.OnReloadButtonClick();
            // No keeps the level as played, with four groups and the counter at 4.
            Game.Shown<YesNoDialog>().OnNoButtonClick();
            Game.Frames(30);
            Assert.Equal(4, Groups().Count);
            Assert.Equal("4", Game.Field<Text>(hud, "m_currentMatchesCount").text);

            hud.OnReloadButtonClick();
            Game.Shown<YesNoDialog>().OnYesButtonClick();
            Game.Frames(1);
            // Yes restarts at once: one frame later there are five groups and the counter shows 5.
            Assert.Equal(5, Groups().Count);
            Assert.Equal("5", Game.Field<Text>(hud, "m_currentMatchesCount").text);
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() == null));
            float score = -1;
            ApplicationContainer.Instance.EventHolder.OnAddScoreEvent += (value, bonus) => score = value;
            Groups()[0].ForEach(Tap);
            // The first pair after the restart reports a running total of 5, so the earlier pair's
            // score was dropped.
            Assert.Equal(5f, score);
        }

        [Fact]
        public void ARestartedHeapLevelHasItsCrystalsOnce()
        {
            Enter(21);
            int crystals = Object.FindObjectsOfType<HO_Element>().Count(e => e.CurrentType == ElementType.Cristal);
            Assert.Equal(2, crystals);
            Game.Shown<IngamePanel>().OnReloadButtonClick();
            Game.Shown<YesNoDialog>().OnYesButtonClick();
            Game.Frames(1);
            // Level 21 starts with two crystals and has two again after the restart, not four.
            Assert.Equal(crystals, Object.FindObjectsOfType<HO_Element>().Count(e => e.CurrentType == ElementType.Cristal));
        }

        [Fact]
        public void AfterTheWinItsOkUnloadsTheLevelForTheHub()
        {
            Enter(1);
            Assert.True(Game.Until(() => Object.FindObjectOfType<BotController>() != null));
            Groups().Take(2).ToList().ForEach(pair => pair.ForEach(Tap));
            Assert.True(Game.Until(() => Game.Shown<LevelComplete>() != null));
            // The OK button becomes interactable only after some frames, so this waits up to 600.
            Assert.True(Game.Until(() => Game.Field<Button>(Game.Shown<LevelComplete>(), "m_buttonOk").interactable, 600));
            Game.Shown<LevelComplete>().OnOkButtonClick();
            Game.Frames(2);
            // OK unloads the level: no current level, items, bot or bot-click handler remain, and
            // the hub panel shows.
            Assert.Null(ApplicationContainer.Instance.LevelController.CurrentLevel);
            Assert.Empty(Object.FindObjectsOfType<LevelItem>());
            Assert.Null(Object.FindObjectOfType<BotController>());
            Assert.Null(ApplicationContainer.Instance.EventHolder.OnBotClickEvent);
            Assert.True(Game.Field<GameObject>(Game.Shown<IngamePanel>(), "m_mainHubPanel").activeSelf);

            // The next level is played alone: the old level left no handler behind.
            ApplicationContainer.Instance.EventHolder.OnLevelLoad(20, null);
            // Loaded straight from the hub without Enter, so this waits for the begin window to go
            // and for level 20's three groups.
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() == null && Groups().Count == 3));
            float score = -1;
            ApplicationContainer.Instance.EventHolder.OnAddScoreEvent += (value, bonus) => score = value;
            Groups()[0].ForEach(Tap);
            Assert.Equal(5f, score);
        }

        /// <summary>
        /// A new profile in timed mode with the first avatar (what the difficulty and avatar windows
        /// set), Play as for a returning player, then straight to the level, until its begin window
        /// has closed.
        /// </summary>
        private static LevelHO Enter(int levelIndex)
        {
            // Boots on a new temporary data directory, so every level starts with nothing saved.
            Game.NewProfile();
            ApplicationContainer.Instance.EventHolder.OnSetMode(1);
            ApplicationContainer.Instance.EventHolder.OnSetAvatarIndex(0);
            ApplicationContainer.Instance.EventHolder.OnPlayButtonClick();
            ApplicationContainer.Instance.EventHolder.OnLevelLoad(levelIndex, null);
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() != null));
            // Both waits are needed: waiting only for the window to be gone could pass before it
            // had opened.
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() == null));
            // The cast throws InvalidCastException if the index loads a level that is not a
            // LevelHO.
            return (LevelHO)ApplicationContainer.Instance.LevelController.CurrentLevel;
        }

        /// <summary>
        /// The data of the level's win, once it is won.
        /// </summary>
        private static LevelData Won()
        {
            // LevelNumber -1 marks no win yet. The handler copies fields into this object, which
            // the caller already holds, rather than replacing it.
            LevelData won = new LevelData { LevelNumber = -1 };
            ApplicationContainer.Instance.EventHolder.OnLevelCompleteEvent += data =>
            {
                won.LevelNumber = data.LevelNumber;
                won.Score = data.Score;
                won.TimeLeft = data.TimeLeft;
                won.StarCount = data.StarCount;
            };
            return won;
        }

        private static List<AnimationEventHolder> HintCircles()
        {
            // Only active AnimationEventHolder components under the level controller are found, so
            // an empty list means no hint circle shows.
            return ApplicationContainer.Instance.LevelController.GetComponentsInChildren<AnimationEventHolder>().ToList();
        }

        private static void Tap(Component item)
        {
            // Down and up come in one call with no frame between them.
            Engine.Call(item, "OnMouseDown", null);
            Engine.Call(item, "OnMouseUp", null);
        }

        /// <summary>
        /// A tap on one half of a piece: Unity sends it to the object whose collider was hit.
        /// </summary>
        private static void TapHalf(HO_Halves piece, int half)
        {
            // The message goes to the half's own object, not to the piece's.
            piece.spriteTransforms[half].gameObject.SendMessage("OnMouseDown");
            piece.spriteTransforms[half].gameObject.SendMessage("OnMouseUp");
        }

        /// <summary>
        /// The items still to find, by group.
        /// </summary>
        private static List<List<HO_Element>> Groups()
        {
            // Items with a negative KeyPair, crystals and matched items are left out. Groups are
            // ordered by KeyPair, so index 0 is the lowest key still present. Example: with keys
            // 0, 1 and 2 and key 0 matched, key 1 is at index 0.
            return Object.FindObjectsOfType<HO_Element>().Where(e => e.KeyPair >= 0 && e.CurrentType != ElementType.Cristal && !e.IsMatchItem)
                .GroupBy(e => e.KeyPair).OrderBy(g => g.Key).Select(g => g.ToList()).ToList();
        }

        /// <summary>
        /// The two items of a pair that the player can tap on the open cards, or null.
        /// </summary>
        private static List<HO_Element> OpenPair()
        {
            // Within each group only items that are IsAvailableForPlayer count. The first group
            // with exactly two such items is returned, so a group with one or three is passed
            // over.
            return Groups().Select(g => g.Where(e => e.IsAvailableForPlayer).ToList()).FirstOrDefault(g => g.Count == 2);
        }

    }
}
