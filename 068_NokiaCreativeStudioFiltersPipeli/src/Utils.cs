/*
 * Disposes obj only if it implements IDisposable, then sets the caller's variable to null in
 * either case.
 */
using System;
using Windows.Storage.Streams;

using Nokia.Graphics.Imaging;

namespace Nokia.CreativeStudio.FiltersPipeline
{
    class Utils
    {
        public static void SafeDisposeAndNull<T>(ref T obj)
            where T : class
        {
            IDisposable d = obj as IDisposable;
            if (d != null)
            {
                d.Dispose();
            }
            obj = null;
        }
    }
}
