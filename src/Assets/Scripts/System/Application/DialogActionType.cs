/*
 * Kinds of actions a dialog step can perform, such as changing the background, showing windows or
 * moving speakers.
 */
namespace Assets.Scripts.System.Application
{
	public enum DialogActionType
	{
		TransitToBackground,
		SetBackground,
		ShowLetter,
		ShowNewTask,
		ShowAreaPrevievWindow,
		ShowBlackScreen,
		SpeakerOut,
		SpeakerIn,
		SetPositionLeft,
		ShowExpertOpinionWindow,
		ShowZoom
	}
}
