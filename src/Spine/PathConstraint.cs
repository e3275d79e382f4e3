/*
 * Spacing, rotation and position modes for Spine path constraints.
 */
namespace Spine {
	public enum SpacingMode {
		Length, Fixed, Percent
	}

	public enum RotateMode {
		Tangent, Chain, ChainScale
	}

	public enum PositionMode {
		Fixed, Percent
	}
}
