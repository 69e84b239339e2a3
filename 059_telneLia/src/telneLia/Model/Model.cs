/*
 * Defines two LINQ to SQL entity tables, Login and LoginType, linked one-to-many through the
 * foreign key field _loginTypeId on each Login, which points at a LoginType Id. Every mapped
 * property setter raises PropertyChanging before writing its field and PropertyChanged after it,
 * which is how a DataContext learns which entities to update. The two sides of the association are
 * kept in step by callbacks: adding a Login to LoginType.Logins runs attach_Login, which sets
 * login.Type, and the Type setter then copies the type's Id into _loginTypeId.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;



namespace telneLia.Model
{
    /// <summary>
    /// Entity for one stored login, holding the user's names, image and several token strings plus
    /// a reference to its LoginType.
    /// </summary>
    [Table]
    public class Login : INotifyPropertyChanged, INotifyPropertyChanging
    {
        int _loginId;
        string _userName;
        string _userNameToDisplay;
        string _userImageToDisplay;
        string _authToken;
        string _loginToken;
        string _serverId;
        string _nativeAuthToken;

        /// <summary>
        /// Row version filled in by LINQ to SQL on insert and update; it is compared when an update
        /// is sent, so a row changed elsewhere in the meantime causes a change conflict instead of
        /// being overwritten.
        /// </summary>
        [Column(IsVersion = true)]
        Binary _version;

        /// <summary>
        /// Mapped foreign key column; it is internal so both Association attributes can name it as
        /// their key, and the Type setter writes it.
        /// </summary>
        [Column]
        internal int _loginTypeId;

        /// <summary>
        /// Holds the LoginType this row belongs to; its Entity stays null until it is assigned or
        /// loaded.
        /// </summary>
        EntityRef<LoginType> _type;

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// The database generates this identity value on insert, and AutoSync.OnInsert copies it
        /// back into the object after the insert, so a new Login reads 0 until then.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int LoginId
        {
            get { return _loginId; }
            set
            {
                // Notifications are raised only for a real change, so assigning the current value
                // does not mark the entity as modified.
                if (_loginId != value)
                {
                    NotifyPropertyChanging("LoginId");
                    _loginId = value;
                    NotifyPropertyChanged("LoginId");
                }
            }
        }

        [Column]
        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    NotifyPropertyChanging("UserName");
                    _userName = value;
                    NotifyPropertyChanged("UserName");
                }
            }
        }

        [Column]
        public string UserNameToDisplay
        {
            get { return _userNameToDisplay; }
            set
            {
                if (_userNameToDisplay != value)
                {
                    NotifyPropertyChanging("UserNameToDisplay");
                    _userNameToDisplay = value;
                    NotifyPropertyChanged("UserNameToDisplay");
                }
            }
        }

        [Column]
        public string UserImageToDisplay
        {
            get { return _userImageToDisplay; }
            set
            {
                if (_userImageToDisplay != value)
                {
                    NotifyPropertyChanging("UserImageToDisplay");
                    _userImageToDisplay = value;
                    NotifyPropertyChanged("UserImageToDisplay");
                }
            }
        }

        [Column]
        public string AuthToken
        {
            get { return _authToken; }
            set
            {
                if (_authToken != value)
                {
                    NotifyPropertyChanging("AuthToken");
                    _authToken = value;
                    NotifyPropertyChanged("AuthToken");
                }
            }
        }

        [Column]
        public string LoginToken
        {
            get { return _loginToken; }
            set
            {
                if (_loginToken != value)
                {
                    NotifyPropertyChanging("LoginToken");
                    _loginToken = value;
                    NotifyPropertyChanged("LoginToken");
                }
            }
        }

        [Column]
        public string ServerId
        {
            get { return _serverId; }
            set
            {
                if (_serverId != value)
                {
                    NotifyPropertyChanging("ServerId");
                    _serverId = value;
                    NotifyPropertyChanged("ServerId");
                }
            }
        }

        [Column]
        public string NativeAuthToken
        {
            get { return _nativeAuthToken; }
            set
            {
                if (_nativeAuthToken != value)
                {
                    NotifyPropertyChanging("NativeAuthToken");
                    _nativeAuthToken = value;
                    NotifyPropertyChanged("NativeAuthToken");
                }
            }
        }

        /// <summary>
        /// Child side of the LoginType.Logins association, joining _loginTypeId here to
        /// LoginType.Id.
        /// </summary>
        [Association(Storage = "_type", ThisKey = "_loginTypeId", OtherKey = "Id", IsForeignKey = true)]
        public LoginType Type
        {
            get
            {
                return this._type.Entity;
            }
            set
            {
                // Unlike the scalar setters, this setter notifies even when the same LoginType is
                // assigned again.
                NotifyPropertyChanging("Type");
                this._type.Entity = value;

                if (value != null)
                {
                    // Assigning a LoginType whose Id is 3 sets _loginTypeId to 3, so the stored
                    // foreign key follows the object reference.
                    this._loginTypeId = value.Id;
                }

                NotifyPropertyChanged("Type");
            }
        }

        // Used to notify that a property was changed
        private void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and no notification is sent.
            if ((null != PropertyChanged))
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // Used to notify that a property is about to change
        private void NotifyPropertyChanging(string propertyName)
        {

            if ((null != PropertyChanging))
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Lookup entity naming a kind of login; it owns the collection of Logins that point at it.
    /// </summary>
    [Table]
    public class LoginType : INotifyPropertyChanged, INotifyPropertyChanging
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        public  LoginType()
        {
            // The callbacks run whenever a Login is added to or removed from the set, which keeps
            // each Login's Type in step with the collection.
            _logins = new EntitySet<Login>(attach_Login, detach_Login);
        }

        private int _id;
        [Column(DbType = "INT NOT NULL IDENTITY", IsDbGenerated = true, IsPrimaryKey = true)]
        public int Id
        {
            get
            {
                return this._id;
            }

            set
            {
                // Id and Name notify on every assignment, including ones that leave the value
                // unchanged.
                NotifyPropertyChanging("Id");
                this._id = value;
                NotifyPropertyChanged("Id");
            }
        }

        private string _name;
        [Column]
        public string Name
        {
            get
            {
                return this._name;
            }

            set
            {
                NotifyPropertyChanging("Name");
                this._name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [Column(IsVersion = true)]
        private  Binary _version;

        private EntitySet<Login> _logins;
        /// <summary>
        /// Parent side of the association with no foreign key of its own; members are matched by
        /// Login._loginTypeId equal to this Id.
        /// </summary>
        [Association(Storage = "_logins", OtherKey = "_loginTypeId", ThisKey = "Id")]
        public EntitySet<Login> Logins
        {
            get
            {
                return this._logins;
            }
            set
            {
                // Assign replaces the set's contents, running detach_Login for each Login removed
                // and attach_Login for each one added.
                this._logins.Assign(value);
            }
        }

        private void attach_Login(Login login)
        {
            this.NotifyPropertyChanging("Login");
            // Setting Type also sets the login's _loginTypeId to this Id, so an added Login is
            // saved under this type.
            login.Type = this;
        }

        private void detach_Login(Login login)
        {
            this.NotifyPropertyChanging("Login");
            // Clears the login's reference to this type.
            login.Type = null;
        }

        // Used to notify that a property was changed
        private void NotifyPropertyChanged(string propertyName)
        {
            if ((null != this.PropertyChanged))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // Used to notify that a property is about to change
        private void NotifyPropertyChanging(string propertyName)
        {
            // Raised before a field is written so a tracking DataContext can record the entity's
            // state before the change.
            if ((null != this.PropertyChanging))
            {
                this.PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }
    }  
}
