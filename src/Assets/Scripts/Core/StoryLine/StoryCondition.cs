/*
 * Holds one story condition as type, name and value strings, plus a completion flag that starts
 * false. Conditions are ordered by type alone and can be compared with any IStoryCondition.
 */
using System;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Storyline
{
    public class StoryCondition : IStoryCondition, IComparable<IStoryCondition>
    {
        public StoryCondition(StoryConditionType type, string name, string value)
        {
            Type = type;
            Name = name;
            Value = value;
        }

        public StoryConditionType Type { get; protected set; }
        public string Name { get; protected set; }
        public string Value { get; protected set; }
        public bool IsComplete { get; protected set; }

        /// <summary>
        /// No method clears the flag, so once a condition is marked complete, that instance stays
        /// complete.
        /// </summary>
        public void SetAsComplete()
        {
            IsComplete = true;
        }

        public int CompareTo(IStoryCondition other)
        {
            return Type.CompareTo(other.Type);
        }
        public override string ToString()
        {
            return string.Format("{0} name = {1}, value = {2}", Type.ToString(), Name, Value.ToString() );
        }
    }
}
