using System;

namespace Raldavan.Common
{
    public static class LambdaHelper
    {
        /// <summary>
        /// The action's result, or the fallback when the action throws (a null object, say).
        /// </summary>
        public static TResult Safe<TObject, TResult>(this TObject o, Func<TObject, TResult> action, TResult fallbackValue)
        {
            try
            {
                return action(o);
            }
            catch (Exception)
            {
                return fallbackValue;
            }
        }
    }
}
