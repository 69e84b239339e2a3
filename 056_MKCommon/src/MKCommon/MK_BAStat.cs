/*
 * Plain holder for bandwidth-adaptation statistics: total and dropped frame counts as doubles plus
 * a time value, each exposed through a get/set pair that reads or writes the public field
 * directly.
 */
using ElvaZo;

namespace MKCommon {
  public class MK_BAStat {
    public double mTotal;
    public double mDropped;
    public MK_FracS64 mTime;

    public MK_BAStat() { }

    public double MK_BAStat_GetTotalFrames() { return mTotal; }
    public void MK_BAStat_SetTotalFrames(double aTotal) { mTotal = aTotal; }
    public double MK_BAStat_GetDroppedFrames() { return mDropped; }
    public void MK_BAStat_SetDroppedFrames(double aDropped) { mDropped = aDropped; }
    public MK_FracS64 MK_BAStat_GetTime() { return mTime; }
    public void MK_BAStat_SetTime(MK_FracS64 aTime) { mTime = aTime; }
  }
}
