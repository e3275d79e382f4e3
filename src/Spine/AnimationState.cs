/*
 * Blend and direction settings used when mixing Spine animations.
 */
namespace Spine {
	public enum MixBlend {
		Setup, First, Replace, Add
	}

	public enum MixDirection {
		In, Out
	}
} 
