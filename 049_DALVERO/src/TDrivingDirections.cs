/*
 * Holds no data; ToString returns the same fixed text every time.
 */
using System;

namespace DALVERO
{
    public class TDrivingDirections
    {
        public override String ToString() {
            return "TDrivingDirections]";
        }
    }
}
