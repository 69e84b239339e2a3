/*
 * Reads a PNG from a seekable stream into an IMetadata. Parse first calls Validate, which checks
 * the eight-byte signature and that the first chunk's type bytes match the IHDR array, then picks
 * how many chunks to read by ParsingMode. GetChunks and GetNumberOfChunks walk the stream with
 * ParseChunk, which leaves the position at the next chunk's start. ParseChunks then folds the
 * resulting list into a Metadata, dispatching each known chunk type to its own Parse method. Every
 * read moves the one shared stream position, so each reader seeks explicitly before it starts.
 */
using Nokia.PngParser.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Nokia.PngParser
{
    public class PNGParser : IParser
    {
        private IMetadata _metadata = null;

        /// <summary>
        /// Throws ValidationException before any chunk is read when Validate fails; ParsingMode
        /// values outside the three cases throw NotImplementedException.
        /// </summary>
        public IMetadata Parse(Stream imageStream, ParsingMode mode)
        {
            //check if valid
            if (!Validate(imageStream))
            {
                throw new ValidationException("not valid PNG data");
            }
            switch (mode)
            {
                case ParsingMode.CompleteFile:
                    {;
                        // Reads every chunk to the end of the stream; IDAT chunks are collected
                        // too, but ParseChunks has no case for them and skips them.
                        return ParseChunks(GetChunks(imageStream));
                    }
                case ParsingMode.Metadata:
                    {
                        // Stops at the first IDAT chunk and leaves it out, so only chunks placed
                        // before the image data contribute; a tEXt or gAMA chunk after IDAT is not
                        // seen.
                        return ParseChunks(GetChunks(imageStream, Chunk.IDAT));
                    }
                case ParsingMode.BasicInfo:
                    {
                        // Reads only the first chunk, whose type bytes Validate has already
                        // checked against the IHDR array, so TextFields stays null and Gamma stays
                        // 0.
                        return ParseChunks(GetNumberOfChunks(imageStream, 1));
                    }
                default:
                    {
                        throw new NotImplementedException("The provided parsing mode is not supported");
                    }

            }
        }

        /// <summary>
        /// Starts at offset 8, just past the signature Validate compared, and reads chunks back to
        /// back until the stream ends or a chunk of type lastChunk appears. That chunk is dropped
        /// and reading stops; the default -1 means there is no stop type. Any failure, including a
        /// ParsingException from ParseChunk, is rethrown wrapped in a new ParsingException.
        /// </summary>
        private List<Chunk> GetChunks(Stream source, Int32 lastChunk = -1)
        {
            var chunks = new List<Chunk>();
            source.Seek(8, SeekOrigin.Begin);
            try
            {
                while (source.Position < source.Length)
                {
                    // Passing the current position works because ParseChunk consumes the length,
                    // type, data and CRC, leaving Position at the next chunk's length field.
                    var chunk = ParseChunk(source, source.Position);
                    if (lastChunk != -1 && chunk.Type == lastChunk)
                    {
                        break;
                    }

                    chunks.Add(chunk);
                }
                return chunks;
            }
            catch (Exception e)
            {
                throw new ParsingException("Parsing failed", e);
            }
        }

        /// <summary>
        /// Same walk as GetChunks but stops after numberOfChunks chunks or at the end of the
        /// stream, whichever comes first. A count of zero or less returns an empty list without
        /// reading.
        /// </summary>
        private List<Chunk> GetNumberOfChunks(Stream source, Int32 numberOfChunks)
        {
            var chunks = new List<Chunk>();
            source.Seek(8, SeekOrigin.Begin);
            try
            {
                while (source.Position < source.Length && chunks.Count < numberOfChunks)
                {
                    var chunk = ParseChunk(source, source.Position);
                    chunks.Add(chunk);
                }
                return chunks;
            }
            catch (Exception e)
            {
                throw new ParsingException("Parsing failed", e);
            }
        }

        /// <summary>
        /// Decodes one chunk at offset: a four-byte big-endian length, then type, data and CRC read
        /// into one buffer. For a chunk with length 13 the buffer is 4 + 13 + 4 = 21 bytes, split
        /// into type bytes 0-3, data 4-16 and CRC 17-20.
        /// </summary>
        private Chunk ParseChunk(Stream source, Int64 offset)
        {
            source.Seek(offset, SeekOrigin.Begin);
            var lenghtData = new byte[4];
            source.Read(lenghtData, 0, lenghtData.Length);
            // Shifting yields an int whose sign bit is set when the first byte is 0x80 or more;
            // the UInt32 cast restores the full unsigned length.
            var chunkLength = (UInt32)((lenghtData[0] << 24) | (lenghtData[1] << 16) | (lenghtData[2] << 8) | (lenghtData[3]));
            var remaining = source.Length - source.Position;
            // Widening to Int64 keeps length plus eight from wrapping for lengths near
            // UInt32.MaxValue, so an oversized or truncated chunk is rejected before the buffer is
            // allocated.
            if ((Int64)chunkLength + Chunk.CHUNK_TYPE_LENGHT + Chunk.CHUNK_CRC_LENGTH > remaining)
            {
                throw new ParsingException("Chunk length exceeds the available data");
            }
            var chunkData = new Byte[(chunkLength + Chunk.CHUNK_TYPE_LENGHT + Chunk.CHUNK_CRC_LENGTH)];
            source.Read(chunkData, 0, chunkData.Length);
            var chunkType = chunkData.Take(Chunk.CHUNK_TYPE_LENGHT).ToArray();
            var actualData = chunkData.Skip(Chunk.CHUNK_TYPE_LENGHT).Take((Int32)chunkLength).ToArray();
            // The CRC starts after the type and the data actually taken, and is stored in Crc as
            // read.
            var crc = chunkData.Skip(Chunk.CHUNK_TYPE_LENGHT + actualData.Length).Take(Chunk.CHUNK_CRC_LENGTH).ToArray();
            // Type and Crc are packed big-endian into Int32, so Type compares directly with the
            // Chunk type constants in ParseChunks.
            var currChunk = new Chunk()
            {
                Length = chunkLength,
                Data = actualData,
                Type = ((chunkType[0] << 24) | (chunkType[1] << 16) | (chunkType[2] << 8) | (chunkType[3])),
                Crc = (crc[0] << 24) | (crc[1] << 16) | (crc[2] << 8) | (crc[3]),
            };
            return currChunk;
        }

        /// <summary>
        /// Parses chunks content;
        /// </summary>
        private IMetadata ParseChunks(List<Chunk> chunkList)
        {
            // Fields are filled as chunks arrive in file order, so a later gAMA overwrites an
            // earlier one and a bKGD chunk sees whatever ColorMode an earlier IHDR has set. Chunk
            // types without a case are skipped.
            var metadata = new Metadata();
            foreach (var chunk in chunkList)
            {
                switch (chunk.Type)
                {
                    case Chunk.IHDR:
                        {
                            var basicInfo = ParseIHDR(chunk);
                            metadata.ImageHeight = basicInfo.ImageHeight;
                            metadata.ImageWidth = basicInfo.ImageWidth;
                            metadata.BitDepth = basicInfo.BitDepth;
                            metadata.Compression = basicInfo.Compression;
                            metadata.Filtering = basicInfo.FilteringMode;
                            metadata.ColorMode = basicInfo.ColorMode;
                            metadata.Interlace = basicInfo.InterlaceMode;
                            break;
                        }
                    case Chunk.tEXt:
                        {
                            // TextFields is created only on the first tEXt chunk, so it stays null
                            // for images without one and callers must check for null.
                            if (metadata.TextFields == null)
                            {
                                metadata.TextFields = new Dictionary<string, string>();
                            }
                            // A repeated keyword keeps the value from its first chunk.
                            var textField = ParsetEXt(chunk);
                            if (!metadata.TextFields.Any(f => f.Key == textField.Key))
                            {
                                metadata.TextFields.Add(textField);
                            }
                            break;
                        }
                    case Chunk.gAMA:
                        {
                            metadata.Gamma = ParsegAMA(chunk);
                            break;
                        }
                    case Chunk.pHYS:
                        {
                            // Nothing from pHYs goes into Metadata; the call can still throw
                            // ParsingException for a chunk with fewer than eight data bytes, which
                            // ends parsing.
                            ParsepHYS(chunk);
                            break;
                        }
                    case Chunk.PLTE:
                        {
                            // Only the chunk type is checked; palette contents are not read into
                            // Metadata.
                            ParsePLTE(chunk);
                            break;
                        }
                        case Chunk.bKGD:
                        {
                            // ColorMode decides how many background bytes are read; if no IHDR
                            // chunk came first, it is still the default GrayScale value 0.
                            ParsebKGB(chunk, metadata.ColorMode);
                            break;
                        }
                }
            }
            return metadata;
        }


        /// <summary>
        /// Decodes the 13-byte IHDR layout: width in bytes 0-3 and height in bytes 4-7, both
        /// big-endian, then bit depth, color type, compression, filter and interlace in bytes 8-12.
        /// Data shorter than 13 bytes raises IndexOutOfRangeException, which is rethrown as
        /// ParsingException.
        /// </summary>
        private IBasicInfo ParseIHDR(Chunk chunk)
        {
            if (chunk == null)
                throw new ArgumentNullException("chunk");

            if (chunk.Type != Chunk.IHDR)
                throw new ParsingException("Not valid IDHR chunk");
            try
            {
                var basic = new BasicInfo();
                // Data bytes 00 00 01 00 give a width of 256; a value with the top bit set comes
                // out negative in Int32.
                basic.ImageWidth = (int)(chunk.Data[0] << 24 | chunk.Data[1] << 16 | chunk.Data[2] << 8 | chunk.Data[3]);
                basic.ImageHeight = (int)(chunk.Data[4] << 24 | chunk.Data[5] << 16 | chunk.Data[6] << 8 | chunk.Data[7]);
                basic.BitDepth = (byte)(chunk.Data[8]);
                // The color byte is cast without a range check, so a value such as 5 yields a
                // ColorMode with no named member, which later makes ParsebKGB throw if a bKGD
                // chunk follows.
                basic.ColorMode = (ColorMode)chunk.Data[9];
                // Only 0 maps to a named method; any other byte becomes Unknown rather than an
                // error.
                basic.Compression = (chunk.Data[10] == 0) ? CompressionMethod.DeflateInflate : CompressionMethod.Unknown;
                basic.FilteringMode = (chunk.Data[11] == 0) ? FilterMethod.Adaptivet : FilterMethod.Unknown;
                switch (chunk.Data[12])
                {
                    case 0:
                        {
                            basic.InterlaceMode = InterlaceMode.NoInterlace;
                            break;
                        }
                    case 1:
                        {
                            basic.InterlaceMode = InterlaceMode.Adam7;
                            break;
                        }
                    default:
                        {
                            basic.InterlaceMode = InterlaceMode.Unknown;
                            break;
                        }
                }
                return basic;
            }
            catch (Exception e)
            {
                throw new ParsingException("IDHR", e);
            }
        }

        /// <summary>
        /// Reads a big-endian unsigned integer and divides it by 100000, so a stored 45455 gives
        /// 0.45455. The UInt32 cast keeps values above Int32.MaxValue positive, and fewer than four
        /// data bytes throws, rethrown as ParsingException.
        /// </summary>
        private float ParsegAMA(IChunk chunk)
        {

            if (chunk == null)
                throw new ArgumentNullException("gAMA");

            if (chunk.Type != Chunk.gAMA)
                throw new ParsingException("Not valid gAMA field");
            try
            {
                var val = (UInt32)((chunk.Data[0] << 24) | (chunk.Data[1] << 16) | (chunk.Data[2] << 8) | (chunk.Data[3]));
                return (float)val / 100000f;
            }
            catch (Exception e)
            {
                throw new ParsingException("gAMA", e);
            }
        }

        /// <summary>
        /// Checks the chunk type and reads two big-endian unsigned values from data bytes 0-3 and
        /// 4-7, throwing ParsingException when fewer than eight bytes are present; it returns
        /// nothing to ParseChunks.
        /// </summary>
        private void ParsepHYS(IChunk chunk)
        {
            if (chunk == null)
                throw new ArgumentNullException("pHYS");

            if (chunk.Type != Chunk.pHYS)
                throw new ParsingException("Not valid pHYS");
            try
            {
                var xAxys = (uint)(chunk.Data[0] << 24 | chunk.Data[1] << 16 | chunk.Data[2] << 8 | chunk.Data[3]);
                var yAxys = (uint)(chunk.Data[4] << 24 | chunk.Data[5] << 16 | chunk.Data[6] << 8 | chunk.Data[7]);
            }
            catch (Exception e)
            {
                throw new ParsingException("pHYS", e);
            }
        }

        /// <summary>
        /// Checks only that a chunk is given and has type PLTE; its Data is not read.
        /// </summary>
        private void ParsePLTE(IChunk chunk)
        {
            if (chunk == null)
                throw new ArgumentNullException("PLTE");

            if (chunk.Type != Chunk.PLTE)
                throw new ParsingException("Not valid PLTE chunk");
        }

        /// <summary>
        /// Reads background bytes according to colorMode: two bytes for RGB, GrayScale and their
        /// alpha variants, one byte for Palette. Short Data or a ColorMode without a case throws;
        /// the inner ParsingException is caught by the same try and rethrown wrapped with message
        /// bKGB. Nothing is returned.
        /// </summary>
        private void ParsebKGB(IChunk chunk, ColorMode colorMode)
        {
            if (chunk == null)
                throw new ArgumentNullException("bKGB");

            if (chunk.Type != Chunk.bKGD)
                throw new ParsingException("Not valid bKGB chunk");
            try
            {
                switch (colorMode)
                {
                    case ColorMode.RGB:
                    case ColorMode.GrayScale:
                        {
                            int val = chunk.Data[0] << 24 | chunk.Data[1] << 16;
                            break;
                        }
                    case ColorMode.GrayScaleAndAlpha:
                    case ColorMode.RBGAndAlpha:
                        {
                            int val = (chunk.Data[0] << 24 | chunk.Data[1] << 16) >> 8;
                            break;
                        }
                    case ColorMode.Palette:
                        {
                            byte val = chunk.Data[0];
                            break;
                        }
                    default:
                        {
                            throw new ParsingException("Invalid ColorMode");
                        }
                }
            }
            catch (Exception e)
            {
                throw new ParsingException("bKGB", e);
            }
        }

        /// <summary>
        /// Splits Data at the first zero byte into keyword and text, both decoded as UTF-8. For the
        /// bytes Title, 0, Hi (8 bytes), TakeWhile counts 5, fieldNameLength is 6 and contentLength
        /// is 2, giving Title and Hi. With no zero byte, contentLength becomes -1 and GetString
        /// throws, rethrown as ParsingException.
        /// </summary>
        private KeyValuePair<string, string> ParsetEXt(Chunk chunk)
        {

            if (chunk == null)
                throw new ArgumentNullException("chunk");

            if (chunk.Type != Chunk.tEXt)
                throw new ParsingException("Not valid tEXt chunk");

            try
            {
                // The +1 counts the separating zero byte, so the value starts just after it.
                var fieldNameLength = chunk.Data.TakeWhile(x => x != 0).Count() + 1;
                var contentLength = chunk.Data.Length - fieldNameLength;
                var keyStr = Encoding.UTF8.GetString(chunk.Data, 0, fieldNameLength - 1);
                var valStr = Encoding.UTF8.GetString(chunk.Data, fieldNameLength, contentLength);
                return new KeyValuePair<string, string>(keyStr, valStr);
            }
            catch (Exception e)
            {
                throw new ParsingException("tEXt", e);
            }
        }

        /// <summary>
        /// Validate compares the stream's first eight bytes with PNG_HEADER and the first chunk's
        /// type bytes with IHDR; neither array is changed.
        /// </summary>
        private Byte[] PNG_HEADER = new Byte[8] { 0x89, 0x50, 0x4e, 0x47, 0xd, 0xa, 0x1a, 0xa };
        private Byte[] IHDR = new Byte[4] { 0x49, 0x48, 0x44, 0x52 };

        /// <summary>
        /// Needs a seekable stream because it uses Length and Seek, and streams of eight bytes or
        /// less return false at once. After the signature it skips four bytes, the first chunk's
        /// length field, so the next four read are that chunk's type. It leaves the position past
        /// those bytes, which is harmless because Parse's readers seek to 8 themselves.
        /// </summary>
        public Boolean Validate(Stream source)
        {
            if (source.Length > 8)
            {
                source.Seek(0, SeekOrigin.Begin);
                var buffer = new byte[8];
                source.Read(buffer, 0, 8);
                if (buffer.SequenceEqual(PNG_HEADER))
                {
                    var tmp = new byte[4];
                    source.Seek(4, SeekOrigin.Current);
                    source.Read(tmp, 0, 4);
                    if (tmp.SequenceEqual(IHDR))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
