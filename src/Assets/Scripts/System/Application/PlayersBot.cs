/*
 * Player slots numbered from 1; no member has value 0.
 */
namespace Assets.Scripts.System.Application
{
	public enum PlayersBot
	{
		player_1 = 1,
		player_2,
		player_3,
		player_4,
		player_5,
		player_6,
		player_7,
		player_8,
		player_9
	}
}
