/*
 * Writes log events to a timestamped file under Logs in isolated storage, switched on or off by a
 * flag saved in FileLogger.config. Log only pushes events into a subject; Start subscribes a 250
 * ms buffer on the file-access scheduler that formats each batch and writes it through an
 * auto-flushing writer, and Stop disposes that subscription and writer together. The constructor
 * queues Configure on the same scheduler, so the saved flag is loaded and applied after
 * construction. A Subject does not replay, so events pushed while no subscription is live are not
 * written.
 */
using System;
using System.IO;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Services.Contract.Persistence;

namespace velneNex.Umbrella.Logging
{
	public sealed class FileLogger : ILogger, IDisposable
	{
		private Configuration _configuration;
		private IScheduler _fileAccessSchedulers;
		private IIsolatedStorageService _isoStore;
		private readonly ILoggingFormatter _formatter;
		private CompositeDisposable _loggingDisposables;
		/// <summary>
		/// Every event passes through here; it has a subscriber only while Start's buffer
		/// subscription is live.
		/// </summary>
		private Subject<LoggingEvent> _events = new Subject<LoggingEvent>();

		[Obsolete]
		public FileLogger( ISchedulers schedulers, IIsolatedStorageService isoStore, ILoggingFormatter formatter = null )
			: this( schedulers.CreateEventLoop( name: "FileLogger" ), isoStore, formatter )
		{
		}

		public FileLogger( IScheduler fileAccessScheduler, IIsolatedStorageService isoStore, ILoggingFormatter formatter = null )
		{
			if ( fileAccessScheduler == null ) { throw new ArgumentNullException( "fileAccessScheduler" ); }
			if ( isoStore == null ) { throw new ArgumentNullException( "isoStore" ); }

			_fileAccessSchedulers = fileAccessScheduler;
			_isoStore = isoStore;
			_formatter = formatter ?? new DefaultLoggingFormatter( fileAccessScheduler );
			_configuration = new Configuration( _isoStore );

			// Starting level; Configure replaces it through Start or Stop once it runs.
			LogLevel = LogLevel.Info;

			fileAccessScheduler.Schedule( () => Configure() );
		}


		public bool IsEnabled
		{
			get
			{
				var status = _configuration.IsEnabled;
				if ( status )
				{
					LogLevel = LogLevel.Warn;
					LogManager.RefreshLogLevel();
				}
				return status;
			}
			set
			{
				// Only a changed flag is saved, on the file-access scheduler; Start or Stop runs
				// either way, so setting true again opens a new file.
				if ( _configuration.IsEnabled != value )
				{
					_configuration.IsEnabled = value;
					_fileAccessSchedulers.Schedule( () => _configuration.Save() );
				}

				if ( value )
				{
					Start();
				}
				else
				{
					Stop();
				}
			}
		}

		private void Configure()
		{
			_configuration.Load();
			// Assigning the loaded flag runs Start or Stop; with no config file the flag stays
			// false, so Stop runs.
			IsEnabled = _configuration.IsEnabled;
		}

		private void Stop()
		{
			// Takes the same lock as Start's scheduled work, so teardown cannot interleave with
			// opening a file.
			lock ( this )
			{
				_loggingDisposables.SafeDispose();
				_loggingDisposables = null;
			}
			LogLevel = LogLevel.Error;
			LogManager.RefreshLogLevel();
		}

		private void Start()
		{
			// The name is built from the UTC clock now, before the work is queued.
			string filename = "Logs/{0:yyyyMMdd-hhmmssfff}.log".InvariantCultureFormat( DateTime.UtcNow );
			_fileAccessSchedulers.Schedule( () =>
			{
				lock ( this )
				{
					// The previous writer and subscription go first, so a restart never leaves two
					// writers on the subject.
					_loggingDisposables.SafeDispose();
					_loggingDisposables = new CompositeDisposable();
					_isoStore.CreateDirectory( "Logs" );
					// FileShare.Read lets the log be read while it is still being written; the writer closes it.
					var fileStream = _isoStore.OpenFile( filename, FileMode.Create, FileAccess.Write, FileShare.Read );

					var writer = new StreamWriter( fileStream ).DisposeWith( _loggingDisposables );
					writer.AutoFlush = true;

					// Buffer emits every 250 ms on the file-access scheduler, so formatting and
					// writing happen there.
					_events.Buffer( TimeSpan.FromMilliseconds( 250 ), _fileAccessSchedulers )
						.Subscribe( msgs =>
							{
								foreach ( var msg in msgs )
								{
									var entry = _formatter.Format( msg );
									writer.WriteLine( entry );
								}
							} )
									.DisposeWith( _loggingDisposables );
				}
			} );
			// The level is set at once, before the queued work has opened the file.
			LogLevel = LogLevel.Warn;
			LogManager.RefreshLogLevel();
		}

		~FileLogger()
		{
			Dispose( false );
		}

		/// <summary>
		/// Config file layout is an int format number, which must be 1, followed by a bool. Load
		/// leaves IsEnabled unchanged when the file is missing, shorter than an int, or carries
		/// another number.
		/// </summary>
		class Configuration
		{
			IIsolatedStorageService _isoStore;
			private const string _configFile = "FileLogger.config";

			public bool IsEnabled { get; set; }

			public Configuration( IIsolatedStorageService isoStore )
			{
				_isoStore = isoStore;
			}

			public void Save()
			{
				using ( var fileStream = _isoStore.OpenFile( _configFile, FileMode.Create, FileAccess.Write ) )
				{
					using ( var writer = new BinaryWriter( fileStream ) )
					{
						writer.Write( 1 );
						writer.Write( IsEnabled );
					}
				}
			}

			public void Load()
			{
				if ( _isoStore.FileExists( _configFile ) )
				{
					using ( var fileStream = _isoStore.OpenFile( _configFile, FileMode.Open, FileAccess.Read ) )
					{
						// Guards only ReadInt32; a file holding the int but no bool throws from
						// ReadBoolean.
						if ( fileStream.Length >= sizeof( int ) )
						{
							using ( var reader = new BinaryReader( fileStream ) )
							{
								var version = reader.ReadInt32();
								if ( version == 1 )
								{
									IsEnabled = reader.ReadBoolean();
								}
							}
						}
					}
				}
			}
		}

		void ILogger.Log( LoggingEvent loggingEvent )
		{
			// Every event is queued regardless of LogLevel; nothing is filtered here.
			_events.OnNext( loggingEvent );
		}

		public LogLevel LogLevel
		{
			get;
			set;
		}

		string ILogger.Name
		{
			get { return "FileLogger"; }
		}

		public void Dispose()
		{
			Dispose( true );
		}

		/// <summary>
		/// Finalization is suppressed only on an explicit Dispose; both paths end in Stop, which
		/// drops the writer and sets the level to Error.
		/// </summary>
		private void Dispose( bool disposing )
		{
			_loggingDisposables.SafeDispose();
			if ( disposing )
				GC.SuppressFinalize( this );
			Stop();
		}
	}
}
