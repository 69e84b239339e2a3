/*
 * Stores each persistent object as one file in the application's isolated storage, with the object
 * id as the file name. load fills the object through its readInfosFromInputStream and sets its
 * LoadedSuccesfully flag; when the file is missing or any exception occurs, it applies
 * setDefaultValues instead. save writes only when the object reports a change, replacing the whole
 * file and clearing the changed flag once writing succeeds. clean deletes the file and
 * alreadyExist tests for it. Each call fetches the user store again, so no file handle stays open
 * between calls.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using com.tortatra.app; //BAppConfig
using com.tortatra.basis; //Context, Log
using com.tortatra.sync.client.engine.engineclient; //IPersistenceManager
using FileMode = System.IO.FileMode;

namespace com.tortatra.sync.client.dao.file
{
	public class BPersistenceManager : IPersistenceManager
	{
		private const string TAG = "BPersistenceManager - ";
		private Context _context;

		/// <summary>
		/// The cast throws InvalidCastException for a non-null argument that is not a Context; a
		/// null argument is stored as is.
		/// </summary>
		public BPersistenceManager(object a_Parameter)
		{
			_context = (Context)a_Parameter;
		}

		public virtual void load(BPersistentObject a_PersistentObject)
		{
			if (BAppConfig.DEBUG)
			{
				Log.d("PHONEBACKUP", TAG + "load infos for " + a_PersistentObject.getObjectId());
			}
            try
            {
                IsolatedStorageFile isoMyStore = IsolatedStorageFile.GetUserStoreForApplication();
                // The object id is the whole file name at the store root, so two objects that
                // return the same id read and overwrite one file.
                if (isoMyStore.FileExists(a_PersistentObject.getObjectId()))
                {
                    using (IsolatedStorageFileStream objectFile = isoMyStore.OpenFile(a_PersistentObject.getObjectId(), FileMode.Open))
                    {
                        if (objectFile != null)
                        {
                            using (BinaryReader reader = new BinaryReader(objectFile))
                            {
                                a_PersistentObject.readInfosFromInputStream(reader);
                                reader.Close();
                                objectFile.Close();
                            }
                        }
                        else
                        {
                            if (BAppConfig.DEBUG)
                            {
                                Log.d("PHONEBACKUP", BPersistenceManager.TAG + "No record found for recordStore " + a_PersistentObject.getObjectId());
                            }
                        }

                        // This is reached only after readInfosFromInputStream returns without
                        // throwing; if it throws, the catch below sets the flag to false.
                        a_PersistentObject.LoadedSuccesfully = true;
                    }
                }
                else
                {
                    if (BAppConfig.DEBUG)
                    {
                        Log.d("PHONEBACKUP", TAG + "File " + a_PersistentObject.getObjectId());
                    }
                    // A missing file gives the object its defaults and reports the load as
                    // unsuccessful, the same as a read failure.
                    a_PersistentObject.setDefaultValues();
                    a_PersistentObject.LoadedSuccesfully = false;
                }
            }
            catch (Exception e)
            {
                if (BAppConfig.DEBUG)
                {
                    Log.d("PHONEBACKUP", TAG + "Can not get infos for " + this.GetType().FullName + ":" + e.Message);
                    Log.d("PHONEBACKUP", TAG + "RecordStoreException => deleteSettings()  " + a_PersistentObject.getObjectId());
                }
                // Defaults are applied after any exception, so they also replace values that were
                // already read before the failure.
                a_PersistentObject.setDefaultValues();
                a_PersistentObject.LoadedSuccesfully = false;
            };            
		}

		public virtual void save(BPersistentObject a_PersistentObject)
		{
			if (BAppConfig.DEBUG)
			{
				Log.d("PHONEBACKUP", TAG + "save() " + a_PersistentObject.getObjectId());
			}
			// An unchanged object leaves its file untouched, and an object whose flag was never
			// set is never written.
			if (a_PersistentObject.hasChanged() == false)
			{
				if (BAppConfig.DEBUG)
				{
					Log.d("PHONEBACKUP", TAG + "No need to save infos " + a_PersistentObject.getObjectId() + ", " + "they haven't changed");
				}
				return;
			}

            IsolatedStorageFile isoMyStore = IsolatedStorageFile.GetUserStoreForApplication();
            // Create truncates an existing file, so none of the previous payload remains after
            // the new data.
            using (IsolatedStorageFileStream objectFile = isoMyStore.OpenFile(a_PersistentObject.getObjectId(), FileMode.Create))
            {
                using (BinaryWriter writer = new BinaryWriter(objectFile))
                {
                    try
                    {
                        // A failure here is logged and not rethrown, so the caller sees no error;
                        // HasChanged stays true, so the next save writes again.
                        a_PersistentObject.writeInfosToOutputStream(writer);

                        if (BAppConfig.DEBUG)
                        {
                            Log.d("PHONEBACKUP", TAG + "Infos saved");
                        }
                        a_PersistentObject.HasChanged = false;
                    }
                    catch (Exception e)
                    {
                        if (BAppConfig.DEBUG)
                        {
                            Log.d("PHONEBACKUP", TAG + "Can not save " + a_PersistentObject.getObjectId() + ":" + e.Message);
                            Log.d("PHONEBACKUP", TAG + e);
                        }
                    }
                    finally
                    {
                        // Close errors of type IOException are logged and ignored, and the
                        // enclosing using blocks dispose both objects again afterward.
                        if (objectFile != null)
                        {
                            try
                            {
                                objectFile.Close();
                            }
                            catch (IOException e)
                            {
                                if (BAppConfig.DEBUG)
                                {
                                    Log.d("PHONEBACKUP", TAG + "IOException: can not close ByteArrayOutputStream " + e.Message);
                                }
                            }
                        }
                        if (writer != null)
                        {
                            try
                            {
                                writer.Close();
                            }
                            catch (IOException e)
                            {
                                if (BAppConfig.DEBUG)
                                {
                                    Log.d("PHONEBACKUP", TAG + "IOException: can not close DataOutputStream " + e.Message);
                                }
                            }
                        }
                    }
                }
            }
		}

		public virtual void clean(BPersistentObject a_PersistentObject)
		{
            IsolatedStorageFile isoMyStore = IsolatedStorageFile.GetUserStoreForApplication();
            // The existence check means cleaning an object that was never saved does nothing.
            if (isoMyStore.FileExists(a_PersistentObject.getObjectId()))
            {
                isoMyStore.DeleteFile(a_PersistentObject.getObjectId());
            }
        }

		/// <summary>
		/// Returns true if a file named by the object id exists, without reading or validating its
		/// contents.
		/// </summary>
		public virtual bool alreadyExist(BPersistentObject a_PersistentObject)
		{
            IsolatedStorageFile isoMyStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (isoMyStore.FileExists(a_PersistentObject.getObjectId()))
            {
                return true;
            }

            return false;
        }

		public virtual int getSize(BPersistentObject persistentObject)
		{
			// Returns 0 for every object, whether or not its file exists.
			return 0;
		}
	}
}
