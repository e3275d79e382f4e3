/*
 * Data for one chapter's opening or closing part: the chapter number, whether it is the opening,
 * and avatar ids listed by text line.
 */
using System.Collections.Generic;

namespace Assets.Scripts.System.DataBase.Models.History
{
    public class HistoryModel
    {
        private int m_chapter;
        private bool m_isBegin = true;
        /// <summary>
        /// Starts empty, so a lookup by line index falls back instead of failing on a fresh model.
        /// </summary>
        private List<int> m_avatarIdList = new List<int>();

        public int Chapter
        {
            get { return m_chapter; }
            set { m_chapter = value; }
        }

        public List<int> AvatarIdList
        {
            get { return m_avatarIdList; }
            set { m_avatarIdList = value; }
        }

        public bool IsBegin
        {
            get { return m_isBegin; }
            set { m_isBegin = value; }
        }
    }
}
