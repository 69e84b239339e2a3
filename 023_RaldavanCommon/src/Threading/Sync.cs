/*
 * Runs an action under a lock only while a condition holds, checking it before and again after
 * taking the lock, and returns whether the action ran.
 */
using System;

namespace Raldavan.Common.Threading
{
    public static class Sync
    {
        public static bool DoubleCheckedLock(object syncRoot, Func<bool> condition, Action action)
        {
            if (condition())
            {
                lock (syncRoot)
                {
                    if (condition())
                    {
                        action();
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
