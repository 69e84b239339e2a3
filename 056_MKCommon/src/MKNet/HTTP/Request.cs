/*
 * Runs one HTTP/1.1 request over a client connection: it writes the request line and headers,
 * streams an optional body, then parses the status line and headers and streams the response body
 * to callbacks. The owning client calls _TryActivate, then repeatedly _OnOutput and _OnInput with
 * its ring buffers, and finally _TryFinalize/_Finalize or _Restart. State moves Idle → Pending →
 * Sending → Waiting → Receiving → Finalizing → Completed. Every transition goes through
 * _ChangeState, so an OnStateChange handler that switches State makes the current step return
 * Cancel or stop. Bytes and tick counts are tracked along the way for the bandwidth properties.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics.CodeAnalysis;

using ElvaZo;
using MKNet.Sockets;

namespace MKNet.HTTP
{
	/// <summary>
	/// Holds the request description, the parsed response and the transfer counters; instances are
	/// reused after Reset once Completed.
	/// </summary>
	public class Request
	{
		private static readonly string kDefaultRequestEntityType = "application/octet-stream";
		private static readonly byte[] kEOL = { (byte)'\r', (byte)'\n' };
		private static readonly byte[] kDoubleEOL = { (byte)'\r', (byte)'\n', (byte)'\r', (byte)'\n' };
		private static readonly byte[] kWhitespace = { (byte)'\t', (byte)' ' };
		private const byte kLF = (byte)'\n';
		private const byte kCR = (byte)'\r';
		private const byte kHT = (byte)'\t';
		private const byte kSP = (byte)' ';

		/// <summary>
		/// Sent as the size of the last chunk, which ends a chunked request body.
		/// </summary>
		private const byte kZero = (byte)'0';
		private const byte kColon = (byte)':';

		//
		// Callbacks
		//
		public delegate void StateChangeDelegate(Request aReq);
		/// <summary>
		/// Called after every state change; if the handler sets a different State, the step that
		/// triggered it gives up.
		/// </summary>
		public StateChangeDelegate OnStateChange = null;
		public delegate void EntityInDelegate(Request aReq, byte[] aBuf, int aOff, int aCnt);
		public delegate int EntityOutDelegate(Request aReq, byte[] aBuf, int aOff, int aCnt);
		/// <summary>
		/// Fills the buffer slice with body bytes and returns how many it wrote; a result of zero
		/// ends a chunked body.
		/// </summary>
		public EntityOutDelegate OnEntityOut = null;
		public EntityInDelegate OnEntityIn = null;
		public object Object = null;

		//
		// Info
		//
		public RequestMethod RequestMethod { get; protected set; }
		public string RequestURL { get; protected set; }
		public string RequestVersion { get; protected set; }
		public Dictionary<string, string> RequestHeaders { get; protected set; }
		public string RequestEntityType { get; set; }
		public long RequestEntityLength { get; set; }
		public long RequestEntitySent { get; protected set; }
		public long RequestRangeFrom { get; set; }
		public string Host { get; protected set; }
		public int Port { get; protected set; }

		public RequestState State { get; protected set; }

		public long BytesSent { get; protected set; }
		public int FirstSend { get; protected set; }
		public int LastSend { get; protected set; }
		public int SendTime { get { return LastSend - FirstSend; } }
		/// <summary>
		/// TickCount values are milliseconds, so the result is bits per millisecond: 1000 bytes
		/// over 8 ms gives 1000.
		/// </summary>
		public long SendBandwidth { get { return 0 >= SendTime ? 0 : (BytesSent * 8) / SendTime; } }

		public long BytesReceived { get; protected set; }
		public int FirstReceive { get; protected set; }
		public int LastReceive { get; protected set; }
		public int ReceiveTime { get { return LastReceive - FirstReceive; } }
		public long ReceiveBandwidth { get { return 0 >= ReceiveTime ? 0 : (BytesReceived * 8) / ReceiveTime; } }

		public long BytesTotal { get { return BytesSent + BytesReceived; } }
		/// <summary>
		/// With no response bytes the span ends at the last send instead of the last receive.
		/// </summary>
		public int TotalTime { get { return (0 == BytesReceived ? LastSend : LastReceive) - FirstSend; } }
		public long TotalBandwidth { get { return 0 >= TotalTime ? 0 : (BytesTotal * 8) / TotalTime; } }

		public int CurrentChunkLength { get; protected set; }
		public int CurrentChunkReceived { get; protected set; }

		public string ResponseVersion { get; protected set; }
		public int ResponseCode { get; protected set; }
		public string ResponsePhrase { get; protected set; }
		public Dictionary<string, string> ResponseHeaders { get; protected set; }
		public string ResponseEntityType { get; protected set; }
		public long ResponseEntityLength { get; protected set; }
		public long ResponseEntityReceived { get; protected set; }
		public long ResponseRangeFrom { get; protected set; }
		public long ResponseRangeTo { get; protected set; }
		public long ResponseRangeLength { get; protected set; }
		public int ResponseRetryAfter { get; protected set; }
		[SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly", Justification = "<WarumAuchImmer>")]
		public int ResponseRetryIn
		{
			get
			{
				int res = ResponseRetryAfter;
				// Remaining wait in milliseconds: Retry-After 3000 with 1000 ms elapsed since the
				// last receive gives 2000; once it has elapsed the result is 0.
				if (0 < res && 0 < (res -= Environment.TickCount - LastReceive))
					return res;
				else
					return 0;
			}
		}
		public string ResponseLocation { get; protected set; }

		public int Result { get; protected set; }

		//
		// Ctor
		//
		public Request(RequestMethod aMtd, string aURL)
		{
			//
			// Acceptable HTTP methods
			//
			RequestMethod = aMtd;

			//
			// HTTP version
			//
			RequestVersion = "HTTP/1.1";

			//
			// Request URL
			//
			RequestURL = aURL;

			//
			// Request headers
			//
			RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			//
			// Request range
			//
			RequestRangeFrom = 0;

			//
			// Request entity
			//
			RequestEntityType = kDefaultRequestEntityType;
			// -1 means no fixed-length body; the body is then chunked if OnEntityOut is set, or
			// absent otherwise.
			RequestEntityLength = -1;
			RequestEntitySent = 0;

			//
			// Target host
			//
			Uri target = new Uri(aURL);
			Host = target.DnsSafeHost;
			Port = target.Port;

			//
			// Always initialize as Idle (0)
			//
			State = RequestState.Idle;

			//
			// Request IO tracking
			//
			BytesSent = 0;
			FirstSend = 0;
			LastSend = 0;
						
			BytesReceived = 0;
			FirstReceive = 0;
			LastReceive = 0;

			//
			// Response
			//
			ResponseVersion = null;
			ResponseCode = 0;
			ResponsePhrase = null;
			ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			ResponseEntityType = kDefaultRequestEntityType;
			// -1 marks a chunked response body; it is set from the headers in _OnMessageIn.
			ResponseEntityLength = -1;
			ResponseEntityReceived = 0;
			ResponseRangeFrom = 0;
			// -1 means the end of the range is unknown.
			ResponseRangeTo = -1;
			ResponseRangeLength = -1;
			ResponseRetryAfter = 0;
			ResponseLocation = null;

			//
			// Entity chunking
			//
			CurrentChunkLength = -1;
			CurrentChunkReceived = 0;

			//
			// Result
			//
			Result = MKResult.MK_S_OK;
		}

		//
		// Dtor
		//
		[SuppressMessage("Microsoft.Usage", "CA2215:DisposeMethodsShouldCallBaseClassDispose")]
		~Request()
		{
		}

		//
		// Methods: Public
		//
		public void Reset()
		{
			// Only idle or completed requests may be reset, because the client may still be
			// driving an active one.
			switch (State)
			{
				case RequestState.Idle:
					break;
				case RequestState.Completed:
					_Reset();
					break;
				default:
					throw new System.Exception("Reset(): Can't reset active requests");
			}
		}

		//
		// Methods: Private
		//
		private void _Reset()
		{
			State = RequestState.Idle;
			BytesSent = 0;
			FirstSend = 0;
			LastSend = 0;

			BytesReceived = 0;
			FirstReceive = 0;
			LastReceive = 0;

			CurrentChunkLength = -1;
			CurrentChunkReceived = 0;

			ResponseVersion = null;
			ResponseCode = 0;
			ResponsePhrase = null;
			ResponseHeaders.Clear();
			ResponseEntityType = null;
			ResponseEntityLength = -1;
			ResponseEntityReceived = 0;
			ResponseRangeFrom = 0;
			ResponseRangeTo = -1;
			ResponseRangeLength = -1;
			ResponseRetryAfter = 0;
			ResponseLocation = null;

			Result = MKResult.MK_S_OK;
		}

		private static int _ParseNonNegative(string aVal, System.Globalization.NumberStyles aStyle)
		{
			int res = Int32.Parse(aVal, aStyle);
			if (0 > res)
				throw new FormatException("Negative value not allowed: " + aVal);
			return res;
		}

		private static long _ParseNonNegativeLong(string aVal, System.Globalization.NumberStyles aStyle)
		{
			long res = Int64.Parse(aVal, aStyle);
			if (0 > res)
				throw new FormatException("Negative value not allowed: " + aVal);
			return res;
		}

		/// <summary>
		/// Returns false when the OnStateChange handler moved State elsewhere, so callers can abort
		/// the step.
		/// </summary>
		private bool _ChangeState(RequestState aTo)
		{
			State = aTo;

			if (null != OnStateChange)
			{
				OnStateChange(this);
				if (aTo != State)
					return false;
			}

			return true;
		}

		private void _OnMessageOut(Client aCli, RBuf aOBuf)
		{
			StringBuilder sb = new StringBuilder();

			//
			// Request
			//
			sb.Append(RequestMethod.ToString()).Append(" ");
			var uri = new Uri(RequestURL);
			bool isProxied = (null != aCli.ProxyHost);
			if (isProxied) // Using a proxy
			{
				sb.Append(uri.Scheme).Append("://");

				if (!string.IsNullOrEmpty(uri.UserInfo))
					sb.Append(uri.UserInfo).Append("@");

				sb.Append(uri.DnsSafeHost);
				if (0x50 != uri.Port) // 0x50 == 80
					sb.Append(":").Append(uri.Port);
			}

			sb.Append(uri.AbsolutePath);
			if (!string.IsNullOrEmpty(uri.Query))
				sb.Append(uri.Query);

			sb.Append(" HTTP/1.1\r\n");

			//
			// Headers
			//
			Dictionary<string, string> headers = new Dictionary<string, string>(aCli.Headers, StringComparer.OrdinalIgnoreCase);

			//
			// Add local request headers (overrides shared client headers)
			//
			foreach (var h in RequestHeaders)
				headers[h.Key] = h.Value;

			//
			// Add mandatory headers
			//
			headers["Host"] = string.Format((0x50 == this.Port ? "{0}" : "{0}:{1}"), this.Host, this.Port);

			// A known length wins over a callback; a POST with neither still sends Content-Length
			// 0.
			if (0 <= RequestEntityLength)
			{
				// Static entity
				headers["Content-Type"] = RequestEntityType;
				headers["Content-Length"] = RequestEntityLength.ToString();
			}
			else if (null != OnEntityOut)
			{
				// Dynamic entity
				headers["Content-Type"] = RequestEntityType;
				headers["Transfer-Encoding"] = "chunked";
			}
			else if (RequestMethod.POST == RequestMethod)
			{
				// Bodiless POST
				headers["Content-Type"] = RequestEntityType;
				headers["Content-Length"] = "0";
			}

			if (0 < RequestRangeFrom)
			{
				headers["Range"] = string.Format("bytes={0}-", RequestRangeFrom);
			}

			// In basic mode the connection is not reused, so the server is told to close it.
			if (ClientMode.Basic == aCli.CurrentMode)
			{
				headers["Connection"] = "close";
			}

			Log.MK_LOGDBG("<HTTP.Request> <- {0}", sb.ToString().Trim());
			BytesSent += aOBuf.WriteAll(sb.ToString());

			foreach (var h in headers)
			{
				Log.MK_LOGDBG("<HTTP.Request> <- {0}: {1}", h.Key, h.Value);
				BytesSent += aOBuf.WriteAll(string.Format("{0}: {1}\r\n", h.Key, h.Value));
			}

			BytesSent += aOBuf.WriteAll(kEOL, 0, kEOL.Length);
		}

		private int _OnEntityOut(byte[] aBuf, int aOff, int aCnt)
		{
			if (null != OnEntityOut)
			{
				int res = OnEntityOut(this, aBuf, aOff, aCnt);

				// The callback may have changed the state; -1 then tells the caller to cancel.
				if (RequestState.Sending != State)
					return -1;

				if (0 > res)
				{
					Log.MK_LOGDBG("<HTTP.Request> WARNING: OnEntityOut delegate returned {0} (negative), assuming 0", res);
					return 0;
				}

				if (res > aCnt)
				{
					Log.MK_LOGDBG("<HTTP.Request> WARNING: OnEntityOut delegate returned {0} (> {1}), assuming {1}", res, aCnt);
					res = aCnt;
				}

				return res;
			}

			return 0;
		}

		private Action _OnEntityOut(RBuf aOBuf)
		{
			int sOff, sCnt;
			byte[] sBuf;

			// A static body is copied straight into the buffer, never more than the bytes still
			// owed to Content-Length; the loop continues only while some remain.
			if (0 <= RequestEntityLength)
			{
				// Static content
				sBuf = aOBuf.NextWritableSegment(out sOff, out sCnt);
				if (0 != (sCnt = (int)Math.Min(sCnt, (RequestEntityLength - RequestEntitySent))))
				{
					int sent;
					if (0 > (sent = _OnEntityOut(sBuf, sOff, sCnt)))
						return Action.Cancel;

					aOBuf.Advance(sent);
					BytesSent += sent;
					RequestEntitySent += sent;
					if (RequestEntitySent < RequestEntityLength)
						return Action.Continue;
				}
			}
			else if (null != OnEntityOut)
			{
				// Dynamic content
				sBuf = aOBuf.NextWritableSegment(out sOff, out sCnt);

				// The callback writes at sOff+6 so the chunk header can later fill those six bytes
				// and two are kept free for the closing CRLF.
				const int kTrailer = 2; // CRLF
				const int kHeader = 6; // hhhh CRLF
				int cnt = _OnEntityOut(sBuf, (sOff + kHeader), (sCnt - (kHeader + kTrailer)));
				if (0 > cnt)
				{
					return Action.Cancel;
				}

				if (0 != cnt)
				{
					// Write HTTP chunk header
					var hdr = aOBuf.Write(string.Format("{0:X4}\r\n", cnt));
					aOBuf.Advance(cnt);

					// Write HTTP chunk trailer
					aOBuf.Write(kEOL, 0, kEOL.Length);

					BytesSent += (hdr + cnt + kEOL.Length);
					RequestEntitySent += (hdr + cnt + kEOL.Length);

					return Action.Continue;
				}
				else
				{
					// No more content
					BytesSent += aOBuf.WriteAll(kZero);
					BytesSent += aOBuf.WriteAll(kDoubleEOL);
					// Stop, don't continue
				}
			}

			return Action.Stop;
		}

		private bool _OnMessageIn(Client aCli, RBuf aIBuf)
		{
			//
			// Skip whitespace CRLF (happens occasionally due to buggy code)
			//
			int off;
			// Stray CRLFs ahead of the status line are dropped; off then holds the first CRLF
			// position or a negative value.
			while (0 == (off = aIBuf.IndexOf(kEOL, 0, kEOL.Length)))
				aIBuf.Skip(kEOL.Length);

			if (0 < off)
			{
				//
				// Look for end of message (headers)
				//
				if (0 < (off = aIBuf.IndexOf(kDoubleEOL, 0, kDoubleEOL.Length, off)))
				{
					ResponseVersion = aIBuf.ReadPast(kSP);
					// The status line is split at spaces: version, code, then the rest up to CRLF
					// as the phrase.
					ResponseCode = Int32.Parse(aIBuf.ReadPast(kSP), System.Globalization.NumberStyles.HexNumber);
					ResponsePhrase = aIBuf.ReadPast(kEOL);

					Log.MK_LOGDBG("<HTTP.Request> -> {0} {1} {2}", ResponseVersion, ResponseCode.ToString("X"), ResponsePhrase);
												
					//
					// Read headers
					//
					while (0 < aIBuf.IndexOf(kEOL, 0, kEOL.Length))
					{
						string name = aIBuf.ReadPast(kColon).Trim();
						string value = aIBuf.ReadPast(kEOL).Trim();
						ResponseHeaders[name] = value;
						Log.MK_LOGDBG("<HTTP.Request> -> {0}: {1}", name, value);

					}
					
					//
					// Skip final EOL (pairs with EOL at end of last header)
					//
					aIBuf.Skip(kEOL.Length);
						
					//
					// Compute result
					//
					Result = MKResult.MK_R_HTTP(ResponseCode);

					//
					// Count received bytes as total - payload
					//
					BytesReceived += (off + kDoubleEOL.Length);

					string val;

					//
					// Evaluate Connection
					//
					if ((ResponseHeaders.TryGetValue("Connection", out val) && "close".Equals(val, StringComparison.OrdinalIgnoreCase)) || "HTTP/1.0".Equals(ResponseVersion, StringComparison.OrdinalIgnoreCase))
						aCli.CurrentMode = ClientMode.Basic;

					//
					// Evaluate Entity
					//
					if (ResponseHeaders.TryGetValue("Content-Type", out val))
						ResponseEntityType = val;

					// Without Content-Length or Transfer-Encoding the body is empty;
					// Transfer-Encoding sets -1, which selects chunk parsing.
					ResponseEntityLength = 0;
					if (ResponseHeaders.TryGetValue("Content-Length", out val))
						ResponseEntityLength = _ParseNonNegativeLong(val, System.Globalization.NumberStyles.Integer);
					else if (ResponseHeaders.TryGetValue("Transfer-Encoding", out val))
						ResponseEntityLength = -1; // Star workin'

					//
					// Evaluate Range
					//
					if (ResponseHeaders.TryGetValue("Content-Range", out val))
					{
						//   bytes x-y/z
						// ^ 6     ^ 14
						// a-b/c
						// ^ 0
						var range_l = val.Split(new char[] { '/' });
						// "bytes 200-999/5000" splits into "bytes 200-999" and "5000", then into
						// "200" and "999"; ResponseRangeLength takes the total 5000.
						if (2 != range_l.Length)
							throw new FormatException("Malformed Content-Range: " + val);
						var range_s = range_l[0].Split(new char[] {' '});
						if (2 > range_s.Length)
							throw new FormatException("Malformed Content-Range: " + val);
						var range_v = range_s[1];
						var range_d = range_v.Split(new char[] { '-' });
						if (2 != range_d.Length)
							throw new FormatException("Malformed Content-Range: " + val);
						long rangeLength = _ParseNonNegativeLong(range_l[1], System.Globalization.NumberStyles.Integer);
						long rangeFrom = _ParseNonNegativeLong(range_d[0], System.Globalization.NumberStyles.Integer);
						long rangeTo = _ParseNonNegativeLong(range_d[1], System.Globalization.NumberStyles.Integer);
						if (rangeFrom > rangeTo)
							throw new FormatException("Malformed Content-Range: " + val);
						ResponseRangeLength = rangeLength;
						ResponseRangeFrom = rangeFrom;
						ResponseRangeTo = rangeTo;
					}
					else if (0 < RequestRangeFrom)
					{
						// A range was asked for but the reply has no Content-Range; with 1000
						// bytes and RequestRangeFrom 100, EntityLength becomes 900, RangeTo 999,
						// and Received starts at -100, so _OnEntityIn drops the first 100 bytes.
						ResponseRangeLength = ResponseEntityLength;
						ResponseRangeFrom = RequestRangeFrom;

						// Set the appropriate length
						if (-1 != ResponseEntityLength)
						{
							ResponseEntityLength -= ResponseRangeFrom;
							ResponseRangeTo = ResponseRangeLength - 1;
						}

						// Adjust to match the message range
						ResponseEntityReceived -= ResponseRangeFrom;
					}

					//
					// Evaluate Retry-After
					//
					if (ResponseHeaders.TryGetValue("Retry-After", out val))
					{
						// Stored as milliseconds. A date is turned into the time left until it;
						// delay-seconds have Age subtracted, so Retry-After 5 with Age 2 gives 3000.
						DateTime when;
						if (DateTime.TryParseExact(val, "r", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out when))
							ResponseRetryAfter = Math.Max(0, (int)(when - DateTime.UtcNow).TotalMilliseconds);
						else
						{
							ResponseRetryAfter = 1000 * Int32.Parse(val);
							if (ResponseHeaders.TryGetValue("Age", out val))
								ResponseRetryAfter -= 1000 * Int32.Parse(val);
						}
					}

					//
					// Evaluate Location
					//
					if (ResponseHeaders.TryGetValue("Location", out val))
						ResponseLocation = val;
											
					return true;
				}
			}

			return false;
		}

		private bool _OnEntityIn(byte[] aBuf, int aOff, int aCnt)
		{
			// Received counts up from its possibly negative start; slices that end at or below
			// zero are dropped, and a slice that crosses zero keeps only its tail: with Received
			// -100 and 150 bytes it becomes 50, so the last 50 are passed on.
			if (aCnt > (ResponseEntityReceived += aCnt))
			{
				if (0 >= ResponseEntityReceived)
					return true;

				// Adjust to match the message range
				aOff += aCnt;
				aCnt = (int)ResponseEntityReceived;
				aOff -= aCnt;
			}

			if (null != OnEntityIn)
			{
				OnEntityIn(this, aBuf, aOff, aCnt);
				// A callback that leaves the Receiving state cancels the transfer.
				if (RequestState.Receiving != State)
					return false;
			}

			return true;
		}

		private Action _OnEntityIn(RBuf aIBuf)
		{
			int sOff, sCnt;
			byte[] sBuf;

			// Fixed-length bodies are read segment by segment until ResponseEntityLength is
			// reached; an empty buffer returns Continue to wait for more data.
			if (-1 != ResponseEntityLength)
			{
				do
				{
					sBuf = aIBuf.NextReadableSegment(out sOff, out sCnt);
					if (0 == sCnt)
						return Action.Continue;

					// Reading never passes the end of the entity, so bytes of a following response
					// stay in the buffer.
					sCnt = (int)Math.Min(sCnt, (ResponseEntityLength - ResponseEntityReceived));
					BytesReceived += sCnt;
					if (!_OnEntityIn(sBuf, sOff, sCnt))
						return Action.Cancel;

					aIBuf.Skip(sCnt);
				} while (ResponseEntityReceived < ResponseEntityLength);
				return Action.Stop;
			}

			//
			// Read content in HTTP chunks
			//
			for (; ; ) // while true
			{
				// Finishes the current chunk's data before looking for the next size line.
				if (-1 != CurrentChunkLength) // Continue a chunk
				{
					do
					{
						sBuf = aIBuf.NextReadableSegment(out sOff, out sCnt);
						if (0 == sCnt)
							return Action.Continue;

						sCnt = Math.Min(sCnt, (CurrentChunkLength - CurrentChunkReceived));
						BytesReceived += sCnt;
						CurrentChunkReceived += sCnt;
						if (!_OnEntityIn(sBuf, sOff, sCnt))
							return Action.Cancel;

						aIBuf.Skip(sCnt);
					} while (CurrentChunkReceived < CurrentChunkLength);
				}

				// A CRLF at the front is the one ending the previous chunk's data; it is skipped
				// before the next size line is searched for.
				int idx = aIBuf.IndexOf(kEOL, 0, kEOL.Length);
				if (0 == idx)
				{
					aIBuf.Skip(kEOL.Length);
					BytesReceived += kEOL.Length;
					idx = aIBuf.IndexOf(kEOL, 0, kEOL.Length);
				}

				if (0 <= idx)
				{
					var hdr = aIBuf.Read(idx);

					aIBuf.Skip(kEOL.Length);
					BytesReceived += (idx + kEOL.Length);

					// Size lines are parsed as hex; a zero size is the last chunk, after which one
					// more CRLF is skipped and the loop ends.
					CurrentChunkLength = _ParseNonNegative(hdr, System.Globalization.NumberStyles.HexNumber);
					if (0 == CurrentChunkLength)
						aIBuf.Skip(kEOL.Length);

					CurrentChunkReceived = 0;
				}
				else
				{
					// The size line is incomplete, so -1 makes the next call parse it again from
					// scratch.
					CurrentChunkLength = -1;
					return Action.Continue;
				}

				if (0 == CurrentChunkLength)
					break;
			}

			return Action.Stop;
		}

		[SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.ToString", Justification = "<WarumAuchImmer>")]
		[SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.Parse(System.String)", Justification = "<WarumAuchImmer>")]
		internal bool _TryActivate(Client aCli)
		{
			// Only an idle request can be queued; anything else is already active or must be reset
			// first.
			if (RequestState.Idle == State)
			{
				_ChangeState(RequestState.Pending);
				return true;
			}

			return false;
		}

		internal bool _TryFinalize(Client aCli, int aRes)
		{
			// An end-of-stream result does not finish a request that is still pending, sending or
			// waiting; other results do.
			switch(State)
			{
				case RequestState.Pending:
				case RequestState.Sending:
				case RequestState.Waiting:
					if (MKResult.MK_E_END != aRes) // Don't finalize on END while sending or waiting
					return true;
				return false;

				case RequestState.Receiving: // If we're receiving, shutdown() has been posted/performed by somebody else already
					return true; // Try to finalize anyway

				case RequestState.Finalizing:
					return true;

				default:
					return false;
			}
		}

		internal void _Restart(Client aCli, int aRes)
		{
			// A pending request has not started output yet, so only later states are cleared and
			// queued again.
			if (RequestState.Pending != State)
			{
				Log.MK_LOGDBG("<HTTP.Request> Restarting request due to error: {0:X8} (was {1})", aRes, State);
				_Reset();
				_ChangeState(RequestState.Pending);
			}
		}

		internal void _Finalize(Client aCli, int aRes)
		{
			Log.MK_LOGDBG("<HTTP.Request> Finalizing request with result: {0:X8}", aRes);
			Result = aRes;
			_ChangeState(RequestState.Completed);
		}

		internal Action _OnOutput(Client aCli, RBuf aOBuf)
		{
			int now = Environment.TickCount;
			var oldState = State;
			switch (oldState)
			{
				case RequestState.Sending:
					LastSend = now;
					Action res;
					// Once the body is fully written the request waits for the response head.
					if (Action.Stop == (res = _OnEntityOut(aOBuf)))
						_ChangeState(RequestState.Waiting);
					return res;

				// Pending writes the request head once, then falls into Sending so body output
				// starts in the same call.
				case RequestState.Pending:
					FirstSend = now;
					if (_ChangeState(RequestState.Sending))
					{
						_OnMessageOut(aCli, aOBuf);
						goto case RequestState.Sending;
					}
					else
						return Action.Cancel;

				default:
					return Action.Stop;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "<Global>")]
		internal Action _OnInput(Client aCli, RBuf aIBuf)
		{
			int now = Environment.TickCount;
			var oldState = State;
			switch (oldState)
			{
				case RequestState.Receiving:
					LastReceive = now;
					Action res;
					if (Action.Stop == (res = _OnEntityIn(aIBuf)))
						_ChangeState(RequestState.Finalizing);
					return res;

				case RequestState.Waiting:
					// FirstReceive is set on the first input only, so repeated partial heads keep
					// the original start time.
					if (0 == FirstReceive)
						FirstReceive = now;
					if (!_OnMessageIn(aCli, aIBuf))
					{
						LastReceive = now;
						return Action.Continue;
					}
					// With the head parsed, body reading starts at once on the same buffer.
					if (_ChangeState(RequestState.Receiving))
						goto case RequestState.Receiving;
					else
						return Action.Cancel;

				default:
					return Action.Stop;
			}
		}
	}
}
