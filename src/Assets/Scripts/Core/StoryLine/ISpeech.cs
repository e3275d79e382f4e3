/*
 * One speech of a dialog: its dialog and speech ids, extra data and conditions.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Core.Storyline
{
    public interface ISpeech
    {
        string DialogID { get; }
        string SpeechID { get; }
        string ExtraData { get; }
        List<IStoryCondition> Conditions { get; }
    }
}
