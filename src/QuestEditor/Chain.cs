/*
 * Holds a chain of quests read from XML and rebuilds the in-memory links between them. LoadXML
 * deserializes a chain from bytes; MakeLinks must be called afterwards. MakeLinks fills each
 * quest's next and previous lists from its comma-separated Next ids and collects the quests that
 * have no predecessor in listFirst. SaveXML writes the chain back under Resources/Story/Quests,
 * using the name field as the file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace QuestEditor
{
    [XmlRoot(ElementName = "chain")]
    public class Chain
    {
        /// <summary>
        /// Not serialized, so a loaded chain has an empty name until the caller sets one before
        /// SaveXML.
        /// </summary>
        [XmlIgnore]
        public string name = string.Empty;

        [XmlIgnore]
        public List<Quest> listFirst = new List<Quest>();
        
        public Chain() { }

        [XmlAttribute(AttributeName = "editor")]
        public bool HasEditorInfo { get; set; }
        
        [XmlElement(ElementName = "quest")]
        public List<Quest> Quest { get; set; }

        public static Chain LoadXML(byte[] bytes)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Chain));
            // DTD declarations are skipped and, with no resolver, no external resources are
            // fetched while reading.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            
            using (var memoryStrem = new MemoryStream(bytes))
            using (XmlReader reader = XmlReader.Create(memoryStrem, settings))
            {
                return serializer.Deserialize(reader) as Chain;
            }
            
        }

        public void SaveXML()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Chain));

            // The false argument overwrites any existing file of that name instead of appending to
            // it.
            TextWriter writer = new StreamWriter(Application.dataPath + "/Resources/Story/Quests/" + name + ".xml", false, Encoding.UTF8);
            serializer.Serialize(writer, this);
            writer.Close();
        }

        public void MakeLinks()
        {
            // Clearing every list first lets MakeLinks run repeatedly without creating duplicate
            // links.
            foreach (Quest quest in this.Quest)
            {
                quest.listNext.Clear();
                quest.listPrev.Clear();
            }

            foreach (Quest quest in this.Quest)
            {
                if (quest.Next != null && quest.Next.Length > 0)
                {
                    // The string is split on commas without trimming. For example, "q2,q3" links
                    // to q2 and q3, but "q2, q3" looks up " q3". Ids that match no quest give
                    // null, which MakeLinkTo skips.
                    string[] arrayNames = quest.Next.Split(',');
                    if (arrayNames != null)
                    {
                        for (int i = 0; i < arrayNames.Length; i++)
                        {
                            quest.MakeLinkTo(GetQuestByName(arrayNames[i]));
                        }
                    }
                }
            }

            listFirst.Clear();
            // Roots are quests with no incoming link. In a chain that is one closed cycle,
            // listFirst ends up empty.
            foreach (Quest quest in this.Quest)
            {
                if (quest.listPrev.Count <= 0)
                    listFirst.Add(quest);
            }
        }

        /// <summary>
        /// Linear search by Id that returns the first match, or null when there is none.
        /// </summary>
        public Quest GetQuestByName(string name)
        {
            foreach (Quest quest in this.Quest)
            {
                if (quest.Id == name)
                {
                    return quest;
                }
            }
            return null;
        }
    }
}
