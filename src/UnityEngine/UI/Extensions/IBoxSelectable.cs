/*
 * An item that box selection can mark selected or preselected by its Transform.
 */
namespace UnityEngine.UI.Extensions 
{
	public interface IBoxSelectable
	{
		bool selected { get; set; }
		bool preSelected { get; set; }
		Transform transform { get; }
	}
}
