/*
 * Stores a position as two mutable doubles and compares positions by value, so equal coordinates
 * give equal instances and equal hash codes.
 */
using System;

namespace Raldavan.Common.UI.Virtualization
{
    public class VirtualizingPanelItemPosition
    {
        public VirtualizingPanelItemPosition()
        {
            X = 0;
            Y = 0;
        }

        public VirtualizingPanelItemPosition(Double x, Double y)
        {
            X = x;
            Y = y;
        }

        public Double X { set; get; }
        public Double Y { set; get; }

        public override bool Equals(object obj)
        {
            // Null, or any object that is not this type, makes the cast yield null, so Equals
            // returns false.
            VirtualizingPanelItemPosition pos = obj as VirtualizingPanelItemPosition;

            if (pos == null)
                return false;
            else
                return IsEqualsBase(this, pos);
        }
        public override int GetHashCode()
        {
            // Scaling Y's hash by 397 before the XOR keeps swapped points like (1,2) and (2,1)
            // from trivially colliding; the product wraps on overflow.
            return X.GetHashCode() ^ (Y.GetHashCode() * 397);
        }
        private bool IsEqualsBase(VirtualizingPanelItemPosition pos1, VirtualizingPanelItemPosition pos2)
        {
            if (pos1 == null && pos2 == null)
                return true;
            else if (((pos1 != null) && (pos2 == null)) || ((pos1 == null) && (pos2 != null)))
                return false;
            else
                return ((pos1.X == pos2.X) && (pos1.Y == pos2.Y));
        }
    }
}
