/*
 * Maps a condition element with type, name and value attributes. ConditionType parses the string
 * Type into StoryConditionType and returns PaidByCurrency when Type is empty or null. Its setter
 * writes the enum name back into Type. The constructor sets PaidByCurrency and empty name and
 * value, so a new condition serializes with all three attributes.
 */
using Assets.Scripts.System.Application;
using System;
using System.Xml.Serialization;

namespace QuestEditor
{
    [XmlRoot(ElementName = "condition")]
    public class Condition
    {
        [XmlIgnore]
        StoryConditionType conditionType;

        public Condition()
        {
            ConditionType = StoryConditionType.PaidByCurrency;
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
        public StoryConditionType ConditionType
        {
            get{

                if (Type == string.Empty || Type == null)
                    return StoryConditionType.PaidByCurrency;

                // Enum.Parse is case-sensitive here and throws ArgumentException for a name that
                // is not a StoryConditionType member.
                return (StoryConditionType)(Enum.Parse(typeof(StoryConditionType), Type));
            }

            set{

                Type = value.ToString();
                this.conditionType = value;
            }
        }
    }
}
