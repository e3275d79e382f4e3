/*
 * Loads history entries from XML through FileManager when it is constructed. It then picks the
 * avatar id shown for a given line of a chapter's opening or closing text.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.System.DataBase.Models.History
{
    public class HistoryProgress
    {
        // Fields
        private List<HistoryModel> m_historyModels;

        // Initializer
        public HistoryProgress()
        {
            m_historyModels = Singleton<ApplicationContainer>.Instance.DataBaseHolder.FileManager.ReadXMLHistoryModels(Singleton<ApplicationContainer>.Instance.GlobalConst.NAME_XML_HISTORY);
        }

        // Public methods
        public int GetAvatarId(int chapter, bool isBegin, int stringIndex)
        {
            // Stored Chapter values are compared one higher than the argument, so chapter 0 looks
            // up the entry with Chapter 1.
            chapter = chapter + 1;

            HistoryModel historyModel = m_historyModels.Find(item => item.Chapter == chapter && item.IsBegin == isBegin);

            if (historyModel != null && stringIndex < historyModel.AvatarIdList.Count)
            {
                return historyModel.AvatarIdList[stringIndex];
            }

            // If no entry matches, or stringIndex is past the end of its list, the avatar id is 1.
            return 1; 
        }
    }
}
