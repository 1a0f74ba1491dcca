/*
 * Gives every caller one shared, lazily created Random. OneIn scales its odds by the frame-rate
 * factor, so OneIn(60) at factor 1 is a one-in-sixty chance per call. NextFloat stretches
 * NextDouble's [0, 1) onto [min, max).
 */
using System;

namespace RighteousRocket {
    class Randomizer {
        public static Random Instance {
            get {
                if (instance == null) {
                    instance = new Random();
                }

                return instance;
            }
        }

        static Random instance;

        public static bool CoinFlip() {
            return Instance.Next(2) == 0;
        }

        public static bool OneIn(int odds) {
            return Instance.Next((int)(odds * ScreenDimensions.FrameRateScaleFactor)) == 0;
        }

        public static float NextFloat(float min, float max) {
            return (float) Instance.NextDouble() * (max - min) + min;
        }
    }

    // Sexy little struct for ranges.
    public struct Range {
        public float Min;
        public float Max;

        public Range(float min, float max) {
            Min = min;
            Max = max;
        }
    }
}
