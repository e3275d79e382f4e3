/*
 * Groups storyline action elements under one actions element, in document order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace QuestEditor.Storyline
{
    [XmlRoot(ElementName = "actions")]
    public class Actions 
    {
        [XmlElement(ElementName = "action")]
        public List<Action> Action { get; set; }
    }
}
