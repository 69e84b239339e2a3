// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.Curve (not served): a mapping of 0-255 to values, through
// its points, straight between them (Linear) or along a natural cubic spline; flat outside them.
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public sealed class Curve
    {
        private readonly SortedDictionary<double, double> _points = new SortedDictionary<double, double>();

        public Curve()
            : this(CurveInterpolation.Linear)
        {
        }

        public Curve(CurveInterpolation interpolation)
        {
            CurveInterpolation = interpolation;
        }

        public Curve(CurveInterpolation interpolation, Point[] points)
            : this(interpolation)
        {
            foreach (Point point in points) _points[point.X] = point.Y;
        }

        public CurveInterpolation CurveInterpolation { get; set; }

        /// <summary>Sets the value at x; a point at the same x is replaced.</summary>
        public void SetPoint(int x, int y)
        {
            _points[x] = y;
        }

        /// <summary>The curve that gives outer(inner(x)).</summary>
        public static Curve Compose(Curve outer, Curve inner)
        {
            double[] outerTable = outer.Table(), innerTable = inner.Table();
            var result = new Curve(CurveInterpolation.Linear);
            for (int x = 0; x < 256; x++)
            {
                result._points[x] = outerTable[Math.Max(0, Math.Min(255, (int)Math.Round(innerTable[x])))];
            }
            return result;
        }

        /// <summary>The value at each of 0-255 (the identity when the curve has no points).</summary>
        internal double[] Table()
        {
            double[] xs = _points.Keys.ToArray(), ys = _points.Values.ToArray();
            var table = new double[256];
            double[] second = CurveInterpolation == CurveInterpolation.Linear || xs.Length < 3 ? new double[xs.Length] : SplineSecondDerivatives(xs, ys);
            for (int x = 0; x < 256; x++)
            {
                if (xs.Length == 0) { table[x] = x; continue; }
                if (x <= xs[0]) { table[x] = ys[0]; continue; }
                if (x >= xs[xs.Length - 1]) { table[x] = ys[ys.Length - 1]; continue; }
                int i = 1;
                while (xs[i] < x) i++;
                double h = xs[i] - xs[i - 1], a = (xs[i] - x) / h, b = 1 - a;
                table[x] = a * ys[i - 1] + b * ys[i] + ((a * a * a - a) * second[i - 1] + (b * b * b - b) * second[i]) * h * h / 6;
            }
            return table;
        }

        private static double[] SplineSecondDerivatives(double[] xs, double[] ys)
        {
            int n = xs.Length;
            double[] second = new double[n], u = new double[n];
            for (int i = 1; i < n - 1; i++)
            {
                double sig = (xs[i] - xs[i - 1]) / (xs[i + 1] - xs[i - 1]);
                double p = sig * second[i - 1] + 2;
                second[i] = (sig - 1) / p;
                u[i] = (ys[i + 1] - ys[i]) / (xs[i + 1] - xs[i]) - (ys[i] - ys[i - 1]) / (xs[i] - xs[i - 1]);
                u[i] = (6 * u[i] / (xs[i + 1] - xs[i - 1]) - sig * u[i - 1]) / p;
            }
            second[n - 1] = 0;
            for (int k = n - 2; k >= 0; k--) second[k] = second[k] * second[k + 1] + u[k];
            return second;
        }
    }
}
