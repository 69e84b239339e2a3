// Stands in for the phone's System.Windows.Media.Animation.RepeatBehavior (Silverlight).
namespace System.Windows.Media.Animation
{
    public struct RepeatBehavior
    {
        private readonly double count;
        private readonly TimeSpan duration;
        private readonly int kind; // 0 count, 1 duration, 2 forever

        public RepeatBehavior(double count) { this.count = count; duration = TimeSpan.Zero; kind = 0; }
        public RepeatBehavior(TimeSpan duration) { count = 0; this.duration = duration; kind = 1; }
        private RepeatBehavior(int kind) { count = 0; duration = TimeSpan.Zero; this.kind = kind; }

        public static RepeatBehavior Forever { get { return new RepeatBehavior(2); } }
        public bool HasCount { get { return kind == 0; } }
        public bool HasDuration { get { return kind == 1; } }
        public double Count { get { return count; } }
        public TimeSpan Duration { get { return duration; } }

        public static bool operator ==(RepeatBehavior a, RepeatBehavior b) { return a.kind == b.kind && a.count == b.count && a.duration == b.duration; }
        public static bool operator !=(RepeatBehavior a, RepeatBehavior b) { return !(a == b); }
        public override bool Equals(object o) { return o is RepeatBehavior && this == (RepeatBehavior)o; }
        public override int GetHashCode() { return count.GetHashCode() ^ duration.GetHashCode() ^ kind; }
        public override string ToString() { return kind == 2 ? "Forever" : kind == 1 ? duration.ToString() : count + "x"; }
    }
}
