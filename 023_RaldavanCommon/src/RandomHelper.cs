using System;

namespace Raldavan.Common
{
    /// <summary>
    /// One random generator for the app, so values drawn in quick succession differ.
    /// </summary>
    public static class RandomHelper
    {
        public static readonly Random Random = new Random();
    }
}
