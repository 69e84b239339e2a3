/*
 * A language as a display name and an ISO code string, both set only within this assembly.
 */
using System;

namespace FenreVo.Model.Explore
{
    public class Language
    {
        public String Name { get; internal set; }
        public String ISOCode { get; internal set; }
    }
}
