/*
 * Turns the manipulation events of a UI element into drag, flick and gesture-completed events. The
 * owner routes its manipulation events into ManipulationStarted, ManipulationDelta and
 * ManipulationCompleted. Two flags, isDrag and isPinch, carry state from one call to the next. A
 * drag starts on a delta with no pinch data, continues while deltas stay pinch-free, and ends when
 * a pinch appears or the manipulation completes. An inertial completion during a drag raises a
 * flick just before the drag ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace Nokia.Beamer.Components.Touch {
    /// <summary>
    /// Carries the final linear velocity of a flick, its dominant axis and its direction as an
    /// angle in degrees within [0, 360).
    /// </summary>
    public class FlickGestureEventArgs : EventArgs {
        public double HorizontalVelocity { get; private set; }
        public double VerticalVelocity { get; private set; }
        public Orientation Orientation { get; private set; }
        public double Angle { get; private set; }

        public FlickGestureEventArgs (double horizontalVelocity, double verticalVelocity, Orientation orientation, double angle) {
            this.HorizontalVelocity = horizontalVelocity;
            this.VerticalVelocity = verticalVelocity;
            this.Orientation = orientation;
            this.Angle = angle;
        }
    }

    public class GestureListener {
        private bool isDrag;
        private bool isPinch;
        private CompositeTransform m_transform;

        public delegate void GestureStartedEventHandler (object sender, ManipulationDeltaEventArgs e);
        public delegate void GestureDeltaEventHandler (object sender, ManipulationDeltaEventArgs e);
        public delegate void GestureEventHandler (object sender, ManipulationCompletedEventArgs e);
        public delegate void FlickGestureEventHandler (object sender, FlickGestureEventArgs e);
        public delegate void GestureCompletedEventHandler (object sender, ManipulationCompletedEventArgs e);

        public event GestureStartedEventHandler OnDragStarted;
        public event GestureDeltaEventHandler OnDragDelta;
        public event GestureEventHandler OnDragCompleted;
        public event FlickGestureEventHandler OnFlick;
        public event GestureCompletedEventHandler OnGestureCompleted;

        public GestureListener () {
            isDrag = false;
            isPinch = false;
        }

        public GestureListener (CompositeTransform transform) {
            m_transform = transform;
        }

        public void ManipulationStarted (object sender, ManipulationStartedEventArgs e) {
        }

        public void ManipulationDelta (object sender, ManipulationDeltaEventArgs e) {
            // The previous flags decide which transition this delta is: start, continue or end of
            // a drag.
            bool oldIsPinch = isPinch;
            bool oldIsDrag = isDrag;
            isPinch = e.PinchManipulation != null;
            // A delta only counts as a drag if the previous delta was not a pinch either. So after
            // a pinch lifts to one finger, the first pinch-free delta is skipped and the drag
            // starts on the next one.
            isDrag = e.PinchManipulation == null && !oldIsPinch;

            // A pinch has interrupted the drag; no completion data exists yet, so an empty
            // argument object is passed.
            if (oldIsDrag && !isDrag) {
                NotifyOnDragCompleted (sender, new ManipulationCompletedEventArgs ());
            }

            if (oldIsDrag && isDrag) {
                NotifyOnDragDelta (sender, e);
            }

            if (!oldIsDrag && isDrag) {
                NotifyOnDragStarted (sender, e);
            }
        }

        public void ManipulationCompleted (object sender, ManipulationCompletedEventArgs e) {
            // Flick and drag-completed are raised only while a drag is active. isDrag is cleared
            // before the drag-completed handlers run.
            if (isDrag) {
                if (e.IsInertial) {
                    // A tick after the last ManipulationDelta event, you'll receive your inertial ManipulationCompleted event
                    // which will further contain flick data, including linear velocity of the manipulation as it stopped
                    Point finalVelocity = e.FinalVelocities.LinearVelocity;
                    // Example: a velocity of (-300, 100) has |x| >= |y|, so its orientation is
                    // Horizontal, and its angle is atan2(100, -300), about 161.6 degrees.
                    FlickGestureEventArgs ev = new FlickGestureEventArgs (finalVelocity.X, finalVelocity.Y, GetDirection (finalVelocity.X, finalVelocity.Y), GetAngle (finalVelocity.X, finalVelocity.Y));
                    NotifyOnFlick (sender, ev);
                }
                isDrag = false;
                NotifyOnDragCompleted (sender, e);
            }
            // Raised on every completion, including pinches and taps that never became a drag.
            NotifyOnGestureCompleted (sender, e);
        }

        /// <summary>
        /// The null check skips the call when nothing is subscribed.
        /// </summary>
        private void NotifyOnDragStarted (object sender, ManipulationDeltaEventArgs e) {
            if (OnDragStarted != null) {
                OnDragStarted (sender, e);
            }
        }

        private void NotifyOnDragDelta (object sender, ManipulationDeltaEventArgs e) {
            if (OnDragDelta != null) {
                OnDragDelta (sender, e);
            }
        }

        private void NotifyOnDragCompleted (object sender, ManipulationCompletedEventArgs e) {
            if (OnDragCompleted != null) {
                OnDragCompleted (sender, e);
            }
        }

        private void NotifyOnFlick (object sender, FlickGestureEventArgs args) {
            if (OnFlick != null) {
                OnFlick (sender, args);
            }
        }

        private void NotifyOnGestureCompleted (object sender, ManipulationCompletedEventArgs args) {
            if (OnGestureCompleted != null) {
                OnGestureCompleted (sender, args);
            }
        }

        private Orientation GetDirection (double x, double y) {
            // Equal magnitudes count as Horizontal.
            if (Math.Abs (x) >= Math.Abs (y))
                return Orientation.Horizontal;
            else
                return Orientation.Vertical;
        }

        /// <summary>
        /// Gives the angle of the line from the primary contact to the secondary contact.
        /// </summary>
        private double GetAngle (PinchContactPoints points) {
            Point delta = new Point (points.SecondaryContact.X - points.PrimaryContact.X, points.SecondaryContact.Y - points.PrimaryContact.Y);
            return GetAngle (delta.X, delta.Y);
        }

        private double GetAngle (double x, double y) {
            // Atan2 returns a value in (-π, π]. Adding 2π to negative results maps it into [0,
            // 2π). For example, (0, -1) gives -π/2, which becomes 3π/2 and then 270 degrees.
            // Screen Y grows downward, so 270 degrees points up.
            double result = Math.Atan2 (y, x);
            if (result < 0) {
                result += 2 * Math.PI;
            }
            return result * 180 / Math.PI;
        }
    }
}
