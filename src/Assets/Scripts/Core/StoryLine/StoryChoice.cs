/*
 * Pairs a choice key with its display content and a list of availability conditions.
 * AssignCondition appends to that list rather than replacing it, so repeated calls add up the
 * conditions.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Core.Storyline
{
    public class StoryChoice
    {
        public StoryChoice(string key, string content)
        {
            Key = key;
            Content = content;
            AvailabilityConditions = new List<IStoryCondition>();
        }

        public string Key { get; protected set; }
        public string Content { get; protected set; }
        public List<IStoryCondition> AvailabilityConditions { get; protected set; }

        public void AssignCondition(List<IStoryCondition> conditions)
        {
            AvailabilityConditions.AddRange(conditions);
        }
    }
}
