/*
 * Holds one private extension that converts degrees to radians.
 */
using System;


namespace CyvoTro
{
    public static class Haversine
    {
       

        private static double ToRadian(this double val)
        {
            return (Math.PI / 180) * val;
        }

    }
}
