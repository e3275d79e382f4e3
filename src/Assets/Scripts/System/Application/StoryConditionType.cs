/*
 * Conditions a story node checks before it can be passed.
 */
namespace Assets.Scripts.System.Application
{
	public enum StoryConditionType
	{
		PaidByCurrency,
		VariableLess,
		VariableMore,
		VariableEqual,
		NodePassed,
		PreDialog,
		MinigameComplete,
		DialogComplete
	}
}
