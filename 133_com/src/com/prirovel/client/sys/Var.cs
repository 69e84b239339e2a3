/*
 * Animated integer value that can be set at a time directly or by spline, read at a time, and
 * flagged for change and animation.
 */
namespace com.prirovel.client.sys
{
    public interface Var
    {
        int getValue();
        int getValueAtTime(int time);
        void setValueAtTime(int t, SysSpline sysSpline);
        void setValueAtTime(int t, int p);
        bool needsAnimation { get; set; }
        bool hasChanged { get; set; }
        System.Windows.Media.Animation.Timeline getAnimation();
        int onscreenTime { get; set; }
    }
}
