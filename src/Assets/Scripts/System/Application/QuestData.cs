/*
 * Status and type of a quest. Unknown and Common, each with value 0, are the defaults of unset
 * fields.
 */
namespace Assets.Scripts.System.Application
{
	public enum QuestStatus
	{
		Unknown,
		Opened,
		Completed,
		Failed
	}
	public enum QuestType
	{
		Common,
		Hidden,
		GOTO,
		Inspection,
		ToolInspection,
		Dialogue,
		Examination,
		Radlock,
		LocationOverviev,
		AssemblyPuzzle,
		DecryptionPuzzle,
		FingerprintPick,
		FingerprintCompare
	}
}
