/*
 * A quest node: its id and type, links to next and previous quests, the conditions and actions it
 * holds, and a settable completion flag.
 */
using System.Collections.Generic;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Storyline
{
    public interface IQuest
    {
        string QuestID { get; }
        QuestType Type { get; }
        List<IQuest> Next { get; }
        List<IQuest> Previous { get; }
        List<IStoryCondition> Conditions { get; }
        List<StoryAction> Actions { get; }
        bool IsComplete { get; set; }

        void AppendNext(IQuest next);
        void AppendPrev(IQuest prev);
        bool PrevIsComplete();
    }
}
