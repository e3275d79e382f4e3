/*
 * Actions a story node can run, covering variables, windows, choices, quest completion and map
 * pins.
 */
namespace Assets.Scripts.System.Application
{
	public enum StoryActionType
	{
		SetVariable,
		IncreaseVariable,
		DecreaseVariable,
		ShowToolPrevievWindow,
		ShowJournalWindow,
		MakeAChoice,
		ShowBlackScreen,
		CompleteQuest,
		ShowDialog,
		OpenMapPin,
		CloseMapPin,
		ShowMapPin,
		UnlockStarbuildingChapter
	}
}
