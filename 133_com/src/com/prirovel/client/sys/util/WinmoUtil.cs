/*
 * Hashes the bytes a ByteSegment covers with MD5Core and returns the digest as a new segment, or
 * null on any exception.
 */
using System;
using System.IO.IsolatedStorage;

namespace com.prirovel.client.sys.util
{
	public class WinmoUtil : BaseUtil
	{	
		public override ByteSegment md5(ByteSegment message)
		{
			try
			{
				byte[] ret = MD5Core.GetHash(message.m_bytes, message.m_offset, message.m_length);
				return new ByteSegment(ret, 0, ret.Length);
			}
			catch(Exception)
			{				
				return null;
			}
		}
	}
}
