/*
 * Groups action elements under one actions element; each action child becomes an entry in Action,
 * in document order.
 */
using Assets.Scripts.System.Application;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace QuestEditor 
{
    [XmlRoot(ElementName = "actions")]
    public class Actions 
    {
        [XmlElement(ElementName = "action")]
        public List<Action> Action { get; set; }
    }
}
