/*
 * Kinds of progress; HiddenObject is 0, so it is the default.
 */
namespace Assets.Scripts.System.Application
{
	public enum ProgresType
	{
		HiddenObject,
		None,
		All,
		Story,
		Substitute
	}
}
