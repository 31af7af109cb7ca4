/*
 * Flag values combine bits: OnlyTranslation 7 is 1|2|4 and NoScaleOrReflection 6 is 2|4.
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
