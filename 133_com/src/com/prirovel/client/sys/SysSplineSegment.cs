namespace com.prirovel.client.sys
{
    /// <summary>
    /// One segment of a SysSpline: a Bezier curve of the given order (2 linear, 3 quadratic, 4 cubic)
    /// from the previous segment's end to x3, lasting dt milliseconds; x1 and x2 are its control values.
    /// A zero dt jumps straight to x3.
    /// </summary>
    public class SysSplineSegment
    {
        public int dt;
        public int order;
        public int x1;
        public int x2;
        public int x3;

        public SysSplineSegment(int dt, int xend)
        {
            this.dt = dt;
            order = 2;
            x3 = xend;
        }

        public SysSplineSegment(int dt, int x1, int xend) : this(dt, xend)
        {
            order = 3;
            this.x1 = x1;
        }

        public SysSplineSegment(int dt, int x1, int x2, int xend) : this(dt, x1, xend)
        {
            order = 4;
            this.x2 = x2;
        }

        /// <summary>The value t milliseconds into the segment, starting from x0.</summary>
        public int position(int x0, int t)
        {
            if (dt <= 0 || t >= dt) return x3;
            if (t <= 0) return x0;
            double u = (double)t / dt, v = 1 - u;
            double x;
            switch (order)
            {
                case 3: x = v * v * x0 + 2 * u * v * x1 + u * u * x3; break;
                case 4: x = v * v * v * x0 + 3 * u * v * v * x1 + 3 * u * u * v * x2 + u * u * u * x3; break;
                default: x = x0 + (x3 - x0) * u; break;
            }
            return (int)System.Math.Round(x);
        }

        /// <summary>The value t milliseconds into the segment, and its slope per second there
        /// (0 outside the segment), the unit SysSpline.blendInitialValue reads.</summary>
        public int eval(int x0, int t, out int velocityOut)
        {
            velocityOut = 0;
            if (dt > 0 && t >= 0 && t < dt)
            {
                double u = (double)t / dt, v = 1 - u, d;
                switch (order)
                {
                    case 3: d = 2 * (v * (x1 - x0) + u * (x3 - x1)); break;
                    case 4: d = 3 * (v * v * (x1 - x0) + 2 * u * v * (x2 - x1) + u * u * (x3 - x2)); break;
                    default: d = x3 - x0; break;
                }
                velocityOut = (int)System.Math.Round(d * 1000 / dt);
            }
            return position(x0, t);
        }
    }
}
