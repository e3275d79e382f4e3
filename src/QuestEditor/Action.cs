/*
 * Maps an action element with type, name and value attributes. The type is stored as a string in
 * Type. ActionType parses it into StoryActionType, returning IncreaseVariable when Type is empty
 * or null, and its setter writes the enum name back into Type. The constructor sets
 * IncreaseVariable and empty name and value, so a new action serializes with all three attributes.
 */
using Assets.Scripts.System.Application;
using System;
using System.Xml.Serialization;

namespace QuestEditor
{
    [XmlRoot(ElementName = "action")]
    public class Action
    {
        [XmlIgnore] 
        StoryActionType actionType = StoryActionType.IncreaseVariable;
        
        public Action()
        {
            ActionType = StoryActionType.IncreaseVariable;
            this.Name = string.Empty;
            this.Value = string.Empty;
        }

        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; }

        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        [XmlAttribute(AttributeName = "value")]
        public string Value { get; set; }
        
        [XmlIgnore]
        public StoryActionType ActionType
        {
            get{

                if (Type == string.Empty || Type == null)
                    return StoryActionType.IncreaseVariable;

                // Enum.Parse is case-sensitive here and throws ArgumentException for a name that
                // is not a StoryActionType member.
                return (StoryActionType)(Enum.Parse(typeof(StoryActionType), Type));
            }

            set{

                // Storing the enum name keeps the XML attribute readable, for example
                // "IncreaseVariable".
                Type = value.ToString();
                this.actionType = value;
            }
        }
    }
}
