/*
 * Formats an exception together with the part of the current call stack that lies outside the
 * exception's own trace. If building that text fails, it falls back to the exception's plain text.
 */
using System;
using System.Diagnostics;

namespace Raldavan.Common
{
    public static class DebugHelper
    {
        private static int measureId = 0;

        public static string GetDebugInfo(this Exception exp)
        {
            try
            {
                StackTrace trace1 = new StackTrace(1, true);
                StackTrace trace2 = new StackTrace(exp, true);

                // The last frame of the exception's trace is its outermost method. An exception
                // that was never thrown has no frames, so the index throws and the catch below
                // handles it.
                StackFrame topFrameOfException = trace2.GetFrames()[trace2.FrameCount - 1];

                int i = 0, ret = 0;
                foreach (var frame in trace1.GetFrames())
                {
                    if (frame.ToString().Equals(topFrameOfException.ToString()))
                    {
                        // The last match wins. For example, a match at i = 2 gives ret = 3, and
                        // the rebuilt trace skips this method plus frames 0 to 2. With no match,
                        // ret stays 0 and the whole caller stack is kept.
                        ret = i + 1;
                    }
                    i++;
                }

                trace1 = new StackTrace(1 + ret, true);

                return exp + Environment.NewLine + trace1;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return exp.ToString();
            }
        }

    }
}
