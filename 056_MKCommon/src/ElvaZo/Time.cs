/*
 * Time values are 64-bit fixed point, with whole seconds in the upper 32 bits and the fraction in
 * the lower 32. MK_Time_Init converts counts of 1/aRes seconds into this form, and MK_Time_Scale
 * converts back to aNum/aDen units.
 */
using System;

namespace ElvaZo
{
    public class Time
    {
        /// <summary>
        /// 1500 with aRes 1000 gives (1 &lt;&lt; 32) + (500 &lt;&lt; 32) / 1000 = 0x180000000,
        /// which is 1.5 s.
        /// </summary>
        public static long MK_Time_Init(long aTime, uint aRes, bool aRnd) { return ((aTime / aRes) << 32) + ((aTime % aRes << 32) + (aRnd ? aRes >> 1 : 0)) / aRes; }

        public static long MK_Time_Scale(long aTime, long aNum, uint aDen, bool aRnd) { return ((aTime >> 32) * aNum + (((aTime & 0xFFFFFFFF) * aNum + (aRnd ? (long)aDen << 31 : 0)) >> 32)) / aDen; }

        public static double MK_Time_ToFP(long aTime) { return ((double)aTime) / 4.294967296e9d; /* 2^32 */ }

        public static long MK_Time_Now()
        {
            // Masking TickCount with int.MaxValue keeps the count non-negative after it wraps, so
            // the value falls back toward zero rather than going negative.
            return (Time.MK_Time_Init((System.Environment.TickCount & int.MaxValue), 1000, false));
        }

        public static int MK_Tick_Now() { return (System.Environment.TickCount); }
    }
}
