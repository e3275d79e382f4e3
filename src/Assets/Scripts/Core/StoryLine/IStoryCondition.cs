using System;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Storyline
{
    /// <summary>
    /// Comparable, since a quest sorts its conditions.
    /// </summary>
    public interface IStoryCondition : IComparable<IStoryCondition>
    {
        StoryConditionType Type { get; }
        string Name { get; }
        string Value { get; }
        bool IsComplete { get; }

        void SetAsComplete();
    }
}
