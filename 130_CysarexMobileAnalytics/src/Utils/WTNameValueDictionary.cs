/*
 * A string-to-string dictionary; construction adds nothing to the base class.
 */
using System.Collections.Generic;

namespace Cysarex.Mobile.Analytics.Utils
{
    public class WTNameValueDictionary : Dictionary<string, string>
    {
        public WTNameValueDictionary()
        {
;
        }
    }
}
