/*
 * Groups route elements under one routs element, in document order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace QuestEditor.Storyline
{
    [XmlRoot(ElementName = "routs")]
    public class Routs
    {
        [XmlElement(ElementName = "route")]
        public List<Route> Route { get; set; }
    }
}
