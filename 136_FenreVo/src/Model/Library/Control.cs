/*
 * Base for page controls: a key, a control type, the issue directory used to resolve relative
 * links, and a list of asset hrefs that subclasses fill as their image properties are set.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using FenreVo.Util;

namespace FenreVo.Model.Library
{
    public class Control
    {
        public String Key { get; internal set; }

        public ControlType Type { get; internal set; }

        public String IssueDirectory { get; internal set; }

        /// <summary>
        /// Created with the instance and exposed without a setter, so subclasses add to this same
        /// list.
        /// </summary>
        private List<String> _assets = new List<String>();

        public List<String> Assets{
            get{
                return _assets;
            }
        }

        /// <summary>
        /// Only the exact lowercase string "true" gives true. Null, "True" or any other text gives
        /// false.
        /// </summary>
        public static Boolean ConvertToBoolean(String value)
        {
            if (value == null)
            {
                return false;
            }
            else if (value.Equals("true"))
            {
                return true;
            }

            return false;
        }

        public Uri GetUriFromHref(String href){
            if (href.StartsWith("http://"))
                return new Uri(href);
            else
                return new Uri(Path.Combine(IssueDirectory, href));
        }
    }
}
