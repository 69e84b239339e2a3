using System;
using System.Collections.Generic;
using System.IO;

namespace ApplicationFramework.Ndef
{
    /// <summary>
    /// An NDEF message: its records in order, written to and read from the NFC Forum NDEF byte form.
    /// Each record is a header byte (MB, ME, CF, SR and IL flags over the three TNF bits), the type
    /// length, the payload length (one byte when SR is set, else four, big-endian), the id length when
    /// IL is set, then the type, the id and the payload.
    /// </summary>
    public class NdefMessage : List<NdefRecord>
    {
        private const byte MessageBegin = 0x80;
        private const byte MessageEnd = 0x40;
        private const byte Chunked = 0x20;
        private const byte ShortRecord = 0x10;
        private const byte IdLength = 0x08;
        private const byte TnfMask = 0x07;

        public byte[] ToByteArray()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                for (int i = 0; i < Count; i++)
                {
                    NdefRecord record = this[i];
                    byte[] type = record.Type ?? new byte[0];
                    byte[] payload = record.Payload ?? new byte[0];
                    bool shortRecord = payload.Length < 256;

                    byte header = (byte)((byte)record.TypeNameFormat & TnfMask);
                    if (i == 0) header |= MessageBegin;
                    if (i == Count - 1) header |= MessageEnd;
                    if (shortRecord) header |= ShortRecord;

                    stream.WriteByte(header);
                    stream.WriteByte((byte)type.Length);
                    if (shortRecord)
                    {
                        stream.WriteByte((byte)payload.Length);
                    }
                    else
                    {
                        stream.WriteByte((byte)(payload.Length >> 24));
                        stream.WriteByte((byte)(payload.Length >> 16));
                        stream.WriteByte((byte)(payload.Length >> 8));
                        stream.WriteByte((byte)payload.Length);
                    }
                    stream.Write(type, 0, type.Length);
                    stream.Write(payload, 0, payload.Length);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads the records up to the one flagged as the message end. Throws ArgumentException when
        /// the bytes end early or hold a chunked record.
        /// </summary>
        public static NdefMessage FromByteArray(byte[] rawMessage)
        {
            if (rawMessage == null) throw new ArgumentNullException("rawMessage");

            NdefMessage message = new NdefMessage();
            int position = 0;
            byte header;
            do
            {
                header = Read(rawMessage, ref position, 1)[0];
                if ((header & Chunked) != 0)
                {
                    throw new ArgumentException("Chunked NDEF records are not supported.", "rawMessage");
                }

                int typeLength = Read(rawMessage, ref position, 1)[0];
                int payloadLength;
                if ((header & ShortRecord) != 0)
                {
                    payloadLength = Read(rawMessage, ref position, 1)[0];
                }
                else
                {
                    byte[] length = Read(rawMessage, ref position, 4);
                    payloadLength = (length[0] << 24) | (length[1] << 16) | (length[2] << 8) | length[3];
                }
                int idLength = (header & IdLength) != 0 ? Read(rawMessage, ref position, 1)[0] : 0;

                NdefRecord record = new NdefRecord((TypeNameFormatType)(header & TnfMask), Read(rawMessage, ref position, typeLength));
                Read(rawMessage, ref position, idLength);
                record.Payload = Read(rawMessage, ref position, payloadLength);
                message.Add(record);
            }
            while ((header & MessageEnd) == 0);

            return message;
        }

        private static byte[] Read(byte[] raw, ref int position, int count)
        {
            if (count < 0 || position + count > raw.Length)
            {
                throw new ArgumentException("The NDEF message ends before its last record.", "rawMessage");
            }
            byte[] part = new byte[count];
            Array.Copy(raw, position, part, 0, count);
            position += count;
            return part;
        }
    }
}
