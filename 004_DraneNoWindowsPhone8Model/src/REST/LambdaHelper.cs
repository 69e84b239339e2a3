/*
 * Small helpers that turn failures or null into fallback values. Both Safe overloads catch every
 * exception and return the fallback; one also passes the exception to an optional handler.
 * SafeLazy only checks for null and lets exceptions from the action propagate, calling the
 * fallback factory only when the object is null. If applies the transform only when the condition
 * holds.
 */
using System;

namespace DraneNo.WindowsPhone8.Model.REST
{
    public static class LambdaHelper
    {
        public static TResult Safe<TObject, TResult>(this TObject o, Func<TObject, TResult> action, TResult fallbackValue)
        {
            try
            {
                return action.Invoke(o);
            }
            catch (Exception)
            {
                return fallbackValue;
            }
        }

        public static TResult SafeLazy<TObject, TResult>(this TObject o, Func<TObject, TResult> action, Func<TResult> fallbackValue)
        {
            if (o != null)
            {
                return action.Invoke(o);
            }
            
            return fallbackValue.Invoke();
        }

        public static T Safe<T>(Func<T> action, T fallback, Action<Exception> exceptionHandler = null)
        {
            try
            {
                return action.Invoke();
            }
            catch (Exception ex)
            {
                if (exceptionHandler != null)
                {
                    exceptionHandler.Invoke(ex);
                }
                return fallback;
            }
        }

        public static T If<T>(this T t, bool condition, Func<T, T> transform)
        {
            if (condition)
            {
                return transform.Invoke(t);
            }

            return t;
        }
    }
}
