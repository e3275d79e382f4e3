/*
 * A dialog: its id, length and speakers, with speeches reached by index or in turn.
 */
namespace Assets.Scripts.Core.Storyline
{
    public interface IDialog
    {
        string DialogID { get; }
        int Length { get; }
        string[] Speakers { get; }

        ISpeech GetNextSpeech();
        ISpeech GetSpeech(int index);
        int IndexOf(ISpeech speech);
    }
}
