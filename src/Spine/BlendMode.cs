/*
 * Blend modes available to Spine slots when rendering.
 */
namespace Spine {
	public enum BlendMode {
		Normal, Additive, Multiply, Screen
	}
}
