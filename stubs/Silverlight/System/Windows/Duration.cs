// Stands in for the phone's System.Windows.Duration (Silverlight).
namespace System.Windows
{
    public struct Duration
    {
        private readonly TimeSpan timeSpan;
        private readonly int kind; // 0 time span, 1 automatic, 2 forever

        public Duration(TimeSpan timeSpan)
        {
            this.timeSpan = timeSpan;
            kind = 0;
        }

        private Duration(int kind)
        {
            timeSpan = TimeSpan.Zero;
            this.kind = kind;
        }

        public static Duration Automatic { get { return new Duration(1); } }
        public static Duration Forever { get { return new Duration(2); } }
        public bool HasTimeSpan { get { return kind == 0; } }

        public TimeSpan TimeSpan
        {
            get
            {
                if (kind != 0) throw new InvalidOperationException("This Duration has no TimeSpan.");
                return timeSpan;
            }
        }

        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
        public static bool operator ==(Duration a, Duration b) { return a.kind == b.kind && a.timeSpan == b.timeSpan; }
        public static bool operator !=(Duration a, Duration b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Duration && this == (Duration)obj; }
        public override int GetHashCode() { return timeSpan.GetHashCode() ^ kind; }
        public override string ToString() { return kind == 1 ? "Automatic" : kind == 2 ? "Forever" : timeSpan.ToString(); }
    }
}
