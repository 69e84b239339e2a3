using System;
using System.Linq;
using System.Windows.Media.Animation;

namespace Raldavan.Animation.Repeat {
    /// <summary>
    /// Base class for defining repeat behavior of animations.
    /// </summary>
    public abstract class RepeatBase {

        /// <summary>
        /// Initializes a new instance of the <see cref="RepeatBase"/> class.
        /// </summary>
        public RepeatBase() {
        }

        /// <summary>
        /// creats a repeat behavior.
        /// </summary>
        public abstract RepeatBehavior CreateRepeatBehavior();

        /// <summary>
        /// Sets the repeat behavior on the specified animation timeline.
        /// </summary>
        /// <param name="timeline">The timeline.</param>
        public virtual void SetRepeatBehavior(Timeline timeline) {
            // A new RepeatBehavior is created and assigned on every call; the timeline gets a
            // value, not a link to this object.
            timeline.RepeatBehavior = this.CreateRepeatBehavior();
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj) {
            // The base keeps reference equality; subclasses define equality by their value.
            return base.Equals(obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Defines a repeat based on the number of repeat cycles.
    /// </summary>
    public class CountRepeat : RepeatBase {

        /// <summary>
        /// Initializes a new instance of the <see cref="CountRepeat"/> class.
        /// </summary>
        /// <param name="count">The count.</param>
        public CountRepeat(Int32 count) {
            Count = count;
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        public int Count { get; private set; }


        /// <summary>
        /// Creats a repeat behavior.
        /// </summary>
        public override RepeatBehavior CreateRepeatBehavior() {
            // RepeatBehavior(double) takes an iteration count, so 3 means three full cycles;
            // Silverlight rejects negative counts.
            RepeatBehavior b = new RepeatBehavior(this.Count);
            return b;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        /// <filterpriority>2</filterpriority>
        public override bool Equals(object obj) {
            // Comparison uses "as", so an instance of a subclass of CountRepeat can still compare
            // equal.
            CountRepeat other = obj as CountRepeat;
            if (other == null)
                return false;
            return other.Count.Equals(this.Count);
        }
        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode() {
            // The hash uses the same field as Equals, keeping equal instances in the same hash
            // bucket.
            return this.Count.GetHashCode();
        }
    }

    /// <summary>
    /// Defines a repeat based on the time period.
    /// </summary>
    public class TimeRepeat : RepeatBase {

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeRepeat"/> class.
        /// </summary>
        /// <param name="duration">The duration.</param>
        public TimeRepeat(double duration) {
            Duration = duration;
        }

        /// <summary>
        /// Gets the duration in seconds.
        /// </summary>
        public double Duration { get; private set; }


        /// <summary>
        /// Creats a repeat behavior.
        /// </summary>
        public override RepeatBehavior CreateRepeatBehavior() {
            // Duration is in seconds; 1.5 becomes a 1.5 s total repeat span, regardless of how
            // long one cycle lasts.
            RepeatBehavior b = new RepeatBehavior(TimeSpan.FromSeconds(this.Duration));
            return b;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        /// <filterpriority>2</filterpriority>
        public override bool Equals(object obj) {
            TimeRepeat other = obj as TimeRepeat;
            if (other == null)
                return false;
            // Exact double comparison: durations that differ only by rounding, such as 0.1+0.2 and
            // 0.3, are not equal.
            return other.Duration == this.Duration;
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode() {
            // The hash matches the exact-equality rule used by Equals.
            return this.Duration.GetHashCode();
        }
    }
}
