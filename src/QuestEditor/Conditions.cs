/*
 * Groups condition elements under one conditions element; each condition child becomes an entry in
 * Condition, in document order.
 */
using Assets.Scripts.System.Application;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace QuestEditor
{
    [XmlRoot(ElementName = "conditions")]
    public class Conditions 
    {
	    [XmlElement(ElementName = "condition")]
	    public List<Condition> Condition { get; set; }
    }
}
