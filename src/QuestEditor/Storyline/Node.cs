/*
 * Maps one story node: key and content attributes, editor position, width and color index. It
 * holds child actions and a routs element listing the routes that lead out of it, each with its
 * own key and content. Nodes are listed in document order under the story root.
 */
using Assets.Scripts.System.Application;
using System.Xml.Serialization;

namespace QuestEditor.Storyline 
{
    [XmlRoot(ElementName = "node")]
    public class Node
    {
        public Node() { }

        [XmlElement(ElementName = "actions")]
        public Actions Actions { get; set; }

        [XmlElement(ElementName = "routs")]
        public Routs Routs { get; set; }

        [XmlAttribute(AttributeName = "key")]
        public string Key { get; set; }

        [XmlAttribute(AttributeName = "content")]
        public string Content { get; set; }

        [XmlAttribute(AttributeName = "x")]
        public int X { get; set; }

        [XmlAttribute(AttributeName = "y")]
        public int Y { get; set; }

        [XmlAttribute(AttributeName = "width")]
        public int Width { get; set; }

        [XmlAttribute(AttributeName = "colorIndex")]
        public int ColorIndex { get; set; }

        public void RegenerateLinksForNodes()
        {
        }
    }
}
