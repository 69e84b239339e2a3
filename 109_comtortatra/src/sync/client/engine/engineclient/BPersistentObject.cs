using System.IO;
using com.tortatra.app; //BAppConfig
using com.tortatra.basis; //Log
using com.tortatra.sync.client.dao; //BPersistenceManagerFactory

namespace com.tortatra.sync.client.engine.engineclient
{
	/// <summary>
	/// Base for small settings objects that persist themselves through an IPersistenceManager
	/// chosen at construction.
	/// </summary>
	public abstract class BPersistentObject
	{
		/// <summary>
		/// To know if we have to save infos or not </summary>
		protected internal bool _hasChanged;

		/// <summary>
		/// Flag which knows if the informations load succesfully </summary>
		protected internal bool _loadedSuccesfully;

		/// <summary>
		/// The persistence manager, to delete propertly a manager </summary>
		protected internal IPersistenceManager _persistenceManager;

		// Methods

		/// <summary>
		/// Constructor </summary>
		/// <param name="a_Parameter"> The initial parameter. It can be considered as the running context of the running application which use the JSyncEngine </param>
		protected internal BPersistentObject(object a_Parameter)
		{
			// The manager is chosen once here; all load, save and clean calls go through it.
			_persistenceManager = BPersistenceManagerFactory.createInstance(a_Parameter);
		}

		/// <summary>
		/// To know if we have to save or not this settings </summary>
		/// <returns> Flag which tell to us if we have to really save this object </returns>
		public virtual bool hasChanged()
		{
			// save only writes when this is true, so subclasses must set HasChanged after
			// modifying their values.
			return _hasChanged;
		}

		/// <summary>
		/// To get the object id </summary>
		public abstract string getObjectId();

		public virtual string CustomizedObjectId
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// To set the object id prefix that should be used
		/// by predefined getObjectId instead of standard prefix </summary>
		public virtual string ObjectIdCustomPrefix
		{
			set
			{
			}
		}

		/// <summary>
		/// To load the informations </summary>
		public virtual void load()
		{
			// After this call the object holds either stored values or defaults; check
			// LoadSuccessfully to tell which.
			_persistenceManager.load(this);
		}

		/// <summary>
		/// To set the default persistent object values </summary>
		public abstract void setDefaultValues();

		/// <summary>
		/// To read informations from RMS </summary>
		/// <param name="a_DataInputStream"> The DataInputStream with the byte </param>
		/// <exception cref="IOException">  In case of general failure </exception>
		public abstract void readInfosFromInputStream(BinaryReader a_DataInputStream);

		/// <summary>
		/// Get the information of this object to save them </summary>
		/// <param name="a_DataOutputStream"> The DataOutputstream </param>
		/// <exception cref="IOException">  In case of general failure </exception>
		public abstract void writeInfosToOutputStream(BinaryWriter a_DataOutputStream);

		/// <summary>
		/// To know if the informations load succesfully. In the constructor, this flag false. Then if the load() method has been called
		/// :
		/// <ul>
		/// <li> This field is to true if the object is newly initialized or if information have been retreived succesfully</li>
		/// <li> This field is to false if a failure occurs</li>
		/// </ul>
		/// </summary>
		/// <returns> True if load was succesfull </returns>
		public virtual bool LoadSuccessfully
		{
			get
			{
				return _loadedSuccesfully;
			}
		}

		/// <summary>
		/// To set the object hasChanged flag </summary>
		public virtual bool HasChanged
		{
			set
			{
				this._hasChanged = value;
			}
		}

		/// <summary>
		/// To force the value of the loadSuccessfull flag </summary>
		public virtual bool LoadedSuccesfully
		{
			set
			{
				this._loadedSuccesfully = value;
			}
		}

		/// <summary>
		/// To save informations </summary>
		public virtual void save()
		{
			// Does nothing unless HasChanged is true, and clears the flag only on a successful
			// write.
			_persistenceManager.save(this);
		}

		/// <summary>
		/// To clean the RS </summary>
		public virtual void clean()
		{
			// Removes the stored file; the object's in-memory values are left as they are.
			_persistenceManager.clean(this);
		}
	}
}
