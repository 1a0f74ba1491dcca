/*
 * Provides a single shared Random, created lazily, with helpers for coin flips, frame-rate-scaled
 * odds and float ranges.
 */
using System;

namespace Rocketgirl {
	class Randomizer {
		private static Random instance;
		public static Random Instance {
			get {
				if (instance == null) {
					instance = new Random();
				}

				return instance;
			}
		}

		public static bool CoinFlip() {
			return Instance.Next(2) == 0;
		}

		public static bool OneIn(int odds) {
			// The odds scale with frame rate. For example, odds 30 with factor 2 calls Next(60).
			return Instance.Next((int)(odds * ScreenDimensions.FrameRateScaleFactor)) == 0;
		}

		public static float NextFloat(float min, float max) {
			// Returns a value from min up to but not including max.
			return (float)Instance.NextDouble() * (max - min) + min;
		}

	}
}
