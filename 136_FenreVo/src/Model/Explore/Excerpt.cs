/*
 * An excerpt as shown in a listing, adding thumbnail and spread-page image strings to the shared
 * excerpt fields.
 */
using System;

namespace FenreVo.Model.Explore
{
    public class Excerpt : ExcerptBase
    {
        public String Thumbnail { get; internal set; }

        public String SpreadPageImage { get; internal set; }
    }
}
