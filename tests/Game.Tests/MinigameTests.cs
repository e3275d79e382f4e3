using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.Associations;
using Assets.Scripts.Core.Level.Memory;
using Assets.Scripts.Core.Level.Pepline;
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.System.Application;
using Assets.Scripts.UI.Panel.IngamePanel;
using Assets.Scripts.UI.Window.CreateProfile;
using Assets.Scripts.UI.Window.LevelBegin;
using Assets.Scripts.UI.Window.LevelComplete;
using Assets.Scripts.UI.Window.MessageWindow;
using Assets.Scripts.UI.Window.YesNoDialog;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The minigames of the scenario: associations (level index 3), associative series (4, and 8
    /// against a bot), memory (5), outsider (7) and the pipeline the lock quest loads (bonus 10).
    /// </summary>
    public class MinigameTests
    {
        [Fact]
        public void AssociationsCombineIntoTheShownObjectivesUntilTheWinIsSaved()
        {
            LevelAssociations level = (LevelAssociations)Enter(() => ApplicationContainer.Instance.EventHolder.OnLevelLoad(3, null));
            List<Sprite> objectives = Silhouettes();
            Assert.Equal(2, objectives.Count);

            // Two pictures that make nothing: only the last one tapped stays picked.
            Associations_Element fake = Items().First(e => !level.ModelList.Any(m => m.Components.Contains(e.Key)));
            Associations_Element part = Items().First(e => e.Key == Model(level, objectives[0]).Components[0]);
            Tap(fake);
            Tap(part);
            Assert.False(fake.IsActive);
            Assert.True(part.IsActive);
            Assert.Equal(7, Items().Count);

            foreach (Sprite objective in objectives)
            {
                Items().Where(e => Model(level, objective).Components.Contains(e.Key) && !e.IsActive).ToList().ForEach(Tap);
                Assert.True(Game.Until(() => !Silhouettes().Contains(objective)));
            }
            Assert.True(Game.Until(() => Game.Shown<LevelComplete>() != null));
            Assert.Equal("0", Game.Field<Text>(Game.Shown<IngamePanel>(), "m_currentMatchesCount").text);
            Saved();

            // A hint with no objective left shows nothing, and the button still answers the next press.
            IngamePanel hud = Game.Shown<IngamePanel>();
            hud.OnHintButtonClick();
            string hints = Game.Field<Text>(hud, "m_hintCount").text;
            hud.OnHintButtonClick();
            Assert.Equal(int.Parse(hints) - 1, int.Parse(Game.Field<Text>(hud, "m_hintCount").text));
        }

        [Fact]
        public void AssociationsReloadedAfterACombineScoreFromZeroWithoutTheOldCombo()
        {
            LevelAssociations level = (LevelAssociations)Enter(() => ApplicationContainer.Instance.EventHolder.OnLevelLoad(3, null));
            float score = -1;
            ApplicationContainer.Instance.EventHolder.OnAddScoreEvent += (value, bonus) => score = value;
            // Each run's first objective gives 5 points: a reload drops the old score and combo.
            for (int run = 0; run < 2; run++)
            {
                Sprite objective = Silhouettes()[0];
                Items().Where(e => Model(level, objective).Components.Contains(e.Key)).ToList().ForEach(Tap);
                Assert.True(Game.Until(() => !Silhouettes().Contains(objective)));
                Assert.Equal(5f, score);
                if (run == 0)
                {
                    Reload();
                    Assert.Equal(0f, score);
                }
            }
        }

        [Fact]
        public void AssociationsLostWhenTheTimeRunsOutAndStartAgain()
        {
            Enter(() => ApplicationContainer.Instance.EventHolder.OnLevelLoad(3, null));
            Tap(Items()[0]);

            // The data gives 180 s.
            Assert.True(Game.Until(() => Game.Shown<MessageWindow>() != null, 181 * 30));
            Assert.Equal(I2.Loc.LocalizationManager.GetTermTranslation("common/ho_time_over"), Game.Field<Text>(Game.Shown<MessageWindow>(), "m_message").text);
            Assert.Equal("0:00", Game.Field<Text>(Game.Shown<IngamePanel>(), "m_time").text);

            Game.Shown<MessageWindow>().OnButtonClick();
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() != null));
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() == null));
            Assert.Equal(7, Items().Count(e => !e.IsActive));
            Assert.StartsWith("2:5", Game.Field<Text>(Game.Shown<IngamePanel>(), "m_time").text);
        }

        [Fact]
        public void AssociativeSeriesGiveUpTheirOddPairUntilTheWinIsSaved()
        {
            Enter(() => ApplicationContainer.Instance.EventHolder.OnLevelLoad(4, null));
            Assert.NotNull(Game.Shown<TutorialPanelUI>());

            // A pair of a picture that belongs to the series is no answer.
            List<Sprite> series = Silhouettes();
            Sprite inLine = series.First(s => !OddOnes.Contains(s.name));
            Items().Where(e => e.SpriteRenderer.sprite == inLine).ToList().ForEach(Tap);
            Game.Frames(60);
            Assert.Equal(series, Silhouettes());
            Assert.Equal(16, Items().Count);

            for (int round = 0; round < 2; round++)
            {
                series = Silhouettes();
                Sprite odd = series.Single(s => OddOnes.Contains(s.name));
                Items().Where(e => e.SpriteRenderer.sprite == odd).ToList().ForEach(Tap);
                Assert.True(Game.Until(() => !Silhouettes().SequenceEqual(series) || Game.Shown<LevelComplete>() != null));
                Assert.Null(Game.Shown<TutorialPanelUI>());
            }
            Assert.True(Game.Until(() => Game.Shown<LevelComplete>() != null));
            Saved();
        }

        [Fact]
        public void AssociativeSeriesBotTakesTheSeriesWhenThePlayerWaits()
        {
            Enter(() => ApplicationContainer.Instance.EventHolder.OnLevelLoad(8, null));
            Assert.Equal(24, Items().Count);

            // First to one series of three: the bot picks the odd pair and wins.
            Assert.True(Game.Until(() => Game.Shown<MessageWindow>() != null));
            Assert.Equal(I2.Loc.LocalizationManager.GetTranslation("common/ho_lost_level"), Game.Field<Text>(Game.Shown<MessageWindow>(), "m_message").text);
            Assert.Equal(1f, Game.Field<Image>(Game.Shown<IngamePanel>(), "m_botScore").fillAmount);
            Assert.Equal(0, ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete());
        }

        [Fact]
        public void MemoryTurnsBackMismatchesAndIsWonWhenAllPairsAreFound()
        {
            Enter(() => ApplicationContainer.Instance.EventHolder.OnLevelLoad(5, null));
            List<MemoryItem> cards = Object.FindObjectsOfType<MemoryItem>().ToList();
            Assert.Equal(4, cards.Count);

            MemoryItem first = cards[0];
            MemoryItem other = cards.First(c => c.Key != first.Key);
            Tap(first);
            Assert.True(Game.Until(() => first.IsActive));
            Tap(other);
            Assert.True(Game.Until(() => !first.IsActive && !other.IsActive && first.transform.rotation == Quaternion.identity));
            Assert.Equal(4, Object.FindObjectsOfType<MemoryItem>().Length);

            foreach (IGrouping<int, MemoryItem> pair in cards.GroupBy(c => c.Key))
            {
                foreach (MemoryItem card in pair)
                {
                    Tap(card);
                    Assert.True(Game.Until(() => !card || card.IsActive));
                }
                Assert.True(Game.Until(() => pair.All(c => !c)));
            }
            Assert.True(Game.Until(() => Game.Shown<LevelComplete>() != null));
            Saved();
        }

        [Fact]
        public void OutsiderPicksThePieceEachCardLacksUntilTheWinIsSaved()
        {
            LevelBase level = Enter(() => ApplicationContainer.Instance.EventHolder.OnLevelLoad(7, null));
            Assert.True(Game.Until(() => Game.Shown<TutorialPanelUI>() != null));
            Assert.Equal(5, Pool().Count);

            // During the tutorial a wrong piece is only shown its clashes: the card stays.
            Card card = CurrentCard(level);
            Tap(Pool().First(p => !Lacks(card, p)));
            Game.Frames(60);
            Assert.Same(card, CurrentCard(level));

            // A right piece flies to the counter of cards left, and the next card comes.
            for (int left = 2; left >= 0; left--)
            {
                card = CurrentCard(level);
                Tap(Pool().Single(p => Lacks(card, p)));
                Assert.True(Game.Until(() => Game.Field<Text>(Game.Shown<IngamePanel>(), "m_currentMatchesCount").text == left.ToString()));
                Assert.True(left == 0 || CurrentCard(level) != card);
            }
            Assert.True(Game.Until(() => Game.Shown<LevelComplete>() != null));
            Assert.Equal(1, ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue("outsiderFirstComplete"));
            Saved();
        }

        [Fact]
        public void OutsiderReloadedAfterARightPickScoresFromZeroWithoutTheOldCombo()
        {
            LevelBase level = Enter(() => ApplicationContainer.Instance.EventHolder.OnLevelLoad(7, null));
            Assert.True(Game.Until(() => Game.Shown<TutorialPanelUI>() != null));
            float score = -1;
            ApplicationContainer.Instance.EventHolder.OnAddScoreEvent += (value, bonus) => score = value;
            // Each run's first right piece gives 5 points: a reload drops the old score and combo.
            for (int run = 0; run < 2; run++)
            {
                Card card = CurrentCard(level);
                Tap(Pool().Single(p => Lacks(card, p)));
                Assert.True(Game.Until(() => Game.Field<Text>(Game.Shown<IngamePanel>(), "m_currentMatchesCount").text == "2"));
                Assert.Equal(5f, score);
                if (run == 0)
                {
                    Reload();
                    Assert.Equal(0f, score);
                }
            }
        }

        [Fact]
        public void PipelineOfTheLockQuestJoinsStartAndFinishAndCompletesTheQuest()
        {
            LevelBase level = Enter(() =>
            {
                // The end of the intro dialog closes the prologue's first quest, which opens the
                // lock quest; its click in the task window starts it.
                ApplicationContainer.Instance.StorylineController.CloseCompletedQuest();
                Assert.Contains(ApplicationContainer.Instance.StorylineController.OpenedQuests, q => q.QuestID == "q_lock");
                Assert.False(ApplicationContainer.Instance.StorylineController.TryToCompleteQuest("q_lock"));
            });
            Assert.IsType<LevelPepline>(level);
            List<PeplineItem> pieces = Object.FindObjectsOfType<PeplineItem>().OrderBy(p => p.transform.position.x).ToList();
            Assert.Equal(new[] { true, false, false }, pieces.Select(p => p.IsStart));
            Assert.Equal(new[] { false, false, true }, pieces.Select(p => p.IsFinish));
            // The level turns away what joins the start, so it never begins solved.
            Assert.Null(pieces[0].Elements[0].Elements[0].triggerPeplet);

            // The two texts of the first tutorial step, then a turn of the pipe between.
            TutorialPanelUI tutorial = Game.Shown<TutorialPanelUI>();
            tutorial.OnButtonClick();
            tutorial.OnButtonClick();
            Game.Frames(2);
            Assert.False(Game.Field<GameObject>(level, "m_blocker").activeSelf);
            Tap(pieces[1]);

            Assert.True(Game.Until(() => ApplicationContainer.Instance.LevelController.CurrentLevel == null));
            Assert.DoesNotContain(ApplicationContainer.Instance.StorylineController.OpenedQuests, q => q.QuestID == "q_lock");
            Assert.True(ApplicationContainer.Instance.StorylineController.QuestChain["q_lock"].IsComplete);
            Assert.Equal(1, ApplicationContainer.Instance.StorylineController.GetVariable("clues"));
        }

        [Fact]
        public void PipelineWithAMixPieceBeforeTheFinishCompletesTheQuestOnce()
        {
            Enter(() =>
            {
                ApplicationContainer.Instance.StorylineController.CloseCompletedQuest();
                ApplicationContainer.Instance.StorylineController.TryToCompleteQuest("q_lock");
            });
            // A mix piece between the pipe and the finish: it is traced twice, so the finish
            // reports twice in the pass that joins them.
            string[] row = ApplicationContainer.Instance.LevelController.CurrentLevelModel.ItemsPepline[3];
            row[5] = row[4];
            row[4] = "4";
            Reload();
            List<PeplineItem> pieces = Object.FindObjectsOfType<PeplineItem>().OrderBy(p => p.transform.position.x).ToList();
            Assert.Equal(4, pieces.Count);
            TutorialPanelUI tutorial = Game.Shown<TutorialPanelUI>();
            tutorial.OnButtonClick();
            tutorial.OnButtonClick();
            Game.Frames(2);

            int unloads = 0;
            ApplicationContainer.Instance.EventHolder.OnUnloadLevelEvent += () => unloads++;
            Tap(pieces[1]);
            Assert.True(Game.Until(() => ApplicationContainer.Instance.LevelController.CurrentLevel == null));
            // Completed once: one unload, one completion of the quest.
            Game.Frames(60);
            Assert.Equal(1, unloads);
            Assert.True(ApplicationContainer.Instance.StorylineController.QuestChain["q_lock"].IsComplete);
        }

        /// <summary>
        /// The odd ones out of the series the host's prefab holds.
        /// </summary>
        private static readonly string[] OddOnes = { "hammer", "cup", "boot" };

        /// <summary>
        /// A new profile through its window, then what the Play button raises for a player who has
        /// played before (the level controller and the in-game panel; the first play's intro is
        /// the story's); then the level is loaded and its begin window has come and gone.
        /// </summary>
        private static LevelBase Enter(Action load)
        {
            Game.NewProfile();
            ApplicationContainer.Instance.EventHolder.OnSetAvatarIndex(0);
            ApplicationContainer.Instance.EventHolder.OnPlayButtonClick();
            load();
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() != null));
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() == null));
            return ApplicationContainer.Instance.LevelController.CurrentLevel;
        }

        /// <summary>
        /// The panel's reload button, confirmed; then the level's begin window comes and goes.
        /// </summary>
        private static void Reload()
        {
            Game.Shown<IngamePanel>().OnReloadButtonClick();
            Game.Shown<YesNoDialog>().OnYesButtonClick();
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() != null));
            Assert.True(Game.Until(() => Game.Shown<LevelBegin>() == null));
        }

        /// <summary>
        /// The won level is saved as the profile's first completed level, with its stars.
        /// </summary>
        private static void Saved()
        {
            Assert.Equal(1, ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete());
            Assert.True(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount() > 0);
        }

        private static void Tap(Component item)
        {
            Engine.Call(item, "OnMouseDown", null);
            Engine.Call(item, "OnMouseUp", null);
        }

        /// <summary>
        /// The pictures the in-game panel shows as the level's objectives.
        /// </summary>
        private static List<Sprite> Silhouettes()
        {
            return ApplicationContainer.Instance.UIController.SiluetsInCard
                .Where(s => s.Key != null && s.Value.gameObject.activeInHierarchy).Select(s => s.Key).ToList();
        }

        private static List<Associations_Element> Items()
        {
            return Object.FindObjectsOfType<Associations_Element>().Where(e => !e.IsMatchItem).ToList();
        }

        private static AssociationsElementModel Model(LevelAssociations level, Sprite sprite)
        {
            return level.ModelList.Single(m => m.Sprite == sprite);
        }

        /// <summary>
        /// The outsider's pieces a player can pick (those on the cards take no clicks).
        /// </summary>
        private static List<LevelItem> Pool()
        {
            return Object.FindObjectsOfType<LevelItem>().Where(i => i.GetType().Name == "Outsider_Element" && i.GetComponentInChildren<Collider2D>().enabled).ToList();
        }

        /// <summary>
        /// The card face up on the second stack.
        /// </summary>
        private static Card CurrentCard(LevelBase level)
        {
            object cards = Game.Field<object>(level, "m_cardsController");
            return (Card)cards.GetType().GetMethod("GetTop").Invoke(cards, new object[] { 1 });
        }

        /// <summary>
        /// True when no piece of the card has the piece's picture or colour.
        /// </summary>
        private static bool Lacks(Card card, LevelItem piece)
        {
            return card.CardItems.All(i => i.SpriteRenderer.sprite != piece.SpriteRenderer.sprite && i.SpriteRenderer.color != piece.SpriteRenderer.color);
        }

    }
}
