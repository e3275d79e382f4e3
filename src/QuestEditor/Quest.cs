/*
 * Maps a quest node with conditions, actions, editor position, width and color index. Its Next
 * attribute holds the comma-separated ids of the quests that follow it. listNext and listPrev are
 * runtime links that MakeLinkTo and RemoveLinkTo update on both ends together. AddLinkTo and
 * RemoveLinkTo also rewrite Next from listNext, so the saved attribute matches the links.
 * QuestType parses Type and defaults to Common.
 */
using Assets.Scripts.System.Application;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace QuestEditor
{
    [XmlRoot(ElementName = "quest")]
    public class Quest
    {
        [XmlIgnore]
        private QuestType questType;

        [XmlIgnore]
        public List<Quest> listNext = new List<Quest>();
        [XmlIgnore]
        public List<Quest> listPrev = new List<Quest>();

        public Quest()
        {
            // Goes through the setter, so Type starts as "Common"; the deserializer overwrites it
            // when the attribute is present.
            QuestType = QuestType.Common;
        }

	    [XmlElement(ElementName = "conditions")]
	    public Conditions Conditions { get; set; }

	    [XmlElement(ElementName = "actions")]
	    public Actions Actions { get; set; }

	    [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }

        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; }

        [XmlAttribute(AttributeName = "next")]
        public string Next { get; set; }

        [XmlAttribute(AttributeName = "x")]
        public int X { get; set; }

        [XmlAttribute(AttributeName = "y")]
        public int Y { get; set; }

        [XmlAttribute(AttributeName = "width")]
        public int Width { get; set; }

        [XmlAttribute(AttributeName = "colorIndex")]
        public int ColorIndex { get; set; }
        
        [XmlIgnore]
        public QuestType QuestType {

            get{
            
                if (Type == string.Empty || Type == null)
                    return QuestType.Common;

                return (QuestType)(Enum.Parse(typeof(QuestType), Type));
            }

            set{
            
                Type = value.ToString();
                this.questType = value;
            }
        }

        /// <summary>
        /// Checks both directions, so it returns true if either quest links to the other.
        /// </summary>
        public bool HasConnectionTo(Quest to)
        {
            for (int i = 0; i < listNext.Count; i++)
            {
                if (listNext[i] == to)
                {
                    return true;
                }
            }

            for (int i = 0; i < listPrev.Count; i++)
            {
                if (listPrev[i] == to)
                {
                    return true;
                }
            }
            return false;
        }

        public void AddLinkTo(Quest quest)
        {
            if(quest == null)
                return;

            // MakeLinkTo adds a link without checking for an existing one, so adding q2 twice
            // gives Next "q2,q2".
            MakeLinkTo(quest);
            RegenerateNext();
        }

        /// <summary>
        /// Updates only the lists, not Next; Chain.MakeLinks relies on this because it reads Next
        /// as its source.
        /// </summary>
        public void MakeLinkTo(Quest quest)
        {
            if (quest != null)
            {
                this.listNext.Add(quest);
                quest.listPrev.Add(this);
            }
        }

        public void RemoveLinkTo(Quest to)
        {
            if (to == null)
                return;

            if (to == this)
                return;

            // List.Remove drops only the first matching entry on each side.
            listNext.Remove(to);
            to.listPrev.Remove(this);

            RegenerateNext();
        }
        
        /// <summary>
        /// Each predecessor rebuilds Next from its listNext, which reads this quest's current Id,
        /// so their strings reflect a changed Id.
        /// </summary>
        public void RegenerateLinksForPrevQuests()
        {
            foreach (Quest prevQuest in listPrev)
            {
                if(prevQuest != null)
                    prevQuest.RegenerateNext();
            }
        }

        /// <summary>
        /// Joins the ids in listNext order. For example, links to q2 and q5 give "q2,q5", and no
        /// links give an empty string.
        /// </summary>
        public void RegenerateNext()
        {
            Next = string.Empty;

            for (int i = 0; i < listNext.Count; i++)
            {
                if (i == 0)
                    Next = listNext[i].Id;
                else
                    Next = Next + "," + listNext[i].Id;
            }
        }
    }
}
