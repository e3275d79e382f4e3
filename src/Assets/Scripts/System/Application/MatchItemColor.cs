/*
 * Colors of match-three items; NONE is 0, the default value.
 */
namespace Assets.Scripts.System.Application
{
    public enum MatchItemColor
	{
		NONE,
		WHITE,
		BLUE,
		RED,
		GREEN,
		PURPLE,
		YELLOW
	}
}
