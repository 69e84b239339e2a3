/*
 * Holds XMP properties of a single namespace as a string map keyed by local name. The constructor
 * fills the map from those given elements whose namespace matches. SetProperty adds or overwrites
 * entries and GetProperty reads them. AddDataToXmlDescriptionElement writes each entry with a
 * non-null value back as a child element in that namespace.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace MetaDataLibrary
{
    public class NokiaImagingXmpContainer
    {
        private XNamespace mNameSpace;
        private Dictionary<string, string> mData = new Dictionary<string, string>();

        public NokiaImagingXmpContainer(XNamespace nameSpace, IEnumerable<XElement> elements = null)
        {
            this.mNameSpace = nameSpace;
            if (elements != null)
            {
                foreach (XElement xe in elements)
                {
                    if (xe.Name.Namespace == this.mNameSpace)
                    {
                        string name = xe.Name.LocalName;
                        string value = xe.Value;
                        // Add rather than the indexer: two matching elements with the same local
                        // name make construction throw ArgumentException.
                        this.mData.Add(name, value);
                    }
                }
            }
        }

        public void AddDataToXmlDescriptionElement(XElement xDescriptionElement)
        {
            if (this.mData != null)
            {
                foreach (KeyValuePair<string, string> kv in this.mData)
                {
                    // Entries whose value was set to null stay in the map but produce no element.
                    if (kv.Key != null && kv.Value != null)
                    {
                        xDescriptionElement.Add(new XElement(this.mNameSpace + kv.Key, kv.Value));
                    }
                }
            }
        }

        public void SetProperty(string key, object value)
        {
            // Invariant culture keeps numbers culture-neutral, so 1.5 is stored as "1.5" even
            // where the current culture writes "1,5".
            this.SetProperty(key, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public void SetProperty(string key, string value)
        {
            if (this.mData == null)
            {
                this.mData = new Dictionary<string, string>();
            }
            if (this.mData.ContainsKey(key))
            {
                this.mData[key] = value;
            }
            else
            {
                this.mData.Add(key, value);
            }
        }

        public string GetProperty(string key)
        {
            string value = null;
            if (this.mData != null)
            {
                try
                {
                    // A missing or null key throws here; the empty catch turns that into a null
                    // result.
                    value = this.mData[key];
                }
                catch
                {
                }
            }
            return value;
        }
    }
}
