using System;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace com.tortatra.sync.client.engine.engineclient
{
    /// <summary>
    /// Sync entry for one item: its id, its parent, change-detection values (hashcode and
    /// modification date), its sync state and its upload status.
    /// </summary>
    public class TSyncId
    {
        public virtual String Id
        {
            // Returns the id

            get
            {
                return _id;
            }
        }


        public virtual String ParentId
        {
            // Returns the id

            get
            {
                return _parentId;
            }

            // Change the id

            set
            {
                _parentId = value;
            }
        }

        public virtual long Hashcode
        {
            // Returns the Hashcode

            get
            {
                return _hashcode;
            }

            // Changes the Hashcode

            set
            {
                _hashcode = value;
            }
        }


        public virtual long ModificationDate
        {
            // Returns the modification date

            get
            {
                return _modificationDate;
            }

            // Changes the modification date

            set
            {
                _modificationDate = value;
            }
        }


        public virtual bool Folder
        {
            // Returns the status

            get
            {
                return _folder;
            }
        }

        public virtual bool InFilter
        {
            // Returns the filter status

            get
            {
                return _inFilter;
            }

            // Sets the filter status

            set
            {
                _inFilter = value;
            }
        }

        public virtual System.Object Parameters
        {
            // Returns the parameters

            get
            {
                return _parameters;
            }

            // Changes the parameters

            set
            {
                _parameters = value;
            }
        }

        /// <summary>
        /// Holds one of the STATE_ constants below.
        /// </summary>
        public virtual int State
        {
            // Returns the state

            get
            {
                return _state;
            }

            // Sets the state

            set
            {
                _state = value;
            }
        }

        /// <summary>
        /// Holds one of the STATUS_ constants below.
        /// </summary>
        public virtual int Status
        {
            // Returns the status

            get
            {
                return mStatus;
            }

            // Changes the status

            set
            {
                mStatus = value;
            }
        }

        public virtual long SyncDate
        {
            // Returns the sync date

            get
            {
                return mSyncDate;
            }

            // Sets the sync date

            set
            {
                mSyncDate = value;
            }
        }

        // No change state
        public const int STATE_NO_CHANGE = 0;
        // New object state
        public const int STATE_NEW = 1;
        // Updated object state
        public const int STATE_UPDATED = 2;
        // Deleted object state
        public const int STATE_DELETED = 3;
        // Truncated object state
        public const int STATE_TRUNCATED = 4;

        // The item is already on server
        public const int STATUS_ON_SERVER = 0;
        // The item was not correctly uploaded
        public const int STATUS_FAILED = 1;

        public string _id = null;
        protected internal string _parentId = null;
        /// <summary>
        /// Set only by the constructor that takes a sync id. That constructor leaves the parent id
        /// and the parameters null.
        /// </summary>
        public string mSyncId = null;
        public long _hashcode = 0L;
        protected internal long _modificationDate = 0L;
        protected internal bool _folder = false;
        protected internal object _parameters = null;
        /// <summary>
        /// Items start inside the filter unless a constructor says otherwise.
        /// </summary>
        protected internal bool _inFilter = true;
        public bool mUseServerId = false;
        public int _state = STATE_NO_CHANGE;
        protected internal int mStatus = STATUS_ON_SERVER;
        protected internal long mSyncDate = 0L;

        public TSyncId(String a_Id, String a_ParentId, long a_Hashcode,
            bool a_Folder, bool a_InFilter, System.Object a_Parameters)
        {

            // Sets the id
            _id = a_Id;

            // Sets the parent id
            _parentId = a_ParentId;

            // Sets the Hashcode
            _hashcode = a_Hashcode;

            // Sets the folder status
            _folder = a_Folder;

            // Sets the filter status
            _inFilter = a_InFilter;

            // Sets the parameters
            _parameters = a_Parameters;

            // Set the status
            mStatus = STATUS_ON_SERVER;
        }

        /// <summary>
        /// Unlike the first constructor, this one's second string is the sync id, not the parent
        /// id.
        /// </summary>
        public TSyncId(String a_Id, String a_SyncId, long a_Hashcode,
            bool a_Folder, bool a_InFilter)
        {

            // Sets the id
            _id = a_Id;

            // Sets the syc id
            mSyncId = a_SyncId;

            // Sets the Hashcode
            _hashcode = a_Hashcode;

            // Sets the folder status
            _folder = a_Folder;

            // Sets the filter status
            _inFilter = a_InFilter;

            // Set the status
            mStatus = STATUS_ON_SERVER;
        }

        public TSyncId(String a_Id, System.Object a_Parameters)
        {

            // Sets the id
            _id = a_Id;

            // Sets the parent id
            _parentId = null;

            // Sets the folder status
            _folder = false;

            // Sets the filter status
            _inFilter = true;

            // Sets the parameters
            _parameters = a_Parameters;

            // Set the status
            mStatus = STATUS_ON_SERVER;
        }

        public TSyncId(String a_Id, long a_ModificationDate,
            System.Object a_Parameters)
        {

            // Sets the id
            _id = a_Id;

            // Sets the parent id
            _parentId = null;

            // Sets the modification date
            _modificationDate = a_ModificationDate;

            // Sets the folder status
            _folder = false;

            // Sets the filter status
            _inFilter = true;

            // Sets the parameters
            _parameters = a_Parameters;

            // Set the status
            mStatus = STATUS_ON_SERVER;
        }

        /// <summary>
        /// The only constructor that sets State. All the others leave it at STATE_NO_CHANGE.
        /// </summary>
        public TSyncId(String a_Id, int a_State, System.Object a_Parameters)
        {

            // Sets the id
            _id = a_Id;

            // Sets the parent id
            _parentId = null;

            // Sets the folder status
            _folder = false;

            // Sets the filter status
            _inFilter = true;

            // Sets the parameters
            _parameters = a_Parameters;

            // Sets the state
            _state = a_State;

            // Set the status
            mStatus = STATUS_ON_SERVER;
        }

        public TSyncId(String a_Id, long a_ModificationDate, long a_Hashcode)
        {

            // Sets the id
            _id = a_Id;

            // Sets the parent id
            _parentId = null;

            // Sets the modification date
            _modificationDate = a_ModificationDate;

            // Sets the Hashcode
            _hashcode = a_Hashcode;

            // Sets the folder status
            _folder = false;

            // Sets the filter status
            _inFilter = true;

            // Set the status
            mStatus = STATUS_ON_SERVER;
        }
    }
}
