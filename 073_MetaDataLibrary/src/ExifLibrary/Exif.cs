/*
 * Reads, edits and rewrites an Exif metadata block: a six-byte identifier, a TIFF header, chained
 * IFDs and an optional JPEG thumbnail. The byte-array constructor passes the segment payload to
 * ExifBinaryData.Decode, which builds an ExifDataContainer of per-IFD field lists; pointer fields
 * carry their sub-IFD as child fields. The other constructor builds a small container in memory
 * instead. The public Get and Set methods read fields from that container or insert them by
 * ascending tag. GetExifByteArray then serializes it through Encode, which sizes its buffer in
 * advance from ExifDataContainer.Size and checks that the layout filled it exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ExifLibrary

{
    /// <summary>
    /// Wraps one decoded or newly built container together with the coder that serializes it. Every
    /// public method acts on mExifData, and the setters either swallow exceptions or report failure
    /// as false.
    /// </summary>
    class Exif
    {
        /// <summary>
        /// One row of type metadata; Size is the byte count of a single component of that type.
        /// </summary>
        private class ExifTypeInfoStruct
        {
           public  int Id;
           public int Size;
           public string Name;
        }

        /// <summary>
        /// Indexed directly by the type code read from a field, so each row's position must equal
        /// its Id. Rows with Size 0 (codes 0, 6 and 8) make DecodeIFD drop fields of that type, and
        /// codes 11 and above fall outside the table and are dropped too. Example: SHORT with count
        /// 3 is 3 * 2 = 6 bytes, more than four, so its value lives outside the entry.
        /// </summary>
        private static ExifTypeInfoStruct[] ExifTypeInfo =             
            {
                new ExifTypeInfoStruct{Id = 0, Size= 0, Name=null    },
                new ExifTypeInfoStruct{Id = 1, Size= 1, Name="BYTE"  },
                new ExifTypeInfoStruct{Id = 2, Size= 1, Name="ASCII" },
                new ExifTypeInfoStruct{Id = 3, Size= 2, Name="SHORT" },
                new ExifTypeInfoStruct{Id = 4, Size= 4, Name="LONG"  },
                new ExifTypeInfoStruct{Id = 5, Size= 8, Name="RATIONAL" },
                new ExifTypeInfoStruct{Id = 6, Size= 0, Name=null    },
                new ExifTypeInfoStruct{Id = 7, Size= 1, Name="UNDEFINED" },
                new ExifTypeInfoStruct{Id = 8, Size= 0, Name= null   },
                new ExifTypeInfoStruct{Id = 9, Size= 4, Name= "SLONG"},
                new ExifTypeInfoStruct{Id = 10, Size= 8, Name= "SRATIONAL" },
            };

      /// <summary>
      /// Converts between the raw payload and an ExifDataContainer; Decode parses the buffer it was
      /// built with, while Encode replaces that buffer with a freshly sized one and fills it.
      /// </summary>
      private class ExifBinaryData
        {
            private byte[] mExifData;
            /// <summary>
            /// Holds 1 for little-endian ("II") and 2 for big-endian ("MM"), and is set only while
            /// decoding the header. An instance built with null data keeps 0, which every writer
            /// treats as big-endian because they only test for 1.
            /// </summary>
            private int mByteOrder;

            public ExifBinaryData(byte[] data)
            {
                mExifData = data;
            }

            /// <summary>
            /// Checks the identifier, detects the byte order and up to two IFD offsets, decodes
            /// each IFD tree, then extracts the thumbnail bytes when IFD1 holds both thumbnail
            /// tags.
            /// </summary>
            public ExifDataContainer Decode()
            {
                EnsureExifIdentifier();

                ExifDataContainer exifData = new ExifDataContainer();

                // IFD offsets count from the start of the TIFF header, which sits right after the
                // six identifier bytes, so TIFF_OFFSET turns them into buffer indexes.
                foreach (uint offsetIFD in DecodeTiffHeaderAndIFDAddresses())
                    exifData.IFD.Add(DecodeIFD(TIFF_OFFSET + offsetIFD));

                if (exifData.IFD.Count > 1)
                {
                    // Tag 0x0201 holds the thumbnail start relative to the TIFF header and 0x0202
                    // its length; ValueOffset of each is taken as the number itself.
                    var ifdfield1 = exifData.IFD[1].FirstOrDefault((field) => { return field.Tag == 0x0201; });
                    var ifdfield2 = exifData.IFD[1].FirstOrDefault((field) => { return field.Tag == 0x0202; });

                    if (ifdfield1 != null && ifdfield2 != null)
                    {
                        int offsetValue = (int)ifdfield1.ValueOffset;
                        int length = (int)ifdfield2.ValueOffset;
                        // The sum is done in long so it cannot wrap, and a uint above int.MaxValue
                        // turns negative after the cast and is rejected as well. Example: offset
                        // 590 with length 400 requires at least 6 + 590 + 400 = 996 bytes.
                        if (offsetValue < 0 || length < 0 || (long)ExifIdentifier.Length + offsetValue + length > mExifData.Length)
                            throw new FormatException("Thumbnail data is outside of the Exif data");
                        exifData.ThumbnailJpeg = new byte[length];
                        Buffer.BlockCopy(mExifData, ExifIdentifier.Length + offsetValue, exifData.ThumbnailJpeg, 0, length);
                    }
                }
                // Copied to the container so GetTagValue and SetTagValue read and build rational
                // data in the same order the source block used.
                exifData.ByteOrder = mByteOrder;
                return exifData;
            }

            /// <summary>
            /// Output layout is identifier, 8-byte TIFF header, then each top-level IFD with its
            /// sub-IFDs and out-of-line data directly behind it, and finally the thumbnail. The
            /// byte order is mByteOrder, so a decoded block is written back in its own order.
            /// </summary>
            public byte[] Encode(ExifDataContainer exifData)
            {
                // Size counts 4 bytes more than Encode writes; the final length check depends on
                // that, and those trailing bytes stay zero.
                mExifData = new byte[exifData.Size()];

                uint startOffset = 0;

                WriteBytes(startOffset, Encoding.UTF8.GetBytes(ExifIdentifier));
                startOffset += (uint)ExifIdentifier.Length;

                WriteShort(startOffset, mByteOrder == 1 ? TIFF_LITTLE_ENDIAN : TIFF_BIG_ENDIAN);
                WriteShort(startOffset + OFFS_TIFF_42, TIFF_42);
                // The first IFD is placed immediately after the 8-byte header, so its offset
                // relative to the header is 8.
                WriteLong(startOffset + OFFS_TIFF_OFFSET_OF_IFD, TIFF_OFFSET_OF_IFD);
                startOffset += 8; //0x08 size of header

                IfdField field1 = null, field2 = null;

                if (exifData.ThumbnailJpeg != null && exifData.IFD.Count > 1)
                {
                    field1 = exifData.IFD[1].FirstOrDefault((field) => { return field.Tag == 0x0201; });
                    field2 = exifData.IFD[1].FirstOrDefault((field) => { return field.Tag == 0x0202; });

                    if (field1 == null || field2 == null)
                        throw new InvalidOperationException("JPEGInterchangeFormat or JPEGInterchangeFormatLength tag was not detected");

                    // The thumbnail is written last, so its offset follows from the total size.
                    // Example: Size 1000 and a 400-byte thumbnail give an absolute start of 1000 -
                    // 4 - 400 = 596, stored as 596 - 6 = 590. This must happen before the IFDs are
                    // encoded, because EncodeIFD writes ValueOffset into the entry.
                    field1.ValueOffset = (uint)(exifData.Size() - exifData.ThumbnailJpeg.Count() - 4 - TIFF_OFFSET);
                    field2.ValueOffset = (uint)(exifData.ThumbnailJpeg.Count());
                }
                
                int ifdNumber = 0;
                uint size;
                foreach (List<IfdField> ifdFields in exifData.IFD)
                {
                    // Only the last IFD gets a zero next pointer; the others point to the end of
                    // their own data area, which is where the next IFD is written.
                    size = EncodeIFD(startOffset, ifdFields, ifdNumber == exifData.IFD.Count - 1);
                    startOffset += size;
                    ifdNumber++;
                }
                
                if (exifData.ThumbnailJpeg != null)
                {
                    WriteBytes(startOffset, exifData.ThumbnailJpeg);
                    startOffset += (uint)exifData.ThumbnailJpeg.Count();
                }

                // A mismatch means Size/EncodedSize and EncodeIFD disagree on the layout, for
                // example a field whose ValueData is set while count * size is four or less: it is
                // counted by Size but not written.
                if (startOffset + 4 != mExifData.Count()) throw new InvalidOperationException();
                else return mExifData;
            }

            private List<IfdField> DecodeIFD(uint offsetIFD)
            {
                // Each top-level IFD starts with its own visited set, so IFD0 and IFD1 are decoded
                // independently while offsets inside one tree are followed only once.
                return DecodeIFD(offsetIFD, new HashSet<uint>());
            }

            /// <summary>
            /// Decodes the IFD at the absolute index offsetIFD and recurses into sub-IFD pointers.
            /// Fields of unknown or zero-size type are skipped, and so are fields whose out-of-line
            /// data runs past the buffer end.
            /// </summary>
            private List<IfdField> DecodeIFD(uint offsetIFD, HashSet<uint> decodedIFDs)
            {
                decodedIFDs.Add(offsetIFD);
                UInt16 numberOfFields = ReadShort(mExifData, offsetIFD, mByteOrder);
                uint offsetTags = offsetIFD + IFD_FIELD_COUNT_SIZE;

                List<IfdField> fields = new List<IfdField>();
                for (int i = 0; i < numberOfFields; i++, offsetTags += IFD_FIELD_SIZE)
                {
                    UInt16 tag = ReadShort(mExifData, offsetTags, mByteOrder);
                    UInt16 type = ReadShort(mExifData, offsetTags + IFD_TYPE_OFFSET, mByteOrder);
                    UInt32 count = ReadLong(mExifData, offsetTags + IFD_COUNT_OFFSET, mByteOrder);
                    UInt32 valueOffset;
                    
                    byte[] data = null;

                    // Values of at most four bytes sit inside the entry. Byte-like types (ASCII,
                    // BYTE, UNDEFINED) are read big-endian regardless of the block order so that
                    // the first byte lands in the top 8 bits, the packing SetTagValue builds and
                    // GetTagValue unpacks. Example: ASCII "N\0" gives 0x4E000000.
                    if (type < ExifTypeInfo.Count() && count * ExifTypeInfo[type].Size <= TAG_MAX_INTERNAL_DATA_LENGTH)
                    {
                        if (type == 2 || type == 1 || type == 7)
                            valueOffset = ReadLong(mExifData, offsetTags + IFD_VALUEOFFSET_OFFSET, 2);
                        else
                            if (type == 3)
                            {
                                valueOffset = (UInt32)ReadShort(mExifData, offsetTags + IFD_VALUEOFFSET_OFFSET, mByteOrder);
                                // Two SHORTs are packed with the first in the high half and the
                                // second in the low half, e.g. 3 and 5 become 0x00030005;
                                // EncodeIFD splits them the same way.
                                if (count == 2)
                                {
                                    valueOffset <<= 16;
                                    valueOffset |= (UInt32)ReadShort(mExifData, offsetTags + IFD_VALUEOFFSET_OFFSET + 2, mByteOrder);
                                }
                            }
                            else
                                valueOffset = ReadLong(mExifData, offsetTags + IFD_VALUEOFFSET_OFFSET, mByteOrder);
                    }
                    else
                        valueOffset = ReadLong(mExifData, offsetTags + IFD_VALUEOFFSET_OFFSET, mByteOrder);

                    if (type < ExifTypeInfo.Count() && ExifTypeInfo[type].Size != 0)
                    {
                        // Computed in long so a large count cannot overflow the product.
                        long dataLength = (long)ExifTypeInfo[type].Size * count;

                        if (dataLength > TAG_MAX_INTERNAL_DATA_LENGTH)
                        {
                            // A field whose data would extend past the buffer is left out of the
                            // list entirely, not added with empty data.
                            if ((long)TIFF_OFFSET + valueOffset + dataLength > mExifData.Length)
                                continue;

                            data = new byte[dataLength];
                            // Out-of-line data begins at the TIFF-relative offset held in the
                            // entry.
                            for (long j = 0; j < dataLength; j++)
                            {
                                data[j] = mExifData[TIFF_OFFSET + valueOffset + j];
                            }
                        }

                        // Inline fields keep ValueData null; only out-of-line values carry it,
                        // which EncodedSize and EncodeIFD both rely on.
                        fields.Add(new IfdField(tag, type, count, valueOffset, data));

                        // Since | binds tighter than &&, this reads as a LONG with count 1 whose
                        // tag is 0x8769, 0x8825 or 0xA005.
                        bool bpCondition = type == 4 && count == 1 && tag == 0x08769 | tag == 0x08825 | tag == 0x0A005;

                        // An offset already visited in this tree stays a plain field, so a pointer
                        // cycle cannot recurse forever.
                        if (bpCondition && !decodedIFDs.Contains(TIFF_OFFSET + valueOffset))
                        {
                            // This field is pointing to an IFD
                            fields.Last().ChildFields = DecodeIFD(TIFF_OFFSET + valueOffset, decodedIFDs);
                        }
                    }

                }
                return fields;
            }

            /// <summary>
            /// Writes one IFD at the absolute index startOffset and returns the bytes it used,
            /// including its sub-IFDs and data. The data area starts after the 2-byte count, the
            /// 12-byte entries and the 4-byte next pointer, and children and out-of-line values are
            /// appended there in field order. Example: 3 fields at index 14 put the data area at 14
            /// + 2 + 36 + 4 = 56.
            /// </summary>
            private uint EncodeIFD(uint startOffset, List<IfdField> fields, bool nextIFDIsZero)
            {
                uint encodedSubIFDsSize = 0;
                uint offsetEncodedSubIFDs = (uint)(startOffset + 2 + fields.Count() * 12 + 4);

                uint offsetTags = startOffset;
                
                WriteShort(offsetTags, (ushort)fields.Count());
                offsetTags += 2;

                foreach (IfdField field in fields)
                {
                    WriteShort(offsetTags, field.Tag);
                    WriteShort(offsetTags + IFD_TYPE_OFFSET, field.Type);
                    WriteLong(offsetTags + IFD_COUNT_OFFSET, field.Count);
                    
                    // Mirrors the inline rules of DecodeIFD so that a decoded value is written
                    // back unchanged.
                    if (field.Count * ExifTypeInfo[field.Type].Size <= TAG_MAX_INTERNAL_DATA_LENGTH)
                    {
                        if (field.Type == 2 || field.Type == 1 || field.Type == 7)
                            WriteLong(offsetTags + IFD_VALUEOFFSET_OFFSET, field.ValueOffset, 2);
                        else if (field.Type == 3)
                        {
                            // A single SHORT lives in the low half of ValueOffset and is written
                            // first, followed by zero; two SHORTs write the high half first,
                            // matching how DecodeIFD packed them.
                            if (field.Count == 1)
                            {
                                WriteShort(offsetTags + IFD_VALUEOFFSET_OFFSET, (UInt16)(field.ValueOffset & 0xFFFF));
                                WriteShort(offsetTags + IFD_VALUEOFFSET_OFFSET + 2, 0);
                            }
                            else
                            {
                                WriteShort(offsetTags + IFD_VALUEOFFSET_OFFSET, (UInt16)((field.ValueOffset >> 16) & 0xFFFF));
                                WriteShort(offsetTags + IFD_VALUEOFFSET_OFFSET + 2, (UInt16)(field.ValueOffset & 0xFFFF));
                            }
                        }
                        else
                            WriteLong(offsetTags + IFD_VALUEOFFSET_OFFSET, field.ValueOffset);
                    }
                    else
                        WriteLong(offsetTags + IFD_VALUEOFFSET_OFFSET, field.ValueOffset);

                    // For a pointer field, the value written above is overwritten with the
                    // TIFF-relative offset of the child IFD, which is encoded in the data area and
                    // terminated with a zero next pointer.
                    if (field.IsIFD())
                    {
                        WriteLong(offsetTags + IFD_VALUEOFFSET_OFFSET, offsetEncodedSubIFDs - TIFF_OFFSET);
                        offsetEncodedSubIFDs += EncodeIFD(offsetEncodedSubIFDs, field.ChildFields, true);
                    }
                    else
                    {
                        uint dataLength = (uint)(field.Count * ExifTypeInfo[field.Type].Size);
                        // Out-of-line data is copied into the data area and the entry is rewritten
                        // to point there, replacing the ValueOffset written above.
                        if (dataLength > TAG_MAX_INTERNAL_DATA_LENGTH)
                        {
                            WriteLong(offsetTags + IFD_VALUEOFFSET_OFFSET, offsetEncodedSubIFDs - TIFF_OFFSET);
                            WriteBytes(offsetEncodedSubIFDs, field.ValueData);
                            offsetEncodedSubIFDs += dataLength;

                            // Odd-length data gets one zero byte so the next item starts on an
                            // even offset; EncodedSize counts the same byte. Example: a 7-byte
                            // string occupies 8.
                            if ((dataLength & 0x1) == 0x1)
                            {
                                WriteByte(offsetEncodedSubIFDs, PADDING_BYTE);
                                offsetEncodedSubIFDs += dataLength & 0x1; // Integers are aligned every 2 bytes.
                            }
                        }
                    }

                    offsetTags += IFD_FIELD_SIZE; //0x0c        
                }

                // For a non-final IFD the next pointer is the end of this IFD's data area, where
                // Encode starts writing the next one.
                WriteLong(offsetTags, nextIFDIsZero ? 0 : offsetEncodedSubIFDs - TIFF_OFFSET);

                // The result spans the count, entries, next pointer and the whole data area.
                return offsetEncodedSubIFDs - startOffset;
            }


            /// <summary>
            /// Byte order 1 is little-endian; any other value is read big-endian. Example: bytes
            /// 0x12 0x34 give 0x3412 for order 1 and 0x1234 otherwise. An index within two bytes of
            /// the end throws IndexOutOfRangeException.
            /// </summary>
            public static UInt16 ReadShort(byte[] data, uint index, int byteOrder)
            {
                byte firstByte = data[index];
                byte secondByte = data[index + 1];

                return byteOrder == 1 ? (UInt16)((secondByte << 8) | firstByte) : (UInt16)((firstByte << 8) | secondByte);
            }

            /// <summary>
            /// Same rule as ReadShort across four bytes: order 1 puts the first byte lowest, any
            /// other order puts it highest.
            /// </summary>
            public static UInt32 ReadLong(byte[] data, uint index, int byteOrder)
            {
                byte firstByte = data[index];
                byte secondByte = data[index + 1];
                byte thirdByte = data[index + 2];
                byte fourthByte = data[index + 3];

                if (byteOrder == 1)
                    return (((UInt32)fourthByte) << 24) | (((UInt32)thirdByte) << 16) | (((UInt32)secondByte) << 8) | firstByte;

                return (((UInt32)firstByte) << 24) | (((UInt32)secondByte) << 16) | (((UInt32)thirdByte) << 8) | fourthByte;
            }

            /// <summary>
            /// Static so callers can build rational byte arrays in a chosen order before any encode
            /// buffer exists; only order 1 writes little-endian.
            /// </summary>
            public static void WriteLong(byte[] data, UInt32 index, UInt32 value, int byteOrder)
            {
                if (byteOrder == 1)
                {
                    data[index] = (byte)(value & 0xFF);
                    data[index + 1] = (byte)((value >> 8) & 0xFF);
                    data[index + 2] = (byte)((value >> 16) & 0xFF);
                    data[index + 3] = (byte)((value >> 24) & 0xFF);
                }
                else
                {
                    data[index] = (byte)((value >> 24) & 0xFF);
                    data[index + 1] = (byte)((value >> 16) & 0xFF);
                    data[index + 2] = (byte)((value >> 8) & 0xFF);
                    data[index + 3] = (byte)((UInt32)value & 0xFF);
                }
            }

            private void WriteByte(uint index, byte value)
            {
                mExifData[index] = value;
            }

            /// <summary>
            /// Writes into the encode buffer in mByteOrder, the order recorded during decoding, or
            /// big-endian when none was recorded.
            /// </summary>
            private void WriteShort(uint index, UInt16 value)
            {
                if (mByteOrder == 1)
                {
                    mExifData[index] = (byte)(value & 0xFF);
                    mExifData[index + 1] = (byte)((value >> 8) & 0xFF);
                }
                else
                {
                    mExifData[index] = (byte)((value >> 8) & 0xFF);
                    mExifData[index + 1] = (byte)(value & 0xFF);
                }
            }

            private void WriteLong(uint index, UInt32 value)
            {
                if (mByteOrder == 1)
                {
                    mExifData[index] = (byte)(value & 0xFF);
                    mExifData[index + 1] = (byte)((value >> 8) & 0xFF);
                    mExifData[index + 2] = (byte)((value >> 16) & 0xFF);
                    mExifData[index + 3] = (byte)((value >> 24) & 0xFF);
                }
                else
                {
                    mExifData[index] = (byte)((value >> 24) & 0xFF);
                    mExifData[index + 1] = (byte)((value >> 16) & 0xFF);
                    mExifData[index + 2] = (byte)((value >> 8) & 0xFF);
                    mExifData[index + 3] = (byte)((UInt32)value & 0xFF);
                }
            }

            /// <summary>
            /// Explicit-order variant; Encode passes 2 for byte-like inline values so they come out
            /// big-endian, the way DecodeIFD reads them.
            /// </summary>
            private void WriteLong(uint index, uint value, int byteOrder)
            {
                if (byteOrder == 1)
                {
                    mExifData[index] = (byte)(value & 0xFF);
                    mExifData[index + 1] = (byte)((value >> 8) & 0xFF);
                    mExifData[index + 2] = (byte)((value >> 16) & 0xFF);
                    mExifData[index + 3] = (byte)((value >> 24) & 0xFF);
                }
                else
                {
                    mExifData[index] = (byte)((value >> 24) & 0xFF);
                    mExifData[index + 1] = (byte)((value >> 16) & 0xFF);
                    mExifData[index + 2] = (byte)((value >> 8) & 0xFF);
                    mExifData[index + 3] = (byte)((UInt32)value & 0xFF);
                }
            }

            /// <summary>
            /// Copies the whole array at index; the target range must already fit inside the buffer
            /// that Size allocated.
            /// </summary>
            private void WriteBytes(uint index, byte[] data)
            {
                Buffer.BlockCopy(data, 0, mExifData, (int)index, data.Count());
            }

            /// <summary>
            /// Throws FormatException when the leading bytes of the buffer differ from
            /// ExifIdentifier.
            /// </summary>
            private void EnsureExifIdentifier()
            {
                for (int i = 0; i < ExifIdentifier.Length - 1; i++)
                {
                    if (ExifIdentifier[i] != mExifData[i])
                        throw new FormatException("Exif identifier could not be detected");
                }
            }

            /// <summary>
            /// Bytes 6 to 9 hold the TIFF byte-order mark and the number 42. This sets mByteOrder,
            /// on which every later read depends, so it must run before any DecodeIFD call. It
            /// returns at most two offsets, IFD0 and the IFD it chains to, and an empty list when
            /// the IFD0 offset is zero.
            /// </summary>
            private List<uint> DecodeTiffHeaderAndIFDAddresses()
            {
                if (mExifData[6] == 0x49 && mExifData[7] == 0x49 && mExifData[8] == 0x2A && mExifData[9] == 0x00)
                    mByteOrder = 1;
                else
                    if (mExifData[6] == 0x4D && mExifData[7] == 0x4D && mExifData[8] == 0x00 && mExifData[9] == 0x2A)
                        mByteOrder = 2;
                    else
                    {
                        mByteOrder = 0;
                        throw new FormatException("ByteOrder could not be detected");
                    }

                List<uint> IFDs = new List<uint>();

                uint offsetIFD = ReadLong(mExifData, TIFF_OFFSET + OFFS_TIFF_OFFSET_OF_IFD, mByteOrder);
                if (offsetIFD != 0)
                {
                    IFDs.Add(offsetIFD);

                    uint numberOfFields = ReadShort(mExifData, TIFF_OFFSET + offsetIFD, mByteOrder);

                    // The next pointer follows the 2-byte count and the 12-byte entries. Example:
                    // 5 fields at relative offset 8 are read at 6 + 8 + 2 + 60 = 76.
                    uint offsetNextIFD = ReadLong(mExifData, TIFF_OFFSET + offsetIFD + IFD_FIELD_COUNT_SIZE + numberOfFields * (IFD_FIELD_SIZE), mByteOrder);
                    if (offsetNextIFD != 0)
                        IFDs.Add(offsetNextIFD);
                }
                return IFDs;
            }
        }

        /// <summary>
        /// One 12-byte IFD entry. A non-null child list marks the entry as a pointer to a sub-IFD.
        /// </summary>
        private class IfdField
        {
            private UInt16 mTag;
            private UInt16 mType;
            private UInt32 mCount;
            private UInt32 mValueOffset; // Offset from OFFS_TIFF of value or in some cases the value itself.

            private byte[] mValueData;

            private List<IfdField> mChild;

            /// <summary>
            /// The value array is kept by reference; later changes to the caller's array show up in
            /// the encoded output.
            /// </summary>
            public IfdField(UInt16 tag, UInt16 type, UInt32 count, UInt32 valueOffset, byte[] valueData = null)
            {
                mTag = tag;
                mType = type;
                mCount = count;
                mValueOffset = valueOffset;

                if (valueData != null)
                    mValueData = valueData;
            }

            /// <summary>
            /// Mirrors the EncodeIFD layout: a 12-byte entry, plus either the child IFD (2-byte
            /// count, child entries, 4-byte next pointer) or the out-of-line data padded to even.
            /// Example: a single rational with 8 data bytes counts 20.
            /// </summary>
            public int EncodedSize()
            {
                int bytes = 12;

                if (IsIFD())
                {
                    bytes += 2;
                    foreach (IfdField field in mChild)
                    {
                        bytes += field.EncodedSize();
                    }
                    bytes += 4;
                }
                else if (mValueData != null) // Data area size is odd.
                    bytes += mValueData.Count() + (mValueData.Count() & 0x1);

                return bytes;
            }

            public override string ToString()
            {
                // The type name comes from ExifTypeInfo by type code, and the tag name comes from
                // the ExifTagDictionary lookup.
                string result = "[ " + ExifTagDictionary.GetName(mTag) + ", " + ExifTypeInfo[mType].Name + ", " + mCount.ToString() + ", ";

                // Child entries are appended recursively, each prefixed with " +".
                if (IsIFD())
                {
                    result += " {IFD} ]\n";

                    string fields = "";
                    foreach (var field in mChild)
                        fields += " +" + field.ToString();
                    result += fields;
                }
                else
                    if (mValueData != null)
                        result += "{" + mValueData.Count() + "} ]\n";
                    else
                        result += mValueOffset.ToString() + " ]\n";

                return result;
            }

            public List<IfdField> ChildFields
            {
                get { return mChild; }
                set { mChild = value; }
            }

            public UInt16 Tag
            {
                get { return mTag; }
            }

            public UInt16 Type
            {
                get { return mType; }
            }

            public UInt32 Count
            {
                get { return mCount; }
            }

            public UInt32 ValueOffset
            {
                get { return mValueOffset; }
                set { mValueOffset = value; }
            }

            public byte[] ValueData
            {
                get { return mValueData; }
            }

            public bool IsIFD()
            {
                return mChild != null;
            }
        }

        /// <summary>
        /// Holds the decoded model: top-level IFD lists (index 0 is IFD0, index 1 the thumbnail IFD
        /// when present), the thumbnail bytes and the byte order.
        /// </summary>
        private class ExifDataContainer
        {
            private List<List<IfdField>> mIFD = new List<List<IfdField>>();
            private byte[] mThumbnailJpeg = null;
            private int mByteOrder; // 1 for TIFF_LITTLE_ENDIAN, 2 for TIFF_BIG_ENDIAN and 0 for byte order was not determined.

            public List<List<IfdField>> IFD
            {
                get { return mIFD; }
                set { mIFD = value; }
            }

            public byte[] ThumbnailJpeg
            {
                get { return mThumbnailJpeg; }
                set { mThumbnailJpeg = value; }
            }

            public int ByteOrder
            {
                get { return mByteOrder; }
                set { mByteOrder = value; }
            }

            /// <summary>
            /// Gives the buffer length Encode allocates: 4 extra bytes, the identifier, the 8-byte
            /// header, each IFD's count, entries and next pointer, and the thumbnail. Example: one
            /// IFD with two inline fields and no thumbnail gives 4 + 6 + 8 + 2 + 24 + 4 = 48;
            /// Encode writes 44, and 44 + 4 = 48 passes its check.
            /// </summary>
            public int Size()
            {
                int bytes = (int)(4 + ExifIdentifier.Count() + 8);

                foreach (List<IfdField> ifd in mIFD)
                {
                    bytes += 2;
                    foreach (IfdField field in ifd)
                    {
                        bytes += field.EncodedSize();
                    }
                    bytes += 4;
                }

                if (mThumbnailJpeg != null)
                    bytes += mThumbnailJpeg.Count();

                return bytes;
            }

            public override string ToString()
            {
                string ifdsText = "\n=============\nExif contents\n=============";
                // Null IFD lists are skipped in the dump.
                foreach (List<IfdField> fields in this.IFD)
                    if (fields != null)
                    {
                        ifdsText += "\nIFD\n---\n";
                        foreach (var field in fields)
                            ifdsText += field.ToString();
                    }

                if (mThumbnailJpeg != null)
                    ifdsText += "\nThumbnail\n---------\n" + mThumbnailJpeg.Count() + " bytes\n";

                return ifdsText;
            }

            /// <summary>
            /// Adds or replaces one field, choosing the type from exifType or else from the boxed
            /// value's runtime type; a null list or value does nothing. The unboxing casts throw
            /// InvalidCastException when the boxed type differs from the chosen one, for example
            /// ExifType.Short with a boxed UInt32. Unsupported values throw NotSupportedException.
            /// </summary>
            public void SetTagValue(List<IfdField> fields, UInt16 tag, object value, ExifType exifType = ExifType.Unknown)
            {
                if (fields != null && value != null)
                {
                    // Sort by tag order.
                    int i = 0;
                    bool tagExists = false;

                    // Assumes the list is in ascending tag order and stops at the first tag that
                    // is not smaller, leaving i as the slot to replace or insert at. Example: with
                    // tags 271, 282, 296, setting 274 gives i = 1, before 282; setting 400 gives i
                    // = 3, an append.
                    for (i = 0; i < fields.Count(); i++)
                    {
                        int tagValue = fields[i].Tag;
                        if (tagValue < tag)
                            continue;
                        if (tagValue == tag) //exists
                        {
                            tagExists = true;
                            break;
                        }
                        else
                            break;
                    }

                    IfdField ad;

                    if (exifType == ExifType.Short || value.GetType() == typeof(UInt16)) // 3 == SHORT
                        ad = new IfdField(tag, (ushort)3, 1, (UInt16)value);
                    else if (exifType == ExifType.Long || value.GetType() == typeof(UInt32)) // 4 == LONG
                        ad = new IfdField(tag, (ushort)4, 1, (UInt32)value);
                    else if (exifType == ExifType.SLong || value.GetType() == typeof(System.Int32)) // 9 == SLONG
                        ad = new IfdField(tag, (ushort)9, 1, (UInt32)value);
                    else if (exifType == ExifType.Rational || value.GetType() == typeof(Tuple<UInt32, UInt32>)) // 5 == RATIONAL
                    {
                        // Numerator then denominator, 8 bytes in the container's byte order. Being
                        // longer than four bytes, the value is kept as ValueData with offset 0,
                        // which EncodeIFD replaces with the real location.
                        Tuple<UInt32, UInt32> rational = value as Tuple<UInt32, UInt32>;
                        byte[] data = new byte[RATIONAL_DATA_LENGTH_IN_BYTES];
                        ExifBinaryData.WriteLong(data, 0, rational.Item1, ByteOrder);
                        ExifBinaryData.WriteLong(data, 4, rational.Item2, ByteOrder);
                        ad = new IfdField(tag, (ushort)5, 1, 0, data);
                    }
                    else if (value.GetType() == typeof(byte[])) // 2 == ASCII
                    {
                        // Byte arrays default to ASCII; a caller-supplied type such as Undefined
                        // is cast straight to its type code.
                        if (exifType == ExifType.Unknown)
                            exifType = ExifType.Ascii;

                        byte[] textBytes = value as byte[];
                        int dataSize = textBytes.Count();
                        if (dataSize > TAG_MAX_INTERNAL_DATA_LENGTH)
                            ad = new IfdField(tag, (ushort)exifType, (uint)textBytes.Count(), 0, textBytes);
                        else
                        {
                            UInt32 valueOffset = 0;
                            // Short arrays are packed first byte into the top 8 bits, the layout
                            // DecodeIFD produces for inline byte-like values. Example: {0x41,
                            // 0x00} becomes 0x41000000.
                            for (int k = 0; k < dataSize; k++)
                                valueOffset |= ((UInt32)textBytes[k]) << (24 - 8 * k);

                            ad = new IfdField(tag, (ushort)exifType, (uint)textBytes.Count(), valueOffset);
                        }
                    }
                    else
                        throw new NotSupportedException();

                    // Replacing in place keeps the field at its sorted position.
                    if (tagExists)
                        fields[i] = ad;
                    else
                        fields.Insert(i, ad);
                }
            }

            /// <summary>
            /// Returns the child list of the pointer field ifdTag in top-level IFD ifdIndex, or
            /// null when the IFD or tag is missing or the field has no children.
            /// </summary>
            public List<IfdField> GetIFD(int ifdIndex, UInt16 ifdTag)
            {
                if (mIFD != null && ifdIndex < mIFD.Count && mIFD[ifdIndex] != null)
                {
                    IfdField field = mIFD[ifdIndex].FirstOrDefault((item) => { return item.Tag == ifdTag; });
                    if (field != null)
                        return field.ChildFields;
                }
                return null;
            }

            /// <summary>
            /// Returns an inline byte-like value as byte[], an inline single SHORT as UInt16, an
            /// out-of-line rational as uint[] pairs and an out-of-line byte-like value as the
            /// stored array. Other shapes throw NotSupportedException, and a missing field or list
            /// gives null.
            /// </summary>
            public object GetTagValue(List<IfdField> fields, UInt16 tag)
            {
                if (fields != null)
                {
                    var field = fields.FirstOrDefault((item) => { return item.Tag == tag; });
                    if (field != null)
                    {
                        int type = field.Type;
                        int count = (int)field.Count;
                        int size = ExifTypeInfo[field.Type].Size;
                        uint offsetValue = field.ValueOffset;

                        // Uses the same four-byte test as the decoder, so in this branch
                        // ValueOffset holds the value itself.
                        if (count * size <= TAG_MAX_INTERNAL_DATA_LENGTH)
                        {
                            if (type == 2 || type == 1 || type == 7)
                            {
                                byte[] value = new byte[count * size];
                                // Unpacks top byte first; 0x4E000000 with count 2 gives {0x4E,
                                // 0x00}.
                                for (int k = 0; k < count; k++)
                                    value[k] = (byte)((UInt32)((UInt32)offsetValue >> (24 - 8 * k)) & 0xFF);

                                return value;
                            }
                            else
                                if (type == 3)
                                {
                                    if (count == 1)
                                    {
                                        return (UInt16)offsetValue;
                                    }
                                    else
                                        throw new NotSupportedException();
                                }
                                else
                                    throw new NotSupportedException();
                        }
                        else
                        {
                            if (type == 5 || type == 10)
                            {
                                // For rational # the value returns rat[0] / rat[1], rat[2] / rat[3] ...
                                uint[] value = new uint[2 * count];
                                // Each rational is 8 bytes: the numerator in the first half and
                                // the denominator in the second, read in the container's byte
                                // order. Example: count 3 yields six uints.
                                for (int k = 0; k < count; k++)
                                {
                                    value[2 * k] = ExifBinaryData.ReadLong(field.ValueData, (uint)(k * size), mByteOrder);
                                    value[2 * k + 1] = ExifBinaryData.ReadLong(field.ValueData, (uint)(k * size + size / 2), mByteOrder);
                                }
                                return value;
                            }

                            if (type == 2 || type == 1 || type == 7)
                                return field.ValueData;

                            throw new NotSupportedException();
                        }
                    }
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Offsets within the 8-byte TIFF header, counted from its first byte.
        /// </summary>
        private const int OFFS_TIFF_BYTE_ORDER = 0x00;
        private const int OFFS_TIFF_42 = 0x02;
        private const int OFFS_TIFF_OFFSET_OF_IFD = 0x04;

        /// <summary>
        /// Bit flags, so they combine; DateTimeAll (7) sets all three.
        /// </summary>
        public enum ExifDateTimeFlags
        {
            DateTimeOriginal = 0x1,
            DateTimeDigitized = 0x2,
            DateTimeTiff = 0x4,
            DateTimeAll = 0x7
        }

        /// <summary>
        /// The two bytes of each mark are equal, so WriteShort emits the same bytes in either
        /// order.
        /// </summary>
        private const UInt16 TIFF_LITTLE_ENDIAN = 0x4949;
        private const UInt16 TIFF_BIG_ENDIAN = 0x4D4D;
        private const UInt16 TIFF_42 = 0x2A;
        private const UInt32 TIFF_OFFSET_OF_IFD = 0x8;

        // EXIF GPS
        private const uint RATIONAL_DATA_LENGTH_IN_BYTES = 8;
        private const int GPS_DATA_LENGTH_IN_LONGS = 6;
        private const byte PADDING_BYTE = 0;
        private const uint TIFF_HEADER_LENGTH = 8;
        private const uint JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE = 4;
        /// <summary>
        /// Values of up to four bytes are stored inside the entry; larger ones go to the data area.
        /// </summary>
        private const uint TAG_MAX_INTERNAL_DATA_LENGTH = 4;
        private const uint NEXT_IFD_OFFSET_SIZE = 4;
        private const uint IFD_FIELD_SIZE = 12; //0x0c
        private const uint IFD_FIELD_COUNT_SIZE = 2;
        private const uint IFD_TAG_OFFSET = 0x00;
        private const uint IFD_TYPE_OFFSET = 0x02;
        private const uint IFD_COUNT_OFFSET = 0x04;
        private const uint IFD_VALUEOFFSET_OFFSET = 0x08;
        /// <summary>
        /// Equal to the identifier length; every offset stored in the block counts from this index.
        /// </summary>
        private const uint TIFF_OFFSET = 6;
        private const uint OFFSET_OF_IFD = 4;
        private const string ExifIdentifier = "Exif\x00\x00";
        /// <summary>
        /// Used for degree/minute/second conversion; seconds are stored over 10000, so they keep
        /// four decimal places.
        /// </summary>
        private const double minutesInDegree = 60.0;
        private const double secondsInDegree = 3600.0;
        private const int secondsDenominator = 10000;
        private const int denominatorOne = 1;

        private ExifBinaryData mExifBinaryData;
        private ExifDataContainer mExifData;

        /// <summary>
        /// Builds a block from scratch. The binary coder has no data, so its byte order stays 0 and
        /// encoding writes big-endian.
        /// </summary>
        public Exif(string cameraMaker, UInt16 width, UInt16 height, UInt32 dpi)
        {
            mExifData = new ExifDataContainer();
            mExifBinaryData = new ExifBinaryData(null);
            CreateBasicExif(cameraMaker, width, height, dpi);
        }
        
        /// <summary>
        /// markerOffset points at a JPEG marker segment whose payload starts 4 bytes later and is
        /// markerLength - 4 bytes long. Example: offset 2 and length 1000 copy 996 bytes starting
        /// at index 6. A range outside data, or a failed decode, throws.
        /// </summary>
        public Exif(byte[] data, int markerOffset, int markerLength)
        {
            int eofDataSize = markerLength - (int)JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE;
            byte[] eofData = new byte[eofDataSize];
            Buffer.BlockCopy(data, markerOffset + (int)JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE, eofData, 0, eofDataSize);

            mExifBinaryData = new ExifBinaryData(eofData);
            mExifData = mExifBinaryData.Decode();

        }

        /// <summary>
        /// Re-encodes on every call; the thumbnail offset and length in IFD1 are recomputed each
        /// time.
        /// </summary>
        public byte[] GetExifByteArray()
        {
            return mExifBinaryData.Encode(mExifData);
        }

        #region GPS

        /// <summary>
        /// Expects six uints forming numerator/denominator pairs for degrees, minutes and seconds.
        /// Example: {10,1,30,1,0,10000} gives 10 + 30/60 + 0 = 10.5. A zero denominator yields
        /// infinity or NaN.
        /// </summary>
        private double ConvertGPSValueToDouble(uint[] data)
        {
            double degrees = (double)data[0] / data[1];
            double minutes = (double)data[2] / data[3];
            double seconds = (double)data[4] / data[5];

            return degrees + minutes / minutesInDegree + seconds / secondsInDegree;
        }

        /// <summary>
        /// The sign is dropped; callers carry it in the reference letter. Example: 10.5 gives
        /// degrees 10, minutes floor(0.5 * 60) = 30 and seconds 0, so {10,1,30,1,0,10000}. Seconds
        /// are floored to 1/10000.
        /// </summary>
        private uint[] ConvertToDegreesMinutesSeconds(double value)
        {
            // Converts double to 3 rational numbers

            value = Math.Abs(value);
            uint degrees = (uint)Math.Floor(value);
            double minutesFloat = (value - degrees);
            uint minutes = (uint)Math.Floor(minutesFloat * minutesInDegree);
            uint seconds = (uint)Math.Floor(secondsInDegree * secondsDenominator * (minutesFloat - minutes / minutesInDegree));

            //Build GPSrationals
            uint[] rationalSeconds = { 0, denominatorOne, 0, denominatorOne, 0, secondsDenominator };
            rationalSeconds[0] = degrees;
            rationalSeconds[2] = minutes;
            rationalSeconds[4] = seconds;

            return rationalSeconds;
        }


        /// <summary>
        /// Builds a new GPS sub-IFD and attaches it to IFD0, replacing any existing one. A NaN
        /// altitude leaves out the altitude fields. Any exception, such as a missing IFD0, makes it
        /// return false.
        /// </summary>
        public bool SetGPSLocation(double latitude, double longitude, double altitude, bool setDirection = false, double imgDirectionAngle = 0.0)
        {
            try
            {
                // Get Rational[3] for each
                uint[] latitudeDecimalInRationals = ConvertToDegreesMinutesSeconds(latitude);
                uint[] longitudeDecimalInRationals = ConvertToDegreesMinutesSeconds(longitude);

                // Create ExifFields
                byte[] latitudeRational = new byte[4 * GPS_DATA_LENGTH_IN_LONGS];
                byte[] longitudeRational = new byte[4 * GPS_DATA_LENGTH_IN_LONGS];
                byte[] altitudeRational = new byte[RATIONAL_DATA_LENGTH_IN_BYTES];

                // Six uints of 4 bytes form three rationals, 24 bytes in the container's byte
                // order.
                for (int i = 0; i < GPS_DATA_LENGTH_IN_LONGS; i++)
                {
                    ExifBinaryData.WriteLong(latitudeRational, (uint)i * 4, latitudeDecimalInRationals[i], mExifData.ByteOrder);
                    ExifBinaryData.WriteLong(longitudeRational, (uint)i * 4, longitudeDecimalInRationals[i], mExifData.ByteOrder);

                    if (!(double.IsNaN(altitude)))
                    {
                        // Altitude is stored in hundredths, e.g. 12.345 becomes 1234/100; its sign
                        // goes into the reference field.
                        ExifBinaryData.WriteLong(altitudeRational, 0, (uint)Math.Abs(100 * (altitude)), mExifData.ByteOrder);
                        ExifBinaryData.WriteLong(altitudeRational, 4, (uint)100, mExifData.ByteOrder);
                    }
                }

                // The letter is packed into the top byte so encoding writes the letter followed by
                // zeros, e.g. 'S' becomes 0x53000000.
                uint latitudeRef = (latitude >= 0) ? (uint)('N' << 24) : (uint)('S' << 24);
                uint longitudeRef = (longitude >= 0) ? (uint)('E' << 24) : (uint)('W' << 24);
                uint altitudeRefValue = 0;

                // 1 << 24 places the value 1 in the first byte, which GetGPSLocation tests as
                // altitudeRef[0] == 1.
                if (!(double.IsNaN(altitude)) && altitude < 0.0)
                    altitudeRefValue = 1u << 24;

                List<IfdField> GPSIfdFields = new List<IfdField>();

                /* GPSTAG_GPSVERSION */
                GPSIfdFields.Add(new IfdField(0x0000, 1, (uint)4, 0x02020000)); //From left to right: Version: [ 2 , 2 , 0 , 0 ]

                /* GPSTAG_GPSLATITUDEREF */
                GPSIfdFields.Add(new IfdField(0x0001, 2, (uint)2, latitudeRef)); //	[ Single ascii character + \0 ]
                // Fields are added in ascending tag order. Three rationals are 24 bytes, so the
                // coordinate goes out of line.
                GPSIfdFields.Add(new IfdField(0x0002, 5, (uint)3, 0, latitudeRational));                               //	GPSLatitude

                /* GPSTAG_GPSLONGITUDEREF */
                GPSIfdFields.Add(new IfdField(0x0003, 2, (uint)2, longitudeRef)); //	[ Single ascii character + \0 ]

                /*GPSTAG_GPSLONGITUDE*/
                GPSIfdFields.Add(new IfdField(0x0004, 5, (uint)3, 0, longitudeRational)); //	GPSLongitude

                /* GPSTAG_GPSALTITUDEREF */
                if (!(double.IsNaN(altitude)))
                {
                    GPSIfdFields.Add(new IfdField(0x0005, 2, (uint)2, altitudeRefValue));   //	ALTITUDE, Allowed values: 0 = Above Sea Level, 1 = Below Sea Level 
                    GPSIfdFields.Add(new IfdField(0x0006, 5, (uint)1, 0, altitudeRational));   // GPSAltitude
                }

                if (setDirection)
                {
                    uint imgDirectionRef = (uint)'M' << 24;
                    byte[] imgDirection = new byte[RATIONAL_DATA_LENGTH_IN_BYTES];
                    // Rounds by adding 0.5 and truncating: 89.6 gives 90 and 89.4 gives 89.
                    uint num = (uint)(imgDirectionAngle + 0.5);
                    uint denom = 1;
                    ExifBinaryData.WriteLong(imgDirection, 0, num, mExifData.ByteOrder);
                    ExifBinaryData.WriteLong(imgDirection, 4, denom, mExifData.ByteOrder);

                    /* GPSTAG_GPSIMGDIRECTIONREF */
                    GPSIfdFields.Add(new IfdField(0x0010, 2, (uint)2, imgDirectionRef));
                    GPSIfdFields.Add(new IfdField(0x0011, 5, (uint)1, 0, imgDirection));        //	Direction of the camera in degrees
                }

                // Walks IFD0 assuming ascending tags and stops at the first tag of at least
                // 0x8825; sortedField ends at the existing GPS pointer or at the insertion point.
                var sortedField = 0;
                var existsGPSIFD = false;

                //Find the GPS IFD index of the image
                for (sortedField = 0; sortedField < mExifData.IFD[0].Count(); sortedField++)
                {
                    var tagValue = mExifData.IFD[0][sortedField].Tag;
                    if (tagValue < 0x8825)
                        continue;
                    if (tagValue == 0x8825)
                    {
                        existsGPSIFD = true;
                        break;
                    }
                    break;
                }

                // Only the children change; EncodeIFD recomputes the pointer's offset from the new
                // list.
                if (existsGPSIFD) //GPS IFD already exists and data must be overwritten
                    mExifData.IFD[0][sortedField].ChildFields = GPSIfdFields;

                //This is a new GPS IFD tag
                else
                {
                    /*New SubIFD, must modify child fields*/
                    var IFD = new IfdField(0x8825, 4, 1, 0, null);
                    // The 0 offset is a placeholder that EncodeIFD overwrites with the child IFD's
                    // location.
                    IFD.ChildFields = GPSIfdFields;

                    //Insert GPS SubIFD tag into 0th IFD
                    mExifData.IFD[0].Insert(sortedField, IFD);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Reads the GPS sub-IFD of IFD0. Returns true only when latitude, longitude and both of
        /// their references are found with three-rational coordinates; the out values are assigned
        /// on every path and are zero on failure.
        /// </summary>
        public bool GetGPSLocation(out double latitude, out double longitude, out double altitude)
        {
            bool readStatus = false;
            try
            {
                List<IfdField> fields = mExifData.GetIFD(0, 0x8825);
                if (fields != null)
                {
                    uint[] latitudes = (uint[])mExifData.GetTagValue(fields, 0x0002);
                    uint[] longitudes = (uint[])mExifData.GetTagValue(fields, 0x0004);
                    uint[] altitudes = (uint[])mExifData.GetTagValue(fields, 0x0006);
                    byte[] latitudeRef = (byte[])mExifData.GetTagValue(fields, 0x0001);
                    byte[] longitudeRef = (byte[])mExifData.GetTagValue(fields, 0x0003);
                    byte[] altitudeRef = (byte[])mExifData.GetTagValue(fields, 0x0005);

                    if (latitudes != null && latitudeRef != null && longitudes != null && longitudeRef != null)
                    {
                        // Each coordinate must be three rationals (six uints); otherwise the
                        // FormatException is caught below and all outputs become zero.
                        if (latitudes.Count() != GPS_DATA_LENGTH_IN_LONGS || longitudes.Count() != 6)
                            throw new FormatException("GPS data format not recognized");

                        // A first reference byte of 'S' or 'W' negates the value.
                        latitude = ConvertGPSValueToDouble(latitudes) * ((latitudeRef != null && latitudeRef[0] == 'S') ? -1 : 1);
                        longitude = ConvertGPSValueToDouble(longitudes) * ((longitudeRef != null && longitudeRef[0] == 'W') ? -1 : 1);
                        if (altitudes != null)
                        {
                            // When an altitude is present, its reference must be too; otherwise
                            // the exception is caught below and all three outputs are zeroed. A
                            // zero denominator with a nonzero numerator gives infinity, turned
                            // into NaN here.
                            altitude = ((altitudeRef[0] == 1) ? -1 : 1) * ((double)altitudes[0] / altitudes[1]);
                            if (double.IsInfinity(altitude))
                                altitude = double.NaN;
                        }
                        else
                            altitude = 0;

                        readStatus = true;
                    }
                    else
                    {
                        latitude = 0.0;
                        longitude = 0.0;
                        altitude = 0.0;
                        readStatus = false;
                    }

                }
                else
                {
                    latitude = 0.0;
                    longitude = 0.0;
                    altitude = 0.0;
                }
            }
            catch
            {
                // Any exception lands here; readStatus is set only after every value is computed,
                // so it stays false.
                latitude = longitude = altitude = 0;
            }
            return readStatus;
        }

#endregion GPS

        /// <summary>
        /// Builds a minimal IFD0 plus an Exif sub-IFD. The child list is filled through SetTagValue
        /// before IFD0 exists, since that list is not yet attached. Example: maker "Cam" becomes 4
        /// bytes with its NUL and fits inline as ASCII.
        /// </summary>
        private void CreateBasicExif(string cameraMaker, UInt16 width, UInt16 height, UInt32 dpi = 72)
        {
            // The trailing NUL matches the getters, which drop the last byte.
            byte[] s0 = Encoding.UTF8.GetBytes(cameraMaker + '\x00');
            // The same dpi/1 rational is used for tags 282 and 283.
            Tuple<UInt32, UInt32> t0 = new Tuple<UInt32, UInt32>(dpi, 1);

            IfdField ifdExif = new IfdField(0x8769, (ushort)4, 1, 0, null);
            ifdExif.ChildFields = new List<IfdField>();

            // A UInt32 with an Unknown type becomes a LONG field.
            mExifData.SetTagValue(ifdExif.ChildFields, 0x9000, (UInt32)0x00020200, ExifType.Unknown);

            byte[] a0, a1;
            byte[] ab0 = new byte[] { 0, 0, 0, 0 };
            a0 = ab0;
            mExifData.SetTagValue(ifdExif.ChildFields, 0x9101, a0, ExifType.Undefined);

            byte[] ab1 = new byte[] { 0, 0x01, 0, 0 };
            a1 = ab1;
            mExifData.SetTagValue(ifdExif.ChildFields, 0xA000, a1, ExifType.Undefined);

            mExifData.SetTagValue(ifdExif.ChildFields, 0xA001, (UInt16)1, ExifType.Short);
            mExifData.SetTagValue(ifdExif.ChildFields, 0xA002, width, ExifType.Short);
            mExifData.SetTagValue(ifdExif.ChildFields, 0xA003, height, ExifType.Short);

            // Replaces any earlier IFD list, so IFD0 holds only the fields set here.
            mExifData.IFD = new List<List<IfdField>>();
            mExifData.IFD.Add(new List<IfdField>());

            mExifData.SetTagValue(mExifData.IFD[0], 271, s0, ExifType.Ascii);
            mExifData.SetTagValue(mExifData.IFD[0], 282, t0, ExifType.Rational);
            mExifData.SetTagValue(mExifData.IFD[0], 283, t0, ExifType.Rational);
            mExifData.SetTagValue(mExifData.IFD[0], 296, (UInt16)2, ExifType.Short); //Inches
            mExifData.SetTagValue(mExifData.IFD[0], 531, (UInt16)1, ExifType.Short);
            // Appended directly because SetTagValue cannot create a field with children; 0x8769 is
            // larger than every tag set above, so the order stays ascending.
            mExifData.IFD[0].Add(ifdExif);
        }

        /// <summary>
        /// Get the Exif value in the first Tag(value = 274) in IFD0.
        /// </summary>
        /// <returns></returns>
        public UInt16 GetOrientationTag()
        {
            try
            {
                // A missing tag gives null, and unboxing null throws; so does any field that is
                // not a single SHORT. Both cases return 0.
                return (UInt16)mExifData.GetTagValue(mExifData.IFD[0], 274);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// This method sets the value of the Tag(value = 274, orientation) field in IFD0 of the image.
        /// </summary>
        /// <param name="exifOrientation">Orientation value</param>
        public void SetExifOrientation(UInt16 exifOrientation)
        {
            try
            {
                // A UInt16 becomes an inline SHORT with count 1, replacing any existing value.
                mExifData.SetTagValue(mExifData.IFD[0], 274, exifOrientation);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Set an Exif ASCII value for the image in IFD0 with Tag = 305. 
        /// </summary>
        /// <param name="text">The text to be included, 0-padded string.</param>
        public void SetExifSoftwareTag(byte[] text)
        {
            try
            {
                // With no type given, the array is stored as ASCII; the caller should include the
                // terminating NUL because the getter strips the last byte.
                mExifData.SetTagValue(mExifData.IFD[0], 0x0131, text);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Set the Exif data and time original, digitized or TIFF tag fileds.
        /// </summary>
        /// <param name="dateTime">The date and time as bytes.</param>
        /// <param name="exifDateTimeFlags">Tags DateTimeOriginal, DateTimeDigitized and DateTimeTiff</param>
        public void SetExifDateTimeTag(byte[] dateTime, ExifDateTimeFlags exifDateTimeFlags = ExifDateTimeFlags.DateTimeAll)
        {
            try
            {
                // The date tags go into the Exif sub-IFD found through pointer 0x8769. When IFD0
                // has no such pointer, nothing is set, not even tag 306.
                for (int i = 0; i < mExifData.IFD[0].Count(); i++)
                {
                    var tag = mExifData.IFD[0][i].Tag;

                    if (tag == 0x8769)
                    {
                        if ((exifDateTimeFlags & ExifDateTimeFlags.DateTimeOriginal) != 0) mExifData.SetTagValue(mExifData.IFD[0][i].ChildFields, 0x9003, dateTime);
                        if ((exifDateTimeFlags & ExifDateTimeFlags.DateTimeDigitized) != 0) mExifData.SetTagValue(mExifData.IFD[0][i].ChildFields, 0x9004, dateTime);
                        // This insert can shift entries of the list being walked; the break right
                        // after ends the loop before that matters.
                        if ((exifDateTimeFlags & ExifDateTimeFlags.DateTimeTiff) != 0) mExifData.SetTagValue(mExifData.IFD[0], 306, dateTime);
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Set the Exif Make and Model tags to a specified text. Each is Ascii string.
        /// </summary>
        /// <param name="make">Make of the camera</param>
        /// <param name="model">Model of the camera.</param>
        public void SetExifMakeAndModelTags(byte[] make, byte[] model)
        {
            try
            {
                // Each array is stored as ASCII and replaces any existing field with the same tag.
                mExifData.SetTagValue(mExifData.IFD[0], 271, make);
                mExifData.SetTagValue(mExifData.IFD[0], 272, model);
            }
            catch
            {
            }
        }


        /// <summary>
        /// After the image is cropped or scaled, the width and height should be updated.
        /// </summary>
        /// <param name="width">Width in pixels.</param>
        /// <param name="height">Height in pixels.</param>
        public void SetExifWidthAndHeight(int width, int height)
        {
            try
            {
                for (int i = 0; i < mExifData.IFD[0].Count(); i++)
                {
                    var tag = mExifData.IFD[0][i].Tag;

                    if (tag == 0x8769)
                    {
                        // The cast keeps the low 16 bits, so 70000 becomes 4464.
                        mExifData.SetTagValue(mExifData.IFD[0][i].ChildFields, 0xA002, (UInt16)width);
                        mExifData.SetTagValue(mExifData.IFD[0][i].ChildFields, 0xA003, (UInt16)height);
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the string with the software name in the Tag = 305 field in IFD0 of the image. Returns null if the fields were not properly set or available.
        /// </summary>
        /// <returns></returns>
        public string GetExifSoftwareTag()
        {
            string result = null;
            try
            {
                byte[] value = (byte[])mExifData.GetTagValue(mExifData.IFD[0], 0x131);
                // Drops the last byte, the expected NUL. A missing tag or an empty array throws,
                // leaving result null.
                result = Encoding.UTF8.GetString(value, 0, value.Count() - 1);
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Set the Exif Image Description data (tag = 270) with available metadata.
        /// </summary>
        /// <param name="text">String encoded in UTF8.</param>
        public void SetExifImageDescriptionTag(byte[] text)
        {
            try
            {
                mExifData.SetTagValue(mExifData.IFD[0], 0x010e, text);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the string with the Exif Image Description in the Tag = 270 field in IFD0 of the image. Returns null if the fields were not properly set or available.
        /// </summary>
        /// <returns></returns>
        public string GetExifImageDescriptionTag()
        {
            string result = null;
            try
            {
                byte[] value = (byte[])mExifData.GetTagValue(mExifData.IFD[0], 0x010e);
                // Same decoding as the software tag: the last byte is dropped, and failure returns
                // null.
                result = Encoding.UTF8.GetString(value, 0, value.Count() - 1);
            }
            catch
            {
            }

            return result;
        }

        public void DeleteThumbnail()
        {
            // Removing IFD1 makes IFD0 the last IFD, so Encode writes a zero next pointer and no
            // thumbnail. With one IFD or fewer, nothing changes.
            if (mExifData != null && mExifData.IFD != null && mExifData.IFD.Count > 1)
            {
                mExifData.IFD.RemoveAt(1);
                mExifData.ThumbnailJpeg = null;
            }
        }

        /// <summary>
        /// General debugging purposes. Prints the Exif Data hierarchy.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Delegates to the container's dump of every IFD, its children and the thumbnail size.
            return mExifData.ToString();
        }
  }
}
