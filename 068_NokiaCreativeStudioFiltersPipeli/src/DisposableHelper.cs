/*
 * Disposes whatever a reference holds when it implements IDisposable, then nulls the caller's
 * variable through ref, so each effect's Dispose releases a field in one call. Separate overloads
 * handle a pending Task, whose result is disposed, and an array, whose elements are each disposed.
 */
using System;
using System.Threading.Tasks;

namespace Nokia.CreativeStudio.FiltersPipeline
{
    public static class DisposableHelper
    {
        public static void TryDisposeAndSetToNull<T>(ref T obj)
            where T : class
        {
            var disposableObj = obj as IDisposable;
            if (disposableObj != null)
            {
                disposableObj.Dispose();
            }

            obj = null;
        }

        public static void TryDisposeAndSetToNull<T>(ref Task<T> objTask)
            where T : class
        {
            if (objTask == null)
                return;

            // Result blocks until the task finishes; a faulted task throws here, leaving the
            // variable set.
            var disposableObj = objTask.Result as IDisposable;
            if (disposableObj != null)
            {
                disposableObj.Dispose();
            }

            objTask = null;
        }

        public static void TryDisposeAndSetToNull<T>(ref T[] objs)
            where T : class
        {
            if (objs == null)
                return;

            foreach (var obj in objs)
            {
                var disposableObj = obj as IDisposable;
                if (disposableObj != null)
                {
                    disposableObj.Dispose();
                }
            }

            objs = null;
        }
    }
}
