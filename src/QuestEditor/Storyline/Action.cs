/*
 * Maps a storyline action element with type, name and value attributes. ActionType parses the
 * string Type into StoryActionType, returns IncreaseVariable when Type is empty or null, and
 * writes the enum name back when set. The constructor sets IncreaseVariable and empty name and
 * value, so a new action serializes with all three attributes.
 */
using Assets.Scripts.System.Application;
using System;
using System.Xml.Serialization;

namespace QuestEditor.Storyline 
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
            get
            {
                if (Type == string.Empty || Type == null)
                    return StoryActionType.IncreaseVariable;

                // Enum.Parse is case-sensitive here and throws ArgumentException for an unknown
                // type name.
                return (StoryActionType)(Enum.Parse(typeof(StoryActionType), Type));
            }

            set
            {

                Type = value.ToString();
                this.actionType = value;
            }
        }
    }
}
