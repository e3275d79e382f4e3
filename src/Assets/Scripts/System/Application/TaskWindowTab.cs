/*
 * Tabs of the task window: Quest, Task and Journal.
 */
namespace Assets.Scripts.System.Application
{
	public enum TaskWindowTab
	{
		Quest,
		Task,
		Journal
	}
}
