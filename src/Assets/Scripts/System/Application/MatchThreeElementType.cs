/*
 * Codes for match-three board elements. Values are set explicitly in scattered ranges, and each
 * member without an initializer takes the previous member's value plus one, so declaration order
 * is not numeric order. Code that stores or compares these codes must rely on the numbers, not on
 * member position.
 */
namespace Assets.Scripts.System.Application
{
	public enum MatchThreeElementType
	{
		M3_None = -1,
		M3_Absent_Cell,
		M3_Emty_Cell,
		M3_Cell,
		M3_Factory,
		M3_Emty_Item,
		/// <summary>
		/// M3_Chip_White through M3_Chip_Yellow follow on as 101 to 106.
		/// </summary>
		M3_Ramdom_Chip = 100,
		M3_Chip_White,
		M3_Chip_Blue,
		M3_Chip_Red,
		M3_Chip_Green,
		M3_Chip_Purple,
		M3_Chip_Yellow,
		M3_Anchor = 200,
		M3_Anchor_Getter = 601,
		/// <summary>
		/// M3_Bomb_1 is 154, so M3_Bomb_2 to M3_Bomb_4 are 155 to 157 and M3_Rainbow is 158.
		/// </summary>
		M3_Bomb_1 = 154,
		M3_Bomb_2,
		M3_Bomb_3,
		M3_Bomb_4,
		M3_Rainbow,
		M3_Freak = 208,
		M3_Box_1 = 305,
		M3_Box_2,
		M3_Box_3,
		M3_Rock_Ore_1 = 313,
		M3_Rock_Ore_2 = 312,
		M3_Rock_Ore_3 = 25,
		M3_Bear = 26,
		M3_Ice_1 = 310,
		M3_Ice_2 = 311,
		M3_Chain_1 = 303,
		M3_Chain_2,
		M3_Grass_1 = 351,
		M3_Grass_2,
		M3_Grass_3 = 33,
		M3_Clouds = 350,
		M3_Slim = 353,
		M3_Darkness = 309,
		M3_Gnome = 400,
		M3_Emty_Tile = 38,
		M3_Box_4 = 308,
		M3_Main_Feather = 40,
		M3_Ore_Icon = 41,
		M3_Portal_IN = 500,
		M3_Portal_OUT,
		M3_Carton_Box_1 = 300,
		M3_Carton_Box_2,
		M3_Carton_Box_3,
		M3_ItemAddMove = 207,
		M3_Generator = 550,
		M3_Balloon_White = 201,
		M3_Balloon_Blue,
		M3_Balloon_Red,
		M3_Balloon_Green,
		M3_Balloon_Purple,
		M3_Balloon_Yellow,
		M3_Balloon_Target = 210,
		M3_Balloon_Generator = 602
	}
}
