/*
 * Story root element, made of an editor flag attribute and the node elements in document order.
 */
using Assets.Scripts.System.Application;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

namespace QuestEditor.Storyline 
{
    [XmlRoot(ElementName = "story")]
    public class Story
    {
        public Story() { }

        [XmlAttribute(AttributeName = "editor")]
        public bool HasEditorInfo { get; set; }

        [XmlElement(ElementName = "node")]
        public List<Node> Node { get; set; }
    }
}
