/*
 * Describes a slice of a byte array by offset and length, with a UTF-8 string view and a copying
 * view. The array is referenced, not copied, until asByteArray runs.
 */
using System.Text;

namespace com.prirovel.client.sys
{
	public class ByteSegment
	{
		public static ByteSegment EMPTY = new ByteSegment(new byte[]{});

		public byte[] m_bytes;
		public int m_offset;
		public int m_length;

		public ByteSegment(byte[] bytes, int offset, int length)
		{
			m_bytes = bytes;
			m_offset = offset;
			m_length = length;
		}

		public ByteSegment(byte[] bytes)
		{
			m_bytes = bytes;
			m_offset = 0;
			m_length = (bytes != null ? bytes.Length : 0);
		}

		public override string ToString()
		{
		    return Encoding.UTF8.GetString(m_bytes,m_offset,m_length);
		}
	
		/// <summary>
		/// Copies only the slice into a new array of length m_length.
		/// </summary>
		public byte[] asByteArray()
		{
			byte[] bytes = new byte[m_length];
			for (int i = 0; i < m_length; ++i)
			{
				bytes[i] = m_bytes[m_offset + i];
			}
			return bytes;
		}
	}

}
