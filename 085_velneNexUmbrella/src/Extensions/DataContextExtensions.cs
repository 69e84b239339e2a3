/*
 * Brings a LINQ to SQL database on the phone to an expected schema version before it is used.
 * Initialize creates and stamps a missing database, accepts one whose stamp matches, and throws on
 * any other nonzero stamp. A stamp of zero is treated as unversioned: every mapped table is
 * probed, the database is recreated if a probe fails, and then the stamp is written.
 * CreateDatabase removes a half-built database when creation or stamping fails.
 */
using System;
using System.Data.Linq;
using System.Linq;
using System.Reflection;
using velneNex.Umbrella.Logging;
using Microsoft.Phone.Data.Linq;

namespace velneNex.Umbrella.Extensions
{
	public static class DataContextExtensions
	{
		static readonly ILog _log = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

		public static void Initialize( this DataContext dataContext, int version )
		{
			// Zero marks an unstamped database, so a caller may not ask for it.
			if ( version == 0 )
			{
				throw new Exception( "Version zero is reserved. (for empty databases)" );
			}

			if ( !dataContext.DatabaseExists() )
			{
				CreateDatabase( dataContext, version );
			}
			else
			{
				var schemaUpdater = dataContext.CreateDatabaseSchemaUpdater();
				int dbVersion = schemaUpdater.DatabaseSchemaVersion;
				if ( dbVersion == 0 )
				{
					_log.DebugFormat( "Invalid version, trying in-place upgrade to {0}", version );
					try
					{
						// Reads at most one row from each mapped table, so a table missing or not
						// matching the mapping makes its query throw.
						dataContext.Mapping.GetTables().Select( t => t.RowType.Type ).Select( t => dataContext.GetTable( t ) ).ForEach( t => t.Cast<object>().FirstOrDefault() );
					}
					catch ( Exception ex )
					{
						_log.Debug( "Existing database is invalid", ex );
						dataContext.DeleteDatabase();
						CreateDatabase( dataContext, version );
					}

					// A fresh updater is taken because the database may have been recreated in the
					// catch above.
					schemaUpdater = dataContext.CreateDatabaseSchemaUpdater();
					schemaUpdater.DatabaseSchemaVersion = version;
					schemaUpdater.Execute();
				}
				else if ( dbVersion != version )
				{
					throw new Exception( "Database version is : " + dbVersion + " and should be " + version );
				}
			}
		}

		private static void CreateDatabase( DataContext dataContext, int version )
		{
			try
			{
				_log.DebugFormat( "Creating database version {0}", version );

				dataContext.CreateDatabase();

				var schemaUpdater = dataContext.CreateDatabaseSchemaUpdater();
				schemaUpdater.DatabaseSchemaVersion = version;
				schemaUpdater.Execute();
				_log.DebugFormat( "Created database version {0}", version );
			}
			catch ( Exception )
			{
				// If the delete itself fails, that exception propagates in place of the original
				// one.
				try
				{
					dataContext.DeleteDatabase();
				}
				catch ( Exception )
				{
					throw;
				}
				throw;
			}
		}
	}
}
