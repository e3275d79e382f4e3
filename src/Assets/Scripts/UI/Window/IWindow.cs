/*
 * A UI element that also exposes its Transform and whether it is modal.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Window
{
	public interface IWindow : IUIElement
	{
		Transform transform { get; }
		bool IsModal { get; }
	}
}
