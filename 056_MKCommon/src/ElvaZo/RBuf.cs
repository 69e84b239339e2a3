/*
 * Keeps bytes in a circular array that grows on demand, so data written at one end is read, peeked
 * or searched from the other in first-in, first-out order. Most operations come in flavors: Try
 * methods act only if the whole count fits, plain methods clamp to what fits and return the count,
 * and WriteAll methods first enlarge the array. Callers can also fill the array in place by taking
 * NextWritableSegment and then calling Advance, or drain it by taking NextReadableSegment and then
 * calling Skip. Peek and search offsets count from the current read position, not from array
 * indices.
 */
using System;

namespace ElvaZo
{
	#region RBuf
	public class RBuf
	{
		#region Implementation
		/// <summary>
		/// Stays null until the first growth, so a new buffer reports zero capacity and zero
		/// writable bytes.
		/// </summary>
		protected byte[]				Buf;
		/// <summary>
		/// RSz is the count of unread bytes, RIdx the array index of the oldest one and WIdx the
		/// index where the next byte goes; WIdx equals (RIdx + RSz) modulo the array length.
		/// </summary>
		protected int					RSz, WIdx, RIdx;
		protected int					BSz { get { return Buf == null ? 0 : Buf.Length; } }
		/// <summary>
		/// Free space; with a full buffer WIdx equals RIdx, and RSz is what tells full from empty.
		/// </summary>
		protected int					WSz { get { return BSz - RSz; } }
		#endregion
		#region Construction and destruction
		public RBuf()					{ Buf = null; RSz = WIdx = RIdx = 0; }
		~RBuf()							{ }
		#endregion
		#region Public
		// About possible size.
		public int						Capacity()										{ return BSz; }
		/// <summary>
		/// Only resets the counters; the array and its capacity are kept.
		/// </summary>
		public void						Clear()											{ RSz = WIdx = RIdx = 0; }
		public void						Reserve( int aCnt )								{ _Reserve( aCnt ); }
		// Low-level writing. You can write max Writable() bytes before overflow
		public int						Writable()										{ return WSz; }
		/// <summary>
		/// Gives only the contiguous run up to the array's end. With 8 slots, WIdx 6 and 5 free,
		/// the count is 2, and the remaining 3 free slots come in the next call after Advance wraps
		/// WIdx to 0.
		/// </summary>
		public byte[]					NextWritableSegment( out int aOff, out int aCnt )	{ aOff = WIdx; aCnt = Math.Min( WSz, BSz - aOff ); return Buf; }
		/// <summary>
		/// Marks bytes already placed in the writable segment as data; it copies nothing.
		/// </summary>
		public bool						TryAdvance( int aCnt )							{ if( aCnt > WSz ) return false; _Advance( aCnt ); return true; }
		public int						Advance( int aCnt )								{ _Advance( aCnt = Math.Min( aCnt, WSz ) ); return aCnt; }
		// Convenience writing 1 byte
		public bool						TryWrite( byte aVal )							{ if( 1 > WSz ) return false; _Write( aVal ); return true; }
		public int						Write( byte aVal )								{ if( 1 > WSz ) return 0; _Write( aVal ); return 1; }
		/// <summary>
		/// Grows before writing, so it always stores the byte, unlike Write, which returns 0 when
		/// full.
		/// </summary>
		public int						WriteAll( byte aVal )							{ _Reserve( 1 ); _Write( aVal ); return 1; }
		// Convenience writing array
		public bool						TryWrite( byte[] aBuf )							{ return TryWrite( aBuf, 0, aBuf.Length ); }
		public int						Write( byte[] aBuf )							{ return Write( aBuf, 0, aBuf.Length ); }
		public int						WriteAll( byte[] aBuf )							{ return WriteAll( aBuf, 0, aBuf.Length ); }
		public bool						TryWrite( byte[] aBuf, int aCnt )				{ return TryWrite( aBuf, 0, aCnt ); }
		public int						Write( byte[] aBuf, int aCnt )					{ return Write( aBuf, 0, aCnt ); }
		public int						WriteAll( byte[] aBuf, int aCnt )				{ return WriteAll( aBuf, 0, aCnt ); }
		public bool						TryWrite( byte[] aBuf, int aOff, int aCnt )		{ if( aCnt > WSz ) return false; _Write( aBuf, aOff, aCnt ); return true; }
		/// <summary>
		/// Writes only as many bytes as are free and drops the rest, returning how many were taken.
		/// </summary>
		public int						Write( byte[] aBuf, int aOff, int aCnt )		{ _Write( aBuf, aOff, aCnt = Math.Min( aCnt, WSz ) ); return aCnt; }
		public int						WriteAll( byte[] aBuf, int aOff, int aCnt )		{ _Reserve( aCnt ); _Write( aBuf, aOff, aCnt ); return aCnt; }
		// Low-level reading. You can read max Readable() bytes before empty
		public int						Readable()										{ return RSz; }
		/// <summary>
		/// Same contiguous-run rule as the writable segment; the caller consumes the run with Skip.
		/// </summary>
		public byte[]					NextReadableSegment( out int aOff, out int aCnt ) { aOff = RIdx; aCnt = Math.Min( RSz, BSz - aOff ); return Buf; }
		public bool						TrySkip( int aCnt )								{ if( aCnt > RSz ) return false; _Skip( aCnt ); return true; }
		public int						Skip( int aCnt )								{ _Skip( aCnt = Math.Min( aCnt, RSz ) ); return aCnt; }
		public bool						TryPeek( byte[] aBuf, int aOff, int aCnt )		{ if( aCnt > RSz ) return false; _Peek( aBuf, aOff, aCnt ); return true; }
		public int						Peek( byte[] aBuf, int aOff, int aCnt )			{ _Peek( aBuf, aOff, aCnt = Math.Min( aCnt, RSz ) ); return aCnt; }
		public bool						TryPeekAt( int aAt, byte[] aBuf, int aOff, int aCnt ) { if( aAt + aCnt > RSz ) return false; _PeekAt( aAt, aBuf, aOff, aCnt ); return true; }
		/// <summary>
		/// Returns 0 when the offset is at or past the unread data, else clamps the count to the
		/// bytes after that offset.
		/// </summary>
		public int						PeekAt( int aAt, byte[] aBuf, int aOff, int aCnt ) { if( aAt >= RSz ) return 0; _PeekAt( aAt, aBuf, aOff, aCnt = Math.Min( aCnt, RSz - aAt ) ); return aCnt; }
		public bool						TryRead( byte[] aBuf, int aOff, int aCnt )		{ if( aCnt > RSz ) return false; _Read( aBuf, aOff, aCnt ); return true; }
		public int						Read( byte[] aBuf, int aOff, int aCnt )			{ _Read( aBuf, aOff, aCnt = Math.Min( aCnt, RSz ) ); return aCnt; }
		// Scan for bytes
		public int						IndexOf( byte aVal )							{ return 1 > RSz ? -1 : _IndexOf( aVal ); }
		public int						IndexOf( byte aVal, int aStartAt )				{ return aStartAt >= RSz ? -1 : _IndexOf( aVal, aStartAt ); }
		public int						IndexOf( byte[] aBuf, int aOff, int aCnt )		{ return aCnt > RSz ? -1 : _IndexOf( aBuf, aOff, aCnt ); }
		public int						IndexOf( byte[] aBuf, int aOff, int aCnt, int aStartAt ) { return aStartAt + aCnt > RSz ? -1 : _IndexOf( aBuf, aOff, aCnt, aStartAt ); }
		public int						IndexOfAny( byte[] aBuf, int aOff, int aCnt )	{ return 1 > RSz ? -1 : _IndexOfAny( aBuf, aOff, aCnt ); }
		public int						IndexOfAny( byte[] aBuf, int aOff, int aCnt, int aStartAt ) { return aStartAt >= RSz ? -1 : _IndexOfAny( aBuf, aOff, aCnt, aStartAt ); }
		public int						IndexOfNeither( byte[] aBuf, int aOff, int aCnt ) { return 1 > RSz ? -1 : _IndexOfNeither( aBuf, aOff, aCnt ); }
		public int						IndexOfNeither( byte[] aBuf, int aOff, int aCnt, int aStartAt ) { return aStartAt >= RSz ? -1 : _IndexOfNeither( aBuf, aOff, aCnt, aStartAt ); }
		#endregion
		#region Services
		/// <summary>
		/// New size is the old size plus the larger of the old size and the shortfall. From 0 with
		/// a shortfall of 5 it becomes 5; from 8 with a shortfall of 3 it becomes 16. Unread bytes
		/// are unwrapped to the front, so RIdx becomes 0 and WIdx follows the data.
		/// </summary>
		protected void					_Grow( int aCnt )								{ int hoby = BSz + Math.Max( BSz, aCnt ); int have = RSz; byte[] buf = new byte[hoby]; if( have != 0 ) _Peek( buf, 0, have ); Buf = buf; RSz = WIdx = have; RIdx = 0; }
		/// <summary>
		/// Grows only by the shortfall. With 8 slots, 6 used and 5 wanted, it asks _Grow for 3,
		/// which yields 16 slots and 10 free.
		/// </summary>
		protected void					_Reserve( int aCnt )							{ int needToWrite = WSz; if( aCnt > needToWrite ) _Grow( aCnt - needToWrite ); }
		/// <summary>
		/// Wraps by one subtraction, so it relies on the count never exceeding the array length,
		/// which the free-space checks keep.
		/// </summary>
		protected void					_Advance( int aCnt )							{ RSz += aCnt; if( ( WIdx += aCnt ) >= BSz ) WIdx -= BSz; }
		protected void					_Write( byte aVal )								{ Buf[WIdx] = aVal; _Advance( 1 ); }
		/// <summary>
		/// Splits at the array end. With 8 slots, WIdx 6 and 4 bytes, 2 go to indices 6 and 7, 2 go
		/// to 0 and 1, and WIdx ends at 2.
		/// </summary>
		protected void					_Write( byte[] aBuf, int aOff, int aCnt )		{ if( Buf == null ) return; int wIdx = WIdx, avail = Math.Min( aCnt, BSz - wIdx ); Array.Copy( aBuf, aOff, Buf, wIdx, avail ); if( aCnt != avail ) Array.Copy( aBuf, aOff + avail, Buf, 0, aCnt - avail ); _Advance( aCnt ); }
		protected void					_Skip( int aCnt )								{ RSz -= aCnt; if( ( RIdx += aCnt ) >= BSz ) RIdx -= BSz; }
		protected byte					_Peek()											{ return Buf[RIdx]; }
		protected void					_Peek( byte[] aBuf, int aOff, int aCnt )		{ if( Buf == null ) return; int rIdx = RIdx, avail = Math.Min( aCnt, BSz - rIdx ); Array.Copy( Buf, rIdx, aBuf, aOff, avail ); if( aCnt != avail ) Array.Copy( Buf, 0, aBuf, aOff + avail, aCnt - avail ); }
		protected byte					_PeekAt( int aAt )								{ if( ( aAt += RIdx ) >= BSz ) aAt -= BSz; return Buf[aAt]; }
		/// <summary>
		/// If the start offset already wraps past the array end, the whole range lies in the front
		/// part, so one copy is enough. Otherwise it splits like _Peek.
		/// </summary>
		protected void					_PeekAt( int aAt, byte[] aBuf, int aOff, int aCnt ) { if( ( aAt += RIdx ) >= BSz ) { Array.Copy( Buf, aAt -= BSz, aBuf, aOff, aCnt ); return; } int avail = Math.Min( aCnt, BSz - aAt ); Array.Copy( Buf, aAt, aBuf, aOff, avail ); if( aCnt != avail ) Array.Copy( Buf, 0, aBuf, aOff + avail, aCnt - avail ); }
		protected byte					_Read()											{ byte rval = _Peek(); _Skip( 1 ); return rval; }
		protected void					_Read( byte[] aBuf, int aOff, int aCnt )		{ _Peek( aBuf, aOff, aCnt ); _Skip( aCnt ); }
		protected int					_IndexOf( byte aVal )							{ return _IndexOf( aVal, 0 ); }
		/// <summary>
		/// Tests each byte one at a time through _PeekAt, which handles the wrap.
		/// </summary>
		protected int					_IndexOf( byte aVal, int aStartAt )				{ for( int i = aStartAt; i < RSz; ++i) if( aVal == _PeekAt( i ) ) return i; return -1; }
		protected int					_IndexOf( byte[] aBuf, int aOff, int aCnt )		{ return _IndexOf( aBuf, aOff, aCnt, 0 ); }
		protected bool					_Compare( byte[] aBuf, int aOff, int aCnt, int aStartAt ) { for( int m = 0; m < aCnt; ++m) if( aBuf[aOff + m] != _PeekAt( aStartAt + m ) ) return false; return true; }
		/// <summary>
		/// Stops where fewer than aCnt bytes are left. At each start it matches the first byte,
		/// then _Compare checks the rest, and the result is the offset of the first match.
		/// </summary>
		protected int					_IndexOf( byte[] aBuf, int aOff, int aCnt, int aStartAt ) { for( int m = aStartAt; m + aCnt <= RSz; ++m) if( aBuf[aOff] == _PeekAt( m ) && _Compare( aBuf, aOff + 1, aCnt - 1, m + 1 ) ) return m; return -1; }
		protected int					_IndexOfAny( byte[] aBuf, int aOff, int aCnt )	{ return _IndexOfAny( aBuf, aOff, aCnt, 0 ); }
		protected bool					_In( byte aVal, byte[] aBuf, int aOff, int aCnt){ for( int m = 0; m < aCnt; ++m) if( aVal == aBuf[aOff + m] ) return true; return false; }
		/// <summary>
		/// Returns the offset of the first byte that equals any byte in the given set.
		/// </summary>
		protected int					_IndexOfAny( byte[] aBuf, int aOff, int aCnt, int aStartAt ) { for( int m = aStartAt; m < RSz; ++m) if( _In( _PeekAt( m ), aBuf, aOff, aCnt ) ) return m; return -1; }
		protected int					_IndexOfNeither( byte[] aBuf, int aOff, int aCnt ) { return _IndexOfNeither( aBuf, aOff, aCnt, 0 ); }
		/// <summary>
		/// The reverse of _IndexOfAny; for example, it finds the first byte that is not a space or
		/// tab.
		/// </summary>
		protected int					_IndexOfNeither( byte[] aBuf, int aOff, int aCnt, int aStartAt ) { for( int m = aStartAt; m < RSz; ++m) if( ! _In( _PeekAt( m ), aBuf, aOff, aCnt ) ) return m; return -1; }
		#endregion
	}
	#endregion
}
