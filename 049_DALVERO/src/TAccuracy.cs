/*
 * Accuracy figures made of a major and a minor radius, an angle and a confidence value; ToString
 * prints all four on one line.
 */
using System;

namespace DALVERO
{
    public class TAccuracy
    {
        public int majorRadius { get; set; }

        public int minorRadius { get; set; }

        public double confidence { get; set; }

        public double angle { get; set; }

        public override String ToString() {
            return "[TAccuracy] majorRadius=" + majorRadius + ", minorRadius=" + minorRadius + ", confidence=" + confidence + ", angle=" + angle;
        }
    }
}
