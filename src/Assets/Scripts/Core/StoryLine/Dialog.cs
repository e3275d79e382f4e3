/*
 * Holds an ordered list of speeches for one dialog, read either through a forward cursor or by
 * index; constructing it raises OnDialogReady.
 */
using Assets.Scripts.System.Application;
using System.Collections.Generic;

namespace Assets.Scripts.Core.Storyline
{
    public class Dialog : IDialog
    {
        private string m_dialogId;
        /// <summary>
        /// Cursor for GetNextSpeech; -1 means nothing has been read yet.
        /// </summary>
        private int m_index = -1;
        private List<ISpeech> m_speeches;
        private string [] m_speakers;
        
        public Dialog(string dialogId, string[] speakers, List<ISpeech> speeches)
        {
            m_dialogId = dialogId;
            m_speeches = speeches;
            m_speakers = speakers;
            
            // The event fires from the constructor, so the dialog is reported ready as soon as the
            // object exists.
            ApplicationContainer.Instance.EventHolder.OnDialogReady();
        }
        
        #region IDialog implementation

        public string DialogID 
        {
            get
            {
                return m_dialogId;
            }
        }
        
        public int Length
        {
            get
            {
                return m_speeches.Count;
            }
        }

        public string[] Speakers
        {
            get
            {
                return m_speakers;
            }
        }
        
        public ISpeech GetNextSpeech()
        {
            // Advancing first makes the first call return element 0. With two speeches the calls
            // return speech 0, then speech 1, then null on every later call, while the cursor
            // keeps growing.
            m_index++;
            if (m_index < m_speeches.Count)
            {
                return m_speeches[m_index];
            }
            
            return null;
        }

        /// <summary>
        /// Does not move the cursor; an index outside the list throws ArgumentOutOfRangeException.
        /// </summary>
        public ISpeech GetSpeech(int index)
        {
            return m_speeches[index];
        }

        public int IndexOf(ISpeech item)
        {
            return m_speeches.IndexOf(item);
        }

        #endregion
    }
}
