/*
 * Small general helpers. One is an unchecked cast extension. Another forwards an action to the
 * generic exception helper with Exception as its type. The last runs an action on a new thread,
 * printing any exception and passing it on.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;

namespace Raldavan.Common
{
    public static partial class CodeHelper
    {
        public static T To<T>(this object obj)
        {
            // A type mismatch throws InvalidCastException, and casting null to a value type throws
            // NullReferenceException.
            return (T)obj;
        }

        public static void SwallowExceptions(Action action)
        {
            SwallowException<Exception>(action);
        }

        public static void CallBackground(Action action, Action<Exception> exceptionHandler = null)
        {
            new Thread(new ThreadStart(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    if (exceptionHandler != null)
                        exceptionHandler(e);
                }
            })) { IsBackground = false }.Start();
        }
    }
}
