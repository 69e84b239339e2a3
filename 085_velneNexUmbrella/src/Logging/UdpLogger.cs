/*
 * Sends formatted log events as UTF-8 datagrams over UDP to port 55852 on a configurable host. It
 * keeps its on/off switch, host name and level in a small binary file in isolated storage.
 * Construction queues a load of that file on the file scheduler, and that load then queues socket
 * setup on the socket scheduler; until that runs, events are dropped because the cached flag is
 * still false. Each property setter updates the in-memory configuration and queues a save. The
 * socket and endpoint are static, so every instance shares them.
 */
using System;
using System.Net;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;

using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Services.Contract.Persistence;
using System.Diagnostics.CodeAnalysis;

namespace velneNex.Umbrella.Logging
{
	public sealed class UdpLogger : ILogger
	{
		/// <summary>
		/// Fixed destination port; only the host can be configured.
		/// </summary>
		private const int _port = 55852;

		private Configuration _configuration;
		private readonly IScheduler _socketOperationScheduler;
		private readonly IScheduler _fileOperationsScheduler;
		private readonly ILoggingFormatter _formatter;
		/// <summary>
		/// Static, so it is shared across instances and replaced each time BuildSocket runs while
		/// logging is enabled.
		/// </summary>
		private static Socket _socket;
		private static EndPoint _endpoint;
		/// <summary>
		/// Cached copy of the configuration flag, read by WriteToSocket; it is refreshed only
		/// through the IsEnabled getter or setter.
		/// </summary>
		private bool _isEnabled;

		/// <summary>
		/// Uses the thread pool for sends and an event loop created from the schedulers for file
		/// work.
		/// </summary>
		[Obsolete]
		public UdpLogger(ISchedulers schedulers, IIsolatedStorageService isoStore, ILoggingFormatter formatter = null)
			: this(schedulers.ThreadPool, schedulers.CreateEventLoop(null, "Udp Config"), isoStore, formatter)
		{
		}

		public UdpLogger(IScheduler socketOperationScheduler, IScheduler fileOperationsScheduler, IIsolatedStorageService isoStore, ILoggingFormatter formatter = null)
		{
			if (socketOperationScheduler == null) { throw new ArgumentNullException("socketOperationScheduler"); }
			if (fileOperationsScheduler == null) { throw new ArgumentNullException("fileOperationsScheduler"); }
			if (isoStore == null) { throw new ArgumentNullException("isoStore"); }

			this._configuration = new Configuration(isoStore);
			this._socketOperationScheduler = socketOperationScheduler;
			this._fileOperationsScheduler = fileOperationsScheduler;
			// When no formatter is given, the default one is built on the file scheduler.
			this._formatter = formatter ?? new DefaultLoggingFormatter(fileOperationsScheduler); ;

			// Load must finish before BuildSocket because BuildSocket reads the loaded flag;
			// scheduling the second step inside the first keeps that order.
			fileOperationsScheduler.Schedule(
				() =>
				{
					this._configuration.Load();
					this._socketOperationScheduler.Schedule(BuildSocket);
				}
			);
		}

		private void BuildSocket()
		{
			// Going through the property also copies the loaded flag into _isEnabled, which is
			// what lets WriteToSocket start sending after construction.
			if (this.IsEnabled)
			{
				// Takes the first IPv4 address of the host; First throws InvalidOperationException
				// when there is none, and the DNS lookup blocks the socket scheduler while it
				// runs.
				_endpoint = new IPEndPoint(Dns.GetHostAddresses(this.RemoteHost).First(a => a.AddressFamily == AddressFamily.InterNetwork), _port);
				_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			}
		}

		public bool IsEnabled
		{
			get
			{
				// Reading this property refreshes the cached flag that WriteToSocket checks; the
				// chosen LogLevel is left as it is.
				this._isEnabled = this._configuration.IsEnabled;

				return this._isEnabled;
			}
			set
			{
				this._isEnabled = value;
				this._configuration.IsEnabled = value;

				// The save runs on the file scheduler, so the file is written after this setter
				// returns.
				this._fileOperationsScheduler.Schedule(TimeSpan.MinValue,
						() =>
						{
							this._configuration.Save();
						}
					);

				// When enabling, the rebuilt socket uses the current host; when disabling,
				// BuildSocket does nothing and the cleared flag alone stops sends.
				this._socketOperationScheduler.Schedule(BuildSocket);
			}
		}

	    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "host",
	         Justification = "*Remote* Host, but it is ?really? a hostname.")]
	    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Host")]
	    public string RemoteHost
		  {
			  get
			  {
				  return this._configuration.HostName;
			  }
			  set
			  {
				  // Null is stored as an empty string because BinaryWriter.Write throws
				  // ArgumentNullException for a null string in Save.
				  this._configuration.HostName = value ?? string.Empty;

				  this._fileOperationsScheduler.Schedule(TimeSpan.MinValue,
						  () =>
						  {
							  this._configuration.Save();
						  });

				  // Unlike BuildSocket, this resolves on the caller's thread, and it replaces the
				  // endpoint even while logging is disabled.
				  _endpoint = new IPEndPoint(Dns.GetHostAddresses(this.RemoteHost).First(a => a.AddressFamily == AddressFamily.InterNetwork), _port);
			  }
		  }

		public LogLevel LogLevel
		{
			get
			{
				return this._configuration.LogLevel;
			}
			set
			{
				this._configuration.LogLevel = value;

				this._fileOperationsScheduler.Schedule(TimeSpan.MinValue,
					() =>
					{
						this._configuration.Save();
					}
				);

				LogManager.RefreshLogLevel();
			}
		}

		void ILogger.Log(LoggingEvent loggingEvent)
		{
			this._socketOperationScheduler.Schedule(TimeSpan.MinValue,
				() =>
				{
					WriteToSocket(loggingEvent);
				}
			);
		}

		private void WriteToSocket(LoggingEvent loggingEvent)
		{
			// Both the cached flag and a socket are required; events that arrive before
			// BuildSocket has run are dropped.
			if (this._isEnabled == true && _socket != null)
			{
				string message = this._formatter.Format(loggingEvent);
				byte[] response = Encoding.UTF8.GetBytes(message);
				// Each event gets a new args object, and the send has no completion handler
				// attached.
				SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
				socketEventArg.SetBuffer(response, 0, response.Length);
				socketEventArg.RemoteEndPoint = _endpoint;
				_socket.SendToAsync(socketEventArg);
			}
		}

		string ILogger.Name
		{
			get { return "UdpLogger"; }
		}

		class Configuration
		{
			const string _configFile = "UdpLogger.config";
			IIsolatedStorageService _isoStore;

			public bool IsEnabled { get; set; }
			public string HostName { get; set; }
			public LogLevel LogLevel { get; set; }

			public Configuration(IIsolatedStorageService isoStore)
			{
				this._isoStore = isoStore;

				this.HostName = string.Empty;
				this.LogLevel = LogLevel.Warn;
			}

			public void Save()
			{
				// Save and Load lock the same Configuration object, so a read and a write of the
				// file never overlap.
				lock (this)
				{
					// OpenOrCreate writes from the start of any existing file; Load reads only the
					// four leading fields, so any bytes after them are ignored.
					using (var stream = this._isoStore.OpenFile(_configFile, FileMode.OpenOrCreate, FileAccess.Write))
					using (var writer = new BinaryWriter(stream))
					{
						writer.Write(1); // schema

						writer.Write(this.IsEnabled);
						writer.Write(this.HostName);
						writer.Write((int)this.LogLevel);
					}
				}
			}

			public void Load()
			{
				lock (this)
				{
					if (this._isoStore.FileExists(_configFile))
					{
						using (var stream = this._isoStore.OpenFile(_configFile, FileMode.Open, FileAccess.Read))
						using (var reader = new BinaryReader(stream))
						{
							// A missing file, or any schema other than 1, leaves the constructor
							// defaults: disabled, empty host, Warn.
							var schema = reader.ReadInt32();
							if (schema == 1)
							{
								this.IsEnabled = reader.ReadBoolean();
								// ReadString reads the length-prefixed string that BinaryWriter
								// wrote in Save.
								this.HostName = reader.ReadString();
								this.LogLevel = (LogLevel)reader.ReadInt32();
							}
						}
					}
				}
			}
		}
	}
}
