/*
 * Encodes and decodes Base64 and Base32 over ByteSegment views with one bit-packing routine each
 * way, driven by a character table and a bits-per-character width, and computes CRC-32 bitwise;
 * md5 is left to subclasses and sha1 is not supported.
 */
using System;
using System.Windows;
using System.Windows.Resources;

namespace com.prirovel.client.sys.util
{
	public abstract class BaseUtil : Util
	{
		/// <summary>
		/// Character tables indexed by digit value; reverse turns them into 128-entry lookup tables
		/// for decoding, built on first use and cached.
		/// </summary>
		private static byte[] b64e = BytesForString("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/");
		private static byte[] b32e = BytesForString("ABCDEFGHIJKLMNOPQRSTUVWXYZ234567");

		private static int[] b64d = null;
		private static int[] b32d = null;

		private static byte[] BytesForString(string s)
		{
			char[] chars = s.ToCharArray();
			byte[] bytes = new byte[chars.Length];
			for (int i = 0, l = chars.Length; i < l; i++)
			{
				bytes[i] = (byte)chars[i];
			}
			return bytes;
		}

		/// <summary>
		/// Entries absent from the table stay -1, which decodeBaseN treats as characters to skip.
		/// </summary>
		private static int[] reverse(byte[] table)
		{
			int[] rt = new int[128];
			for (int i = 0; i < 128; i++)
			{
				rt [i] = -1;
			}
			for (int i = 0; i < table.Length; i++)
			{
				rt [table [i]] = i;
			}
			return rt;
		}

		/// <summary>
		/// Each valid character shifts bitsPer bits into pending, and whenever eight or more are
		/// held the top eight are emitted. Padding, whitespace and other unknown characters are
		/// skipped, input bytes are masked to seven bits, and leftover bits at the end are dropped.
		/// Only low bits of pending are read, so bits shifted out the top do not matter.
		/// </summary>
		private ByteSegment decodeBaseN(ByteSegment bytesIn, int[] decodeTable, int bitsPer)
		{
			int start = bytesIn.m_offset;
			int end = bytesIn.m_length;
			byte[] src = bytesIn.m_bytes;
			// E.g. 8 Base64 characters ending in two '=' allocate 6 bytes but yield 4, since 36
			// bits give four whole bytes.
			byte[] result = new byte[(end * bitsPer + 7) / 8]; // overestimates when '=' used
			int remainBits = 0;
			int pending = 0;
			int nresult = 0;

			int n = 0;
			int i = 0;

			for (; n < end; n++)
			{
				if ((i = decodeTable[src[start++] & 0x7f]) < 0)
					continue;
				pending = pending << bitsPer | i;
				if ((remainBits += bitsPer) >= 8)
				{
					remainBits -= 8;
					result[nresult++] = (byte)(pending >> remainBits);
				}
			}
			return new ByteSegment(result, 0, nresult);
		}

		private ByteSegment encodeBaseN(ByteSegment bytesIn, byte[] encodeTable, int bitsPer, int frameSize)
		{
			int end = bytesIn.m_length;
			int start = bytesIn.m_offset;
			byte[] src = bytesIn.m_bytes;

			// Rounds up to whole frames of frameSize bits, each giving frameSize/bitsPer
			// characters: 4 input bytes in Base64 give (32+23)/24 = 2 frames of 4, so 8
			// characters.
			byte[] result = new byte[((end * 8 + (frameSize - 1)) / frameSize) * (frameSize / bitsPer)];
			// Low-bit mask, 0x3F for 6 bits and 0x1F for 5.
			int index = ~(-1 << bitsPer);
			int remainBits = 0;
			int pending = 0;
			int nresult = 0;

			for(int n = 0; n < end; n++){
				pending = pending << 8 | src[start++] & 0xff;
				remainBits += 8;
				while(remainBits >= bitsPer) {
					remainBits -= bitsPer;
					int d = index & (pending >> remainBits);
					result[nresult++] = encodeTable[d];
				}
			}

			// Leftover bits are left-aligned and zero-filled into one last digit; e.g. 4 bytes
			// give 5 full sextets plus 2 bits, so 6 digits, and the loop below pads with two '='.
			if(remainBits > 0){
				int d = index & (pending << (bitsPer - remainBits));
				result[nresult++] = encodeTable[d];
			}

			for(; (nresult < result.Length); nresult++){
				result[nresult] = (byte)'=';
			}

			return new ByteSegment(result, 0, nresult);
		}

		public ByteSegment base64decode(ByteSegment s)
		{
			if (b64d == null)
			{
				b64d = reverse(b64e);
			}
			return decodeBaseN(s, b64d, 6);
		}

		public ByteSegment base32decode(ByteSegment s)
		{
			if (b32d == null)
			{
				b32d = reverse(b32e);
			}
			return decodeBaseN(s, b32d, 5);
		}

		public ByteSegment base64encode(ByteSegment s)
		{
			return encodeBaseN(s, b64e, 6, 24);
		}

		public ByteSegment base32encode(ByteSegment s)
		{
			return encodeBaseN(s, b32e, 5, 40);
		}

		public abstract ByteSegment md5(ByteSegment bytes);
		
		/// <summary>
		/// Reflected CRC-32 with polynomial 0xEDB88320, eight shifts per byte. The incoming crc is
		/// not inverted but the result is, so passing 0xFFFFFFFF gives the usual CRC-32, and
		/// continuing over more data means passing the previous result XORed with 0xFFFFFFFF.
		/// </summary>
		public virtual uint crc32(uint crc, byte[] bytes, int offset, int length)
		{
			uint CRC_32_POLY = 0xEDB88320;
			for (int m = offset; m < offset + length; m++)
			{
				uint keyByte = (uint) (bytes [m] & 0xFF);
				uint temp1 = (crc ^ keyByte) & 0xff;
				for (int i = 0; i < 8; i++)
				{
					if ((temp1 & 0x01) == 1)
					{
						temp1 = (temp1 >> 1) ^ CRC_32_POLY;
					}
					else
					{
						temp1 >>= 1;
					}
				}
				crc = (crc >> 8) ^ temp1;
			}
			crc ^= 0xffffffff;
			return crc;
		}

		public virtual ByteSegment sha1(ByteSegment message)
		{
			throw new NotSupportedException("sha1 not part of sys api");
		}
	}
}
