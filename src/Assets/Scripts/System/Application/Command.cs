/*
 * Holds a handler with parameter candidates and a multiple-arguments flag.
 */
namespace Assets.Scripts.System.Application
{
    internal class Command
    {
        public CommandHandler handler;
        public string[] paramCandidates;
        public bool multipleArgs;
    }
}
