/*
 * Reads a named child element's text from an XElement, returning String.Empty and logging when the
 * element is null, the key is null or empty, or no such child exists.
 */
using System;
using System.Xml.Linq;

namespace Media.Playlist
{
    public static class XElementExtension
    {
        public static string getValue(this XElement xe, string key)
        {
            if (xe != null && String.IsNullOrEmpty(key) == false)
            {
                XElement retVal = xe.Element(key);
                if (retVal != null)
                {
                    return retVal.Value;
                }                
            }            
            // All three failure cases end here. The parent name is logged as "null" when xe itself
            // is null, so the log call cannot fail on a null element.
            Logger.Log.Logger.Log((xe != null ? xe.Name.ToString() : "null") + "\tdoes not have an element\t" + key);
            return String.Empty;
        }
    }
}
