/*
 * A node in a quest graph: each quest holds its conditions and actions and links to following and
 * preceding quests. Links are added one at a time through AppendNext and AppendPrev, which create
 * their lists on first use and skip duplicates. PrevIsComplete gates a quest on all of its
 * predecessors, GetProgress reports the share of met conditions, and IsComplete is set from
 * outside.
 */
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using System.Text;

namespace Assets.Scripts.Core.Storyline
{
    public class Quest: IQuest
    {
        private string m_questID = string.Empty;
        private QuestType m_type = QuestType.Common;
        private bool m_isComplete = false;

        private List<IStoryCondition> m_conditions;
        private List<StoryAction> m_actions;

        protected List<IQuest> m_next;
        protected List<IQuest> m_prev;

        /// <summary>
        /// This constructor starts with an empty condition list and leaves the action list null.
        /// </summary>
        public Quest(string questID, QuestType type)
        {
            m_questID = questID;
            m_type = type;
            m_conditions = new List<IStoryCondition>();
        }

        public Quest(string questID, QuestType type, List<IStoryCondition> conditions, List<StoryAction> actions)
        {
            m_questID = questID;
            m_type = type;
            m_conditions = conditions;
            m_actions = actions;
            // Sorts the caller's lists in place with the default comparer, which throws
            // InvalidOperationException if the elements are not comparable.
            m_conditions.Sort();
            m_actions.Sort();
        }

        public string QuestID 
        { 
            get
            {
                return m_questID;
            }
        }

        public QuestType Type 
        { 
            get
            {
                return m_type;
            }
        }

        /// <summary>
        /// Stays null until AppendNext is first called.
        /// </summary>
        public List<IQuest> Next 
        { 
            get
            {
                return m_next;
            }
        } 

        /// <summary>
        /// Stays null until AppendPrev is first called.
        /// </summary>
        public List<IQuest> Previous 
        { 
            get
            {
                return m_prev;
            }
        }

        public List <IStoryCondition> Conditions 
        { 
            get
            {
                return m_conditions;
            }
        }

        public List<StoryAction> Actions 
        { 
            get
            {
                return m_actions;
            }
        }

        public bool IsComplete 
        { 
            get
            {
                return m_isComplete;
            }
            set
            {
                m_isComplete = value;
            }
        }

        public void AppendNext(IQuest next)
        {
            if(m_next == null) m_next = new List<IQuest>();
            // Contains uses the entries' default equality, so adding the same quest twice keeps
            // one link. Links are one-way: the other quest's Previous is not updated here.
            if(!m_next.Contains(next))
            {
                m_next.Add(next);
            }
        }

        public void AppendPrev(IQuest prev)
        {
            if (m_prev == null) m_prev = new List<IQuest>();
            if (!m_prev.Contains(prev))
            {
                m_prev.Add(prev);
            }
        }

        /// <summary>
        /// Returns true when there are no predecessors, including when the list was never created;
        /// otherwise it returns true only if every predecessor is complete.
        /// </summary>
        public bool PrevIsComplete()
        {
            if(Previous != null && Previous.Count > 0)
            {
                foreach (IQuest q in Previous)
                {
                    if (!q.IsComplete) return false;
                }  
            }

            return true;
        }

        /// <summary>
        /// Counts the conditions with IsComplete set and divides by the total: 2 of 3 complete
        /// gives about 0.667.
        /// </summary>
        public float GetProgress()
        {
            float sum = 0;
            foreach (IStoryCondition action in m_conditions)
            {
                if (action.IsComplete) sum++;
            }

            return sum / m_conditions.Count;
        }

        private bool AllIsComplete(List<IQuest> quests)
        {
            foreach (IQuest quest in quests)
            {
                if (!quest.IsComplete)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// With next links the text lists each ID followed by a comma and a space, for example
        /// "ID:q1 Next:q2, q3, "; without them it is just "ID:q1".
        /// </summary>
        public override string ToString()
        {
            if (m_next != null)
            {
                StringBuilder builder = new StringBuilder("ID:" + QuestID + " Next:");
                foreach (var item in m_next)
                {
                    builder.Append(item.QuestID + ", ");
                }
                return builder.ToString();
            }

            return "ID:" + QuestID;
        }
    }
}
