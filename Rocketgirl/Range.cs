/*
 * Holds a plain pair of float bounds; Min ≤ Max is not checked.
 */
using System;

namespace Rocketgirl {
	public struct Range {
		public float Min;
		public float Max;

		public Range(float min, float max) {
			Min = min;
			Max = max;
		}
	}
}
