/*
 * Drives one outgoing TCP connection through SocketAsyncEventArgs callbacks: it resolves and
 * connects with a time-out, then keeps one receive and one send posted at a time. Received bytes
 * go into IBuf and are handed to the input handler, while the output handler fills OBuf, which is
 * sent one readable segment at a time. All public entry points and socket callbacks take the
 * shared Lock, and each callback compares its socket with the current Socket so that completions
 * and timers from a closed connection do nothing. Handlers run under the lock and may terminate or
 * reconnect, which replaces Socket; the code checks for that after every handler call.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using ElvaZo;

namespace MKNet.HTTP {

public class Connection {
	public const int Infinite = -1;
	
	public delegate void StateChangeDelegate(Connection aConn);
	/// <summary>
	/// Add and remove use a compare-exchange loop: combine with the handler last read, swap only if
	/// the field still holds it, otherwise retry with the newer value, so subscribing needs no
	/// lock.
	/// </summary>
	public event StateChangeDelegate OnStateChange {
		add {
			StateChangeDelegate vOld;
			StateChangeDelegate vCur = StateChangeHandler;
			do {
				vOld = vCur;
				StateChangeDelegate vNew = (StateChangeDelegate) Delegate.Combine(vOld, value);
				vCur = Interlocked.CompareExchange(ref StateChangeHandler, vNew, vOld);
			} while ((object) vCur != (object) vOld);
		}
		remove {
			StateChangeDelegate vOld;
			StateChangeDelegate vCur = StateChangeHandler;
			do {
				vOld = vCur;
				StateChangeDelegate vNew = (StateChangeDelegate) Delegate.Remove(vOld, value);
				vCur = Interlocked.CompareExchange(ref StateChangeHandler, vNew, vOld);
			} while ((object) vCur != (object) vOld);
		}
	}
	private StateChangeDelegate StateChangeHandler;
	
	public delegate void OutputDelegate(Connection aConn, RBuf aOBuf);
	public event OutputDelegate OnOutput {
		add {
			OutputDelegate vOld;
			OutputDelegate vCur = OutputHandler;
			do {
				vOld = vCur;
				OutputDelegate vNew = (OutputDelegate) Delegate.Combine(vOld, value);
				vCur = Interlocked.CompareExchange(ref OutputHandler, vNew, vOld);
			} while ((object) vCur != (object) vOld);
		}
		remove {
			OutputDelegate vOld;
			OutputDelegate vCur = OutputHandler;
			do {
				vOld = vCur;
				OutputDelegate vNew = (OutputDelegate) Delegate.Remove(vOld, value);
				vCur = Interlocked.CompareExchange(ref OutputHandler, vNew, vOld);
			} while ((object) vCur != (object) vOld);
		}
	}
	private OutputDelegate OutputHandler;
	
	public delegate void InputDelegate(Connection aConn, RBuf aIBuf);
	public event InputDelegate OnInput {
		add {
			InputDelegate vOld;
			InputDelegate vCur = InputHandler;
			do {
				vOld = vCur;
				InputDelegate vNew = (InputDelegate) Delegate.Combine(vOld, value);
				vCur = Interlocked.CompareExchange(ref InputHandler, vNew, vOld);
			} while ((object) vCur != (object) vOld);
		}
		remove {
			InputDelegate vOld;
			InputDelegate vCur = InputHandler;
			do {
				vOld = vCur;
				InputDelegate vNew = (InputDelegate) Delegate.Remove(vOld, value);
				vCur = Interlocked.CompareExchange(ref InputHandler, vNew, vOld);
			} while ((object) vCur != (object) vOld);
		}
	}
	private InputDelegate InputHandler;
	
	/// <summary>
	/// Guards all state below; a caller may pass its own object so several connections share one
	/// lock, and Monitor re-entry lets handlers call back into public methods.
	/// </summary>
	private object Lock;
	
	/// <summary>
	/// Milliseconds, used for connecting, sending and ExpectReceive; Infinite (-1) given to
	/// Timer.Change disarms a timer.
	/// </summary>
	public int Timeout {
		get;
		set;
	}
	
	public string Host {
		get;
		protected set;
	}
	
	public int Port {
		get;
		protected set;
	}
	
	public ConnectionState State {
		get;
		protected set;
	}
	
	public int Result {
		get;
		protected set;
	}
	
	/// <summary>
	/// Kept across reconnects to the same host so the name is not resolved again; cleared only when
	/// Host or Port changes.
	/// </summary>
	private DnsEndPoint Endpoint;
	
	/// <summary>
	/// Also serves as the identity of the current connection: timers get it as their state and
	/// every completion compares against it.
	/// </summary>
	private Socket Socket;
	
	private RBuf IBuf;
	private SocketAsyncEventArgs IArgs;
	/// <summary>
	/// Shared by the connect and receive phases, just as IArgs is reused from connect to receive.
	/// </summary>
	private Timer ITimer;
	
	private RBuf OBuf;
	private SocketAsyncEventArgs OArgs;
	private Timer OTimer;
	
	public Connection(StateChangeDelegate aOnSC, OutputDelegate aOnOut, InputDelegate aOnIn, object aLock = null) {
		StateChangeHandler = aOnSC;
		OutputHandler = aOnOut;
		InputHandler = aOnIn;
		
		Timeout = 5000;
		
		Host = null;
		Port = 0;
		
		State = ConnectionState.Idle;
		Result = MKResult.MK_S_OK;
		
		Lock = (aLock != null) ? aLock : new object();
		
		Endpoint = null;
		
		Socket = null;
		
		IBuf = new RBuf();
		IArgs = null;
		ITimer = null;
		
		OBuf = new RBuf();
		OArgs = null;
		OTimer = null;
	}
	
	public Connection() : this(null, null, null, null) {}
	
	/// <summary>
	/// Runs Terminate with a cancel result when the object is collected.
	/// </summary>
	~Connection() {
		Terminate(MKResult.MK_E_CNCL);
	}
	
	public bool IsCurrentHost(string aHost, int aPort) {
		lock (Lock) {
			return _IsCurrentHost(aHost, aPort);
		}
	}
	
	///<summary>Check if the connection is to the proxy server and it's the current host.</summary>
	public bool IsCurrentHost(string aHost, int aPort, string aProxyHost, int aProxyPort) {
		// With a proxy the socket goes to the proxy, so the proxy's host and port are what is
		// compared.
		if (aProxyHost == null) return _IsCurrentHost(aHost, aPort);
		else                    return _IsCurrentHost(aProxyHost, aProxyPort);
	}
	
	///<summary>Check if the connection has been established or is in the process of being established.</summary>
	public bool IsConnected() {
		lock (Lock) {
			return _IsConnected();
		}
	}
	
	public bool IsConnectedTo(string aHost, int aPort) {
		lock (Lock) {
			if (!_IsCurrentHost(aHost, aPort)) return false;
			else                               return _IsConnected();
		}
	}
	
	///<summary>Check if the connection is to the proxy server, to the current host and has been or is established.</summary>
	public bool IsConnectedTo(string aHost, int aPort, string aProxyHost, int aProxyPort) {
		if (aProxyHost == null) return IsConnectedTo(aHost, aPort);
		else                    return IsConnectedTo(aProxyHost, aProxyPort);
	}
	
	///<summary>Try to establish the connection.</summary>
	public void InitiateConnect(string aHost, int aPort) {
		lock (Lock) {
			// Terminating raises the Idle state change, and that handler may already start a new
			// connection; if the state is no longer Idle afterwards, that newer attempt is kept
			// and this call does nothing more.
			if (State != ConnectionState.Idle) {
				_Terminate(MKResult.MK_E_CNCL);
				if (State != ConnectionState.Idle) return;
			}
			
			if (!_IsCurrentHost(aHost, aPort)) {
				Endpoint = null;
				Host = aHost;
				Port = aPort;
			}
			
			_InitiateConnect();
		}
	}
	
	///<summary>Try to establish the connection. To connect directly to the server, set aProxyHost to null.</summary>
	public void InitiateConnect(string aHost, int aPort, string aProxyHost, int aProxyPort) {
		if (aProxyHost == null) InitiateConnect(aHost, aPort);
		else                    InitiateConnect(aProxyHost, aProxyPort);
	}
	
	///<summary>Indicate that the first byte of a response has to be received within the time-out period.</summary>
	public void ExpectReceive() {
		lock (Lock) {
			// Arms the receive timer; _CompleteReceive disarms it when any receive completes,
			// otherwise _Timeout terminates with a time-out result.
			ITimer.Change(Timeout, Infinite);
		}
	}
	
	///<summary>Try to initiate sending of buffered output if possible.</summary>
	public bool InitiateSend() {
		lock (Lock) {
			switch (State) {
				// A send still in flight (its segment kept in UserToken) takes up the new output
				// when it completes, since _CompleteSend starts the next send.
				case ConnectionState.Established:
					if (OArgs.UserToken == null) _InitiateSend();
					return true;
				
				case ConnectionState.Connecting:
					return true;
				
				// Idle: reconnects to the last host if one was ever set, and the buffered output
				// is sent once the connection is established.
				default:
					//try to reconnect
					if (Host != null) {
						_InitiateConnect();
						return true;
					}
					return false;
			}
		}
	}
	
	///<summary>Teminate the connection (if there is one).</summary>
	public void Terminate(int aRes) {
		lock (Lock) {
			if (State != ConnectionState.Idle) _Terminate(aRes);
		}
	}
	
	
	/*** SVR INTERNAL HELPERS ******************************************************/
	
	private bool _IsConnected() {
		return ConnectionState.Idle != State;
	}
	
	private bool _IsCurrentHost(string aHost, int aPort) {
		// aHost must not be null; host names compare case-insensitively, and a null Host never
		// matches.
		return aHost.Equals(Host, StringComparison.OrdinalIgnoreCase) && (aPort == Port);
	}
	
	private void _ChangeState(ConnectionState aTo) {
		State = aTo;
		if (StateChangeHandler != null) StateChangeHandler(this);
	}
	
	/// <summary>
	/// Returns false when the handler replaced Socket (by terminating or reconnecting), telling the
	/// caller to stop touching this connection's state.
	/// </summary>
	private bool _ChangeState(Socket aSock, ConnectionState aTo) {
		State = aTo;
		if (StateChangeHandler != null) {
			StateChangeHandler(this);
			if (aSock != Socket) return false;
		}
		return true;
	}
	
	/// <summary>
	/// Buffers and args are dropped before the Idle notification, so a handler that reconnects
	/// starts from empty buffers.
	/// </summary>
	private void _Reset() {
		Socket = null;
		
		OBuf.Clear();
		OArgs = null;
		
		IBuf.Clear();
		IArgs = null;
		
		_ChangeState(ConnectionState.Idle);
	}
	
	/// <summary>
	/// Timers are stopped and Completed handlers detached before Close, so operations aborted by
	/// closing raise no callbacks into this object.
	/// </summary>
	private void _Terminate(int aRes) {
		Result = aRes;
		
		if (OArgs != null) {
			OTimer.Change(Infinite, Infinite);
			OArgs.Completed -= _CompleteSend;
		}
		
		if (IArgs != null) {
			ITimer.Change(Infinite, Infinite);
			IArgs.Completed -= _CompleteReceive;
			IArgs.Completed -= _CompleteConnect;
		}
		
		Socket.Close();
		
		Log.MK_LOGDBG("<HTTP.Connection> Terminated connection ({0:X8})", aRes);
		
		_Reset();
	}
	
	
	/*** SVR INTERNAL HELPERS - CONNECT ********************************************/
	
	private void _Timeout(object aObj) {
		lock (Lock) {
			_Timeout(aObj as Socket);
		}
	}
	
	/// <summary>
	/// A timer belonging to an earlier socket fires with that socket and is ignored.
	/// </summary>
	private void _Timeout(Socket aSock) {
		if (aSock == Socket) _Terminate(MKResult.MK_E_TMOUT);
	}
	
	private void _InitiateConnect() {
		// _Connect returns true only when ConnectAsync finished synchronously; then no Completed
		// event is raised, so the completion runs here.
		if (_Connect()) _CompleteConnect(Socket, IArgs);
	}
	
	private bool _Connect() {
		Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		
		if (_ChangeState(Socket, ConnectionState.Connecting)) {
			if (Endpoint == null) {
				Log.MK_LOGDBG("<HTTP.Connection> Looking up: {0}:{1}", Host, Port);
				Endpoint = new DnsEndPoint(Host, Port);
			}
			
			Log.MK_LOGDBG("<HTTP.Connection> Initiating connection to: {0}", Endpoint);
			
			IArgs = new SocketAsyncEventArgs();
			IArgs.RemoteEndPoint = Endpoint;
			IArgs.Completed += _CompleteConnect;
			
			// Created disarmed and armed only if the connect is pending.
			ITimer = new Timer(_Timeout, Socket, Infinite, Infinite);
			
			if (Socket.ConnectAsync(IArgs)) {
				ITimer.Change(Timeout, Infinite);
				return false;
			}
			
			return true;
		}
		
		return false;
	}
	
	private void _CompleteConnect(object aSender, SocketAsyncEventArgs aIArgs) {
		lock (Lock) {
			_CompleteConnect(aSender as Socket, aIArgs);
		}
	}
	
	private void _CompleteConnect(Socket aSock, SocketAsyncEventArgs aIArgs) {
		if (aSock == Socket) {
			ITimer.Change(Infinite, Infinite);
			
			if (aIArgs.SocketError == SocketError.Success) {
				if (_ChangeState(aSock, ConnectionState.Established)) {
					Log.MK_LOGDBG("<HTTP.Connection> Connection established");
					
					// Reserves room for two socket receive buffers before the first receive.
					IBuf.Reserve(Socket.ReceiveBufferSize*2);
					
					// IArgs is reused for receiving, so its completion handler is switched from
					// connect to receive.
					IArgs.Completed -= _CompleteConnect;
					IArgs.Completed += _CompleteReceive;
					
					OBuf.Reserve(Socket.SendBufferSize*2);
					OArgs = new SocketAsyncEventArgs();
					OArgs.Completed += _CompleteSend;
					
					OTimer = new Timer(_Timeout, Socket, Infinite, Infinite);
					
					_InitiateReceive();
					_InitiateSend();
					
					return;//limit nesting
				}
			} else {
				Log.MK_LOGDBG("<HTTP.Connection> Connection failed ({0})", aIArgs.SocketError);
				
				// Connect failures get their own result code, distinct from the receive and send
				// failure codes.
				_Terminate(-2113929067);
			}
		}
	}
	
	
	/*** SVR INTERNAL HELPERS - RECEIVE ********************************************/
	
	private void _InitiateReceive() {
		// A receive that completes at once is completed here; that completion starts the next
		// receive itself, so this does not loop and post a second receive on IArgs.
		if (Socket != null && _Receive()) _CompleteReceive(Socket, IArgs);
	}
	
	private bool _Receive() {
		// Grows IBuf by one receive buffer size when no writable space is left, then receives into
		// the next writable segment.
		if (IBuf.Writable() == 0) IBuf.Reserve(Socket.ReceiveBufferSize);
		
		int vOff, vCount;
		var vSeg = IBuf.NextWritableSegment(out vOff, out vCount);
		IArgs.SetBuffer(vSeg, vOff, vCount);
		
		if (Socket.ReceiveAsync(IArgs)) return false;
		
		return true;
	}
	
	private bool _OnInput(Socket aSock) {
		if (InputHandler != null) {
			InputHandler(this, IBuf);
			if (aSock != Socket) return false;
		}
		return true;
	}
	
	private void _CompleteReceive(object aSender, SocketAsyncEventArgs aIArgs) {
		lock (Lock) {
			_CompleteReceive(aSender as Socket, aIArgs);
		}
	}
	
	private void _CompleteReceive(Socket aSock, SocketAsyncEventArgs aIArgs) {
		if (aSock == Socket) {
			ITimer.Change(Infinite, Infinite);
			
			if (aIArgs.SocketError == SocketError.Success) {
				var vCount = aIArgs.BytesTransferred;
				// A successful receive of zero bytes means the peer closed the stream.
				if (vCount != 0) {
					IBuf.Advance(vCount);
					
					if (_OnInput(aSock)) {
						// Once the handler has read everything, the buffer is cleared before the
						// next receive.
						if (IBuf.Readable() == 0) IBuf.Clear();
						_InitiateReceive();
					}
				} else {
					//receive end-of-stream message
					_Terminate(MKResult.MK_E_END);
				}
			} else {
				_Terminate(-2113929065);
			}
		}
	}
	
	
	/*** SVR INTERNAL HELPERS - SEND ***********************************************/
	
	private void _InitiateSend() {
		// The socket is captured first so that a handler which replaces Socket stops the send
		// through _OnOutput. A send that completes at once is completed here; that completion
		// starts the next send itself, so this does not loop and post a second send on OArgs.
		var vSock = Socket;
		if(_OnOutput(vSock) && _Send()) _CompleteSend(vSock, OArgs);
	}
	
	private bool _OnOutput(Socket aSock) {
		// The output handler is asked for more data only while OBuf has writable space; it writes
		// into OBuf directly.
		if ((OBuf.Writable() != 0) && (OutputHandler != null)) {
			OutputHandler(this, OBuf);
			if (aSock != Socket) return false;
		}
		return true;
	}
	
	private bool _Send() {
		int vOff, vCount;
		byte[] vSeg = OBuf.NextReadableSegment(out vOff, out vCount);
		
		if (vCount != 0) {
			// UserToken being non-null marks a send in flight; InitiateSend reads it to avoid
			// posting a second send.
			OArgs.UserToken = vSeg;
			OArgs.SetBuffer(vSeg, vOff, vCount);
			if (Socket.SendAsync(OArgs)) {
				// The send timer is armed only for a pending send; a synchronous completion is
				// handled by the caller.
				OTimer.Change(Timeout, Infinite);
				return false;
			}
			return true;
		}
		
		OArgs.UserToken = null;
		return false;
	}
	
	private void _CompleteSend(object aSender, SocketAsyncEventArgs aOArgs) {
		lock (Lock) {
			_CompleteSend(aSender as Socket, aOArgs);
		}
	}
	
	private void _CompleteSend(Socket aSock, SocketAsyncEventArgs aOArgs) {
		if (aSock == Socket) {
			OTimer.Change(Infinite, Infinite);
			
			if (aOArgs.SocketError == SocketError.Success) {
				// A partial send skips only the bytes transferred; _InitiateSend then sends the
				// rest, e.g. 300 of 1000 bytes leaves 700 readable.
				OBuf.Skip(aOArgs.BytesTransferred);
				
				if (OBuf.Readable() == 0) OBuf.Clear();
				_InitiateSend();
			} else _Terminate(-2113929066);
		}
	}
}

}
