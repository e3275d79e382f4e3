/*
 * Hold and movement states of match-three items; Item_None is 0.
 */
namespace Assets.Scripts.System.Application
{
	public enum ItemHoldType
	{
		Item_None,
		Item_Stay,
		Item_Move,
		Item_Match,
		Item_Hold_Visible,
		Item_Hold_Not_Visible,
		Item_Can_Move_Down,
		Item_Can_Move_Diagonal
	}
}
