using System;
using System.Linq;

namespace Ixnotia.Locker.Models.Content
{
    /// <summary>
    /// A width-by-height pair with an optional unit, parsed from text such as "1920x1080".
    /// </summary>
    public class PixelMetadataValue
    {
        /// <summary>
        /// Media width in pixels
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Media height in pixels
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// For photos - dpi, for documents - character counts
        /// </summary>
        public string Unit { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as PixelMetadataValue;
            if (other == null)
                return false;

            // Unit is compared ordinally, and a null unit equals only another null unit.
            return Width == other.Width && Height == other.Height && Unit == other.Unit;
        }

        public override int GetHashCode()
        {
            // The height is shifted so that swapped sizes, such as 1920x1080 and 1080x1920,
            // usually hash differently.
            return Width ^ (Height << 16) ^ (Unit == null ? 0 : Unit.GetHashCode());
        }

        /// <summary>
        /// Represents methods for parsing metadata to PixelMetadataValue and stringify PixelMetadataValue to string
        /// </summary>
        public class Parser : CustomMetadataParser<PixelMetadataValue>
        {
            /// <summary>
            /// Measure unit
            /// </summary>
            private readonly string _unit;

            /// <summary>
            /// Shows if unit is before string value of metadata
            /// </summary>
            private readonly bool _before;

            /// <summary>
            /// Initializes new instance of parser
            /// </summary>
            /// <param name="unit">unit</param>
            /// <param name="before">shows if unit must be written before string value of media or after it</param>
            public Parser(string unit = null, bool before = false)
            {
                _unit = unit;
                _before = before;
            }

            /// <summary>
            /// Parses metadata to PixelMetadataValue
            /// </summary>
            /// <param name="item">item to parse</param>
            /// <returns>PixelMetadataValue</returns>
            public override PixelMetadataValue Parse(MetadataItem item)
            {
                if (item == null)
                    return null;

                string sValue = item.Value;
                
                PixelMetadataValue md = new PixelMetadataValue();
                //remove all units from metadata:

                if (_unit != null)
                {
                    md.Unit = _unit;

                    // Every occurrence of the unit is removed, not only a leading or trailing one.
                    if (sValue.Contains(_unit))
                        sValue = sValue.Replace(_unit, "");
                }
                
                //split yields resulting data are height and width
                string[] values = sValue.Split('x');
                
                // Text that does not split into exactly two parts gives Width and Height 0, not
                // null, e.g. "1920" gives 0x0.
                if (values.Length == 2)
                {
                    try
                    {
                        // Surrounding spaces are accepted, so "1920 x 1080" still parses. Any
                        // other non-numeric part returns null.
                        md.Width = Convert.ToInt32(values[0]);
                        md.Height = Convert.ToInt32(values[1]);
                    }
                    catch
                    {
                        return null;
                    }
                }

                return md;
            }

            /// <summary>
            /// Stingify value to string representation 
            /// </summary>
            /// <param name="value">value to stingify</param>
            /// <returns>String value os given value</returns>
            public override string Stringify(PixelMetadataValue value)
            {
                // e.g. 300, 300 and "dpi" give "300x300dpi", or "dpi300x300" when the unit goes
                // before.
                string pixelvalue = string.Format("{0}x{1}", value.Width, value.Height);

                // The unit comes from the value, not from the parser. A null unit writes the bare
                // pair.
                if (value.Unit != null)
                {
                    if (_before)
                    {
                        pixelvalue = value.Unit + pixelvalue;
                    }
                    else
                    {
                        pixelvalue += value.Unit;
                    }
                }

                return pixelvalue;
            }
        }
    }
}
