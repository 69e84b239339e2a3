// Stands in for the phone's System.Windows.Media.Animation.KeyTime (Silverlight).
namespace System.Windows.Media.Animation
{
    public struct KeyTime
    {
        private readonly TimeSpan timeSpan;

        private KeyTime(TimeSpan timeSpan) { this.timeSpan = timeSpan; }

        public TimeSpan TimeSpan { get { return timeSpan; } }

        public static KeyTime FromTimeSpan(TimeSpan timeSpan) { return new KeyTime(timeSpan); }
        public static implicit operator KeyTime(TimeSpan timeSpan) { return new KeyTime(timeSpan); }
        public static bool operator ==(KeyTime a, KeyTime b) { return a.timeSpan == b.timeSpan; }
        public static bool operator !=(KeyTime a, KeyTime b) { return a.timeSpan != b.timeSpan; }
        public override bool Equals(object o) { return o is KeyTime && this == (KeyTime)o; }
        public override int GetHashCode() { return timeSpan.GetHashCode(); }
    }
}
