/*
 * Describes one JPEG segment by its position in the image array, so callers can slice segments
 * into or out of the bytes. Index is the FF byte and DataLength is the value of the length field.
 * Length and EndIndex give the full span.
 */
using System;

namespace Nokia.Metadata.Jpeg
{
    public class Marker
    {
        /// <summary>
        /// FF, code and two length bytes: the offset from Index to the segment's own data.
        /// </summary>
        public const byte START_OF_MARKER_LENGTH = 4;

        public const byte MARKER_START = 0xFF;

        /// <summary>
        /// 65535 minus the two bytes of the length field.
        /// </summary>
        public const ushort MAX_DATA_LENGTH = 65533;

        /// <summary>
        /// Segment length is coded using 2 bytes.
        /// Application segment indentifier is coded using 2 bytes.
        /// Total length is 2 + 2 = 4
        /// </summary>
        public const byte MARKER_LENGTH_BYTES_COUNT = 2;

        public const byte MARKER_INDETIFIER_COUNT = 2;

        public string HexCode;

        public UInt32 Identifier;

        public Int32 Length;

        public UInt16 DataLength;

        public Int32 Index;

        public Int32 EndIndex { get { return Index + Length; } }

        public override bool Equals(object obj)
        {
            Marker m = obj as Marker;
            if (m == null)
            {
                return false;
            }
            return m.Index == this.Index && m.Length == this.Length && m.HexCode.CompareTo(this.HexCode) == 0 && m.Identifier == this.Identifier && m.DataLength == this.DataLength;
        }

        private Marker(ushort length, int index)
        {
            this.DataLength = length;
            // Adds the FF and code bytes: a length field of 16 at Index 2 gives Length 18 and
            // EndIndex 20. Length-less markers get Length 2.
            this.Length = length + 2;
            this.Index = index;
        }

        public Marker(uint indentifier, ushort length, int index) : this(length, index)
        {
            this.Identifier = indentifier;
            // Uppercase hex without padding, for example 0xE1 gives "E1" and 0x1 gives "1".
            this.HexCode = indentifier.ToString("X");
        }

        public override string ToString()
        {
            return this.HexCode;
        }
    }
}
