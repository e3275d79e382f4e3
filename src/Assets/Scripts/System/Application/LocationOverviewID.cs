/*
 * Location overview identifiers; none is 0 and location is 1.
 */
namespace Assets.Scripts.System.Application
{
	public enum LocationOverviewID
	{
		none,
		location
	}
}
