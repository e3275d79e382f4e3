/*
 * Delegate type for a command that takes an array of string parameters and returns a string.
 */
namespace Assets.Scripts.System.Application
{
	public delegate string CommandHandler(string[] commandparams);
}
