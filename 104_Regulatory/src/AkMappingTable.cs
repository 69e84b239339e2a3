/*
 * Maps a version to a named color by comparing build numbers in thousands against a fixed
 * two-entry list. GetColorForAkVersion returns the first matching entry, or null when none
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Regulatory
{
    public class AkMappingTable
    {
        private static readonly List<AkMapping> Mappings;

        static AkMappingTable()
        {
            Mappings = new List<AkMapping>
                           {
                               new AkMapping {AkVersion = new Version("8.10.12000.000"), Color = Color.FromArgb(0xFF, 0x00, 0xFF, 0xFF), Name = "Cyan"},
                               new AkMapping { AkVersion = new Version("8.10.14000.000"), Color = Color.FromArgb(0xFF, 0x15, 0x60, 0xBD), Name = "Denim" }
                           };
        }

        public static AkMapping GetColorForAkVersion(Version version)
        {
            // Entry builds are rounded up and the caller's build is rounded to nearest. Build
            // 12345 gives 12.345, rounded to 12, so Cyan matches. 13600 rounds to 14, so Denim
            // matches. 12500 rounds to even, giving 12.
            return Mappings.FirstOrDefault(akMapping => Math.Abs(Math.Ceiling((double)akMapping.AkVersion.Build / 1000) - Math.Round((double)version.Build / 1000)) < double.Epsilon);
        }
    }
}
