/*
 * Checks that a quest chain written by Chain.SaveXML can be read back with Chain.LoadXML and
 * relinked. Two quests joined by one link, the first with one condition and one action, are saved
 * under a temporary data path and loaded from the written file. The loaded quests are compared by
 * type, condition and action, and by the links MakeLinks rebuilds between them.
 */
using System.IO;
using System.Linq;
using Assets.Scripts.System.Application;
using QuestEditor;
using Xunit;

namespace Game.Tests
{
    public class QuestEditorTests
    {
        [Fact]
        public void ChainSavedAsXmlLoadsBackWithItsLinks()
        {
            // A random folder under the temp path keeps runs apart; SaveXML is expected to write
            // under Resources/Story/Quests of dataPath, so that folder is created first and
            // dataPath is pointed at it.
            string dataPath = Path.Combine(Path.GetTempPath(), "questeditor-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dataPath, "Resources", "Story", "Quests"));
            UnityEngine.Application.dataPath = dataPath;

            QuestEditor.Quest first = new QuestEditor.Quest { Id = "first", QuestType = QuestType.Dialogue };
            first.Conditions = new Conditions { Condition = new System.Collections.Generic.List<Condition>
            {
                new Condition { ConditionType = StoryConditionType.VariableMore, Name = "clues", Value = "2" }
            } };
            first.Actions = new Actions { Action = new System.Collections.Generic.List<Action>
            {
                new Action { ActionType = StoryActionType.SetVariable, Name = "met", Value = "1" }
            } };
            QuestEditor.Quest second = new QuestEditor.Quest { Id = "second" };
            // The link is set in memory only; the loaded quests get listNext and listPrev only
            // after MakeLinks, so the file must carry enough to rebuild it.
            first.AddLinkTo(second);
            Chain chain = new Chain { name = "chain_test", Quest = new System.Collections.Generic.List<QuestEditor.Quest> { first, second } };

            chain.SaveXML();
            Chain loaded = Chain.LoadXML(File.ReadAllBytes(Path.Combine(dataPath, "Resources", "Story", "Quests", "chain_test.xml")));
            loaded.MakeLinks();

            QuestEditor.Quest loadedFirst = loaded.GetQuestByName("first");
            QuestEditor.Quest loadedSecond = loaded.GetQuestByName("second");
            Assert.Equal(QuestType.Dialogue, loadedFirst.QuestType);
            Assert.Equal(StoryConditionType.VariableMore, loadedFirst.Conditions.Condition.Single().ConditionType);
            Assert.Equal("clues", loadedFirst.Conditions.Condition.Single().Name);
            Assert.Equal(StoryActionType.SetVariable, loadedFirst.Actions.Action.Single().ActionType);
            // Assert.Same checks identity: the rebuilt links must point at the loaded quest
            // objects themselves, and listFirst holds just the quest with no previous one.
            Assert.Same(loadedSecond, loadedFirst.listNext.Single());
            Assert.Same(loadedFirst, loadedSecond.listPrev.Single());
            Assert.Equal(new[] { loadedFirst }, loaded.listFirst);
        }
    }
}
