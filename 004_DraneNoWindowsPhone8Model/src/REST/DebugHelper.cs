/*
 * Builds a debug string from an exception's own trace followed by the frames of the code that
 * called the catching method.
 */
using System.Diagnostics;
using System;

namespace DraneNo.WindowsPhone8.Model.REST
{
    public static class DebugHelper
    {
       public static string GetDebugInfo(this Exception exp)
        {
            try
            {
                //We identify where we want to cut the trace stack.
                var stackBottom = new StackTrace(1, true);
                var stackToTrim = new StackTrace(exp, true);
                // The pivot is the outermost frame of the exception, which is the method that
                // caught it.
                var pivot = stackToTrim.GetFrames()[stackToTrim.FrameCount - 1];
                var cutPoint = 0;
                var index = 0;
                foreach(var frame in stackBottom.GetFrames())
                {
                    if (frame.ToString().Equals(pivot.ToString()))
                        cutPoint = index + 1;
                    index++;
                }

                // The extra 1 skips GetDebugInfo itself, matching the skip used for stackBottom.
                var stackTrace = new StackTrace(1 + cutPoint, true);
                return exp + Environment.NewLine + stackTrace;
            }
            catch (Exception exc)
            {
                // An exception without frames makes the indexing above throw, so the code falls
                // back to the plain exception text.
                Console.WriteLine(exc);

                return exp.ToString();
            }
        }

        private static int measureId = 0;
    }
}
