// Replaces the phone toolkit's Microsoft.Phone.Controls.FlickGestureEventArgs: a flick's velocities, its angle and main direction.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class FlickGestureEventArgs : GestureEventArgs
    {
        /// <summary>A flick reported with its final velocity only.</summary>
        public FlickGestureEventArgs(Point velocity) : this(null, new Point(), velocity)
        {
        }

        public FlickGestureEventArgs(object originalSource, Point position, Point velocity)
            : base(originalSource, position)
        {
            HorizontalVelocity = velocity.X;
            VerticalVelocity = velocity.Y;
        }

        /// <summary>Pixels per second; positive is rightward.</summary>
        public double HorizontalVelocity { get; private set; }

        /// <summary>Pixels per second; positive is downward.</summary>
        public double VerticalVelocity { get; private set; }

        /// <summary>Degrees from 0 (rightward) to below 360, clockwise as screen coordinates grow downward.</summary>
        public double Angle
        {
            get
            {
                double angle = Math.Atan2(VerticalVelocity, HorizontalVelocity) * 180.0 / Math.PI;
                return angle < 0 ? angle + 360.0 : angle;
            }
        }

        public Orientation Direction
        {
            get { return Math.Abs(HorizontalVelocity) >= Math.Abs(VerticalVelocity) ? Orientation.Horizontal : Orientation.Vertical; }
        }
    }
}
