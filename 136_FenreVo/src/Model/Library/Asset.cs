/*
 * A key-and-href pair fixed by the constructor, which stores both values as given.
 */
using System;

namespace FenreVo.Model.Library
{
    public class Asset
    {
        public String Key { get; private set; }

        public String Href { get; private set; }

        public Asset(String key, String href)
        {
            Key = key;
            Href = href;
        }
    }
}
