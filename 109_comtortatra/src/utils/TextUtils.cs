/*
 * Reports whether a string is null or has zero length; a string of only whitespace counts as not
 * empty.
 */
using System;

namespace com.tortatra.utils
{
    public class TextUtils
    {
        public static bool isEmpty(String a_Str)
        {
            Boolean empty = true;

            if (null != a_Str && a_Str.Length > 0)
            {
                empty = false;
            }
            
            return empty;
        }
    }
}
