/*
 * A data record for one line of a dialog: its dialog and speech IDs, an extra attribute string,
 * and the conditions attached to it, all fixed at construction.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Core.Storyline
{
    public class Speech : ISpeech
    {
        private string m_dialogID;
        private string m_speechId;
        private string m_attribute;

        private List<IStoryCondition> m_conditions;

        public Speech(string dialogID, string speechId, string attribute, List<IStoryCondition> conditions)
        {
            m_dialogID = dialogID;
            m_speechId = speechId;
            m_attribute = attribute;
            m_conditions = conditions;
        }

        #region ISpeech implementation
        public string DialogID 
        {
            get
            {
                return m_dialogID;
            }
        }

        public string SpeechID
        {
            get
            {
                return m_speechId;
            }
        }

        /// <summary>
        /// Exposes the constructor's attribute argument under the ISpeech name ExtraData.
        /// </summary>
        public string ExtraData
        {
            get
            {
                return m_attribute;
            }
        }

        /// <summary>
        /// Returns the stored list itself, so changes made through it affect this speech.
        /// </summary>
        public List<IStoryCondition> Conditions 
        {
            get
            {
                return m_conditions;
            }
        }

        #endregion

        /// <summary>
        /// Returns the speech ID followed by ":.", for example "s1:.".
        /// </summary>
        public override string ToString()
        {
            return SpeechID + ":.";
        }
    }
}
