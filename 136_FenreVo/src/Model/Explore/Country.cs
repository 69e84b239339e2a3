using System;
using FenreVo.Model.Shared;

namespace FenreVo.Model.Explore
{
    /// <summary>
    /// Country of a publication, shown by name with its flag and identified by its ISO code.
    /// </summary>
    public class Country
    {
        public AtomLink FlagIconAtomLink { get; internal set; }
        public String Name { get; internal set; }
        public String ISOCode { get; internal set; }
    }
}
