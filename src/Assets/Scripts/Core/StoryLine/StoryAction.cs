/*
 * Holds one story action as a type plus name and value strings, which only the class or its
 * subclasses can change after construction. Actions are ordered by their StoryActionType alone.
 */
using System;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Storyline
{
    public class StoryAction : IComparable<StoryAction>
    {
        public StoryAction(StoryActionType type, string name, string value)
        {
            Type = type;
            Name = name;
            Value = value;
        }

        public StoryActionType Type { get; protected set; }
        public string Name { get; protected set; }
        public string Value { get; protected set; }

        /// <summary>
        /// Actions of the same type compare as equal, so sorting groups them by type without
        /// keeping any order within a group.
        /// </summary>
        public int CompareTo(StoryAction other)
        {
            return Type.CompareTo(other.Type);
        }

        public override string ToString()
        {
            return string.Format("{0} name = {1}, value = {2}", Type.ToString(), Name, Value.ToString());
        }
    }
}
