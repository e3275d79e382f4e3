/*
 * Gradient directions, and whether a gradient is applied globally or locally.
 */
namespace UnityEngine.UI.Extensions
{
	public enum GradientDir
	{
		Vertical,
		Horizontal,
		DiagonalLeftToRight,
		DiagonalRightToLeft
	}

	public enum GradientMode
	{
		Global,
		Local
	}
}
