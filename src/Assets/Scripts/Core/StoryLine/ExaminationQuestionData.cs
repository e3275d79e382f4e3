/*
 * Holds an exam question's key and text together with the conditions and actions tied to that
 * question, all read-only after construction.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Core.Storyline
{
    public class ExaminationQuestionData
    {
        private string m_questionKey;
        private string m_questionValue;
        private List<IStoryCondition> m_conditions;
        private List<StoryAction> m_actions;

        public ExaminationQuestionData(string key, string value, List<IStoryCondition> conditions, List<StoryAction> actions)
        {
            m_questionKey = key;
            m_questionValue = value;
            // The lists are stored as given, neither copied nor sorted, so later changes made by
            // the caller show through the getters.
            m_conditions = conditions;
            m_actions = actions;
        }

        public string QuestionKey 
        {
            get
            {
                return m_questionKey;
            }
        }

        public string QuestionValue
        {
            get
            {
                return m_questionValue;
            }
        }

        /// <summary>
        /// Returns the stored list itself, so callers can change its contents.
        /// </summary>
        public List<IStoryCondition> Conditions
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
    }
}
