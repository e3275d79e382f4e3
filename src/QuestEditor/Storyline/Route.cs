/*
 * A route entry with key and content attributes; the constructor sets both to empty strings, so a
 * new route serializes both attributes.
 */
using System.Xml.Serialization;

namespace QuestEditor.Storyline
{
    [XmlRoot(ElementName = "route")]
    public class Route
    {
        public Route()
        {
            this.Key = string.Empty;
            this.Content = string.Empty;
        }

        [XmlAttribute(AttributeName = "key")]
        public string Key { get; set; }

        [XmlAttribute(AttributeName = "content")]
        public string Content { get; set; }
    }
}
