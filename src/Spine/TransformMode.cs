/*
 * Bit flags for transform modes; OnlyTranslation, 7, combines 1 and 6.
 */
using System;

namespace Spine {
	[Flags]
	public enum TransformMode {
		Normal = 0,
		OnlyTranslation = 7,
		NoRotationOrReflection = 1,
		NoScale = 2,
		NoScaleOrReflection = 6
	}
}
