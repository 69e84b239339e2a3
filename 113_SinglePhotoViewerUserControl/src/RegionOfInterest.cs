using System;
using System.Linq;
using Windows.Foundation;

namespace SinglePhotoViewerUserControl
{
    /// <summary>
    /// Represents the center, size and rotation angle of a region of interest
    /// </summary>
    public class RegionOfInterest
    {
        /// <summary>
        /// The angle is in radians. The size is not checked here.
        /// </summary>
        public RegionOfInterest(Point center, Size size, float angle)
        {
            Center = center;
            Size = size;
            Angle = angle;
        }

        public override bool Equals(Object obj)
        {

            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            RegionOfInterest P = obj as RegionOfInterest;
            if ((object)P == null)
            {
                return false;
            }

            // Return true if the fields match:
            return (this.Center.Equals(P.Center)) && (this.Size.Equals(P.Size)) && (this.Angle.Equals(P.Angle));
        }

        /// <summary>
        /// Determine whtether this ROI almost equals another one. When the geometrical transforms are sent to a native DLL, they undergrad SINGLE precision 
        /// conversions from doubles to floats. So, it doesn't make sense to compare regions with 100% precision. Instead, we use a relative error-based 
        /// comparison. Relative error is preferred to abosolute error because it's a more strict criterion when the number being compared here are small values
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool AlmostEquals(Object obj)
        {

            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            RegionOfInterest P = obj as RegionOfInterest;
            if ((object)P == null)
            {
                return false;
            }

            // First check 100% equal
            if (this.Center.Equals(P.Center) && (this.Size.Equals(P.Size)) && (this.Angle.Equals(P.Angle)))
            {
                return true;
            }

            //  Then check "almost equals". max error is 0.001 = 0.1%
            if (this.AlmostEquals(this.Center.X, P.Center.X, 0.001) && this.AlmostEquals(this.Center.Y, P.Center.Y, 0.001) &&
                this.AlmostEquals(this.Size.Width, P.Size.Width, 0.001) && this.AlmostEquals(this.Size.Height, P.Size.Height, 0.001) && this.AngleAlmostEquals(this.Angle, P.Angle, 0.001))
            {
                return true;
            }

            return false; 
        }

        /// <summary>
        /// Compares two angles in radians, treating 0 and 2π as the same rotation.
        /// </summary>
        private bool AngleAlmostEquals(float a, float b, double maxRelativeError)
        {
            float twoPi = (float)(2 * Math.PI);
            if (a == b)
            {
                return true;
            }
            // An angle of zero matches one near 2π, since both describe the same rotation. This
            // check is absolute, not relative, and 2π is computed in single precision to match the
            // float angles.
            if (a == 0)
            {
                return Math.Abs(b - twoPi) <= maxRelativeError;
            }
            if (b == 0)
            {
                return Math.Abs(a - twoPi) <= maxRelativeError;
            }
            // Angles that are not zero fall back to the relative comparison, so angles just either
            // side of zero or 2π are not treated as close.
            return this.AlmostEquals((double)a, (double)b, maxRelativeError); 
        }

        /// <summary>
        /// Relative error is measured against b, or against a when b is zero. Example: a=1.0005,
        /// b=1.0 gives 0.0005, within 0.001. If either side is zero and the other is not, the error
        /// is 1, so the values never match.
        /// </summary>
        private bool AlmostEquals(double a, double b, double maxRelativeError)
        {
            // Get the exact equals out of the way
            if (a == b)
            {
                return true; 
            }

            double relativeError; 
            if (b != 0)
            {
                relativeError = Math.Abs((a - b) / b); 
            }
            else
            {
                relativeError = Math.Abs((a - b) / a); 
            }

            if (relativeError <= maxRelativeError)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Built from the same three fields that Equals compares, so equal regions give equal hash
        /// codes. Regions that are only almost equal can still hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            return Center.GetHashCode() ^ Size.GetHashCode() ^ Angle.GetHashCode();
        }

        public override string ToString()
        {
            // Appends the base type name after the field values.
            string s = "ROI. Center=(" + Center.X + ", " + Center.Y + "), Size=(" + Size.Width + ", " + Size.Height + "), Angle=" + Angle;
            s = s + " " + base.ToString();
            return s; 
        }

        public Point Center
        {
            get;
            set;
        }

        public Size Size
        {
            get;
            set;
        }

        /// <summary>
        /// in radians
        /// </summary>
        public float Angle
        {
            get;
            set;
        }
    }
}
