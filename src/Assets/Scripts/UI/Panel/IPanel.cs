/*
 * Marker interface: a panel is a UI element with nothing added.
 */
namespace Assets.Scripts.UI.Panel
{
	public interface IPanel : IUIElement
	{
	}
}
