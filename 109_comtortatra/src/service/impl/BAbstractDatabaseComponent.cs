using com.tortatra.utils;
using com.tortatra.basis;
using com.tortatra.app;
using System.Collections.Generic;
using System.Data.Linq;

namespace com.tortatra.service.impl
{
	/// <summary>
	/// BAbstractDatabaseComponent providing abstract database mecanism
	/// and concrete implementation via implementors class
	/// 
	/// BAbstractDatabaseComponent implementors define tables and fields,
	/// query, delete, insert and update database queries
	/// </summary>
	public abstract class BAbstractDatabaseComponent : IDatabaseComponent
	{
		// ============================ statics ====================================
		private const string TAG = "BAbstractDatabaseComponent - ";

		public static readonly string PROVIDER_AUTHORITIES = "com.tortatra.phonebackup.provider";

		// ============================ params =====================================
		public const string PARAMETER_NOTIFY = "notify";

		public const string PARAMETER_MODIFIED = "modified";

		// ============================ internal ===================================
		protected internal DataContext _dataContext;

		protected internal Context _context;

		protected internal int[] _databaseId;

		private const int TYPE_UNKNOWN = 0;

		private const int TYPE_NULL = 1;

		private const int TYPE_INTEGER = 2;

		private const int TYPE_STRING = 3;

		private const int TYPE_LONG = 4;

		// ============================ IDatabaseComponent =========================

		public abstract int ProviderVersion { get; }

		public abstract string ProviderId { get; }

		public abstract void onCreate(DataContext a_DataContext);

		public abstract void onUpgrade(DataContext a_DataContext, int a_OldVersion, int a_NewVersion);

		/// <summary>
		/// Table names list used by this component.
		/// 
		/// Should be <code>null</code> is the dabatase component does not support Uri
		/// </summary>
		/// <returns>{@link List List} of table's name or <code>null</code>  </returns>
		protected internal virtual string[] Tables
		{
			get
			{
				return null;
			}
		}

		protected internal virtual Context Context
		{
			get
			{
				return _context;
			}
		}

		public virtual void open(Context a_Context, DataContext a_DataContext)
		{
			_dataContext = a_DataContext;
			_context = a_Context;
		}

		/// <summary>
		/// Odd match codes are treated as single-row (id) matches: 3 gives true, 4 gives false. In
		/// C#, -3 % 2 is -1, so negative odd codes also count as ids.
		/// </summary>
		protected internal virtual bool isId(int a_Match)
		{
			return (a_Match % 2) != 0;
		}


		public virtual string getType(global::System.Uri a_Uri)
		{
			return "";
		}

		/// <summary>
		/// The default delete, insert, query and update return 0 or null, meaning nothing was
		/// affected or found, until an implementor overrides them.
		/// </summary>
		public virtual int delete(global::System.Uri a_Uri, string a_Where, string[] a_WhereArgs)
		{
			// Default implementation do nothing - to override for each database component
			return 0;
		}

		public virtual global::System.Uri insert(global::System.Uri a_Uri, object a_Object)
		{
			// Default implementation do nothing - to override for each database component
			return null;
		}

		public virtual global::System.Collections.IEnumerator query(global::System.Uri a_Uri, string[] a_Projection, string a_Selection, string[] a_SelectionArgs, string a_Sort)
		{
			// Default implementation do nothing - to override for each database component
			return null;
		}

		public virtual int update(global::System.Uri a_Uri, object a_Object, string a_Where, string[] a_WhereArgs)
		{
			// Default implementation do nothing - to override for each database component
			return 0;
		}
		/// <summary>
		/// Default implementation of table upgrade, does nothing
		/// </summary>
		/// <param name="a_DataContext"> a DataContext </param>
		/// <param name="a_OldVersion"> </param>
		/// <param name="a_NewVersion">
		/// </param>
		public virtual void onTableUpgrade(DataContext a_DataContext, int a_OldVersion, int a_NewVersion)
		{
		}

		/// <summary>
		/// Brings this component's tables up to ProviderVersion. The last applied version is kept
		/// per table name in the "coredb" preferences, with -1 meaning never stored. onCreate or
		/// onUpgrade runs first, and only then is the new version written. If either of them
		/// throws, the stored version stays unchanged and the next open tries again.
		/// </summary>
		public virtual void onOpen(DataContext a_DataContext, ServiceParserConfig.TDatabaseComponentClass a_dbversion, bool a_resetVersion)
	    {
			int versionCurrent = this.ProviderVersion;
            if (a_dbversion != null)
            {
                // The alias takes precedence over the class name. Two entries with the same class
                // but different aliases therefore keep separate stored versions.
                string tableName = (a_dbversion._alias != null) ? a_dbversion._alias : a_dbversion._class;
                int versionOld = -1;
                // With a_resetVersion, the stored value is never read. versionOld stays -1, so
                // onCreate runs again whatever was stored before.
                if(!a_resetVersion)
                    // Retrieve Version
	            	versionOld = PreferenceManager.getInt(_context, "coredb", tableName, -1);
	            
	            if (BAppConfig.DEBUG)
				    Log.d("PHONEBACKUP",TAG +"onCreate, providerId = " + ProviderId + ", last version = " + 
						    versionOld + ", new version = " + versionCurrent);
			
				// Nothing happens when the stored version is equal or newer. A downgrade, say from
				// stored 3 to current 2, leaves both the tables and the stored version as they
				// are.
				if(versionCurrent > versionOld)
				{
					// A stored 0 counts the same as "never stored". For example, stored 0 with
					// current 2 calls onCreate, not onUpgrade(0, 2).
					if(versionOld <= 0)
					{
						onCreate(a_DataContext);
					}
					else
					{ 
	                    // Call onUpgrade
	                    onUpgrade(a_DataContext, versionOld, versionCurrent);
	                }
	                // Store Version
	                PreferenceManager.setInt(_context, "coredb", tableName, versionCurrent);
	                return;
	            }
	            else
					Log.i("PHONEBACKUP","Same version for the providerid : " + ProviderId);
	            
	            return;
	        }
		
			// Without a config entry there is no table name to key the version by, so the tables
			// are neither created nor upgraded.
			Log.e("PHONEBACKUP","No version for the providerid : " + ProviderId);
		}
	}
}
