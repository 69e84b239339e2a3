using System;
using System.Windows.Media;

namespace Regulatory
{
    /// <summary>
    /// One row of AkMappingTable: the firmware build that brought a colour variant, the colour and its name.
    /// </summary>
    public class AkMapping
    {
        public Version AkVersion { get; set; }
        public Color Color { get; set; }
        public string Name { get; set; }
    }
}
