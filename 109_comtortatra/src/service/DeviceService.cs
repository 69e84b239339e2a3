/*
 * Manages the lifetime of a service factory and reads the service configuration that feeds it.
 * When the application is Starting, StartServices builds a ServiceFactory around this object and
 * opens it with the stored context; if opening fails, it closes the factory again. Exiting and
 * StopServices close the factory and drop it. loadConfig reads servicefactory.xml through
 * DeviceServiceParserConfig, whose reader passes each element inside <services> to the shared
 * startElement and endElement of ServiceParserConfig. Those two methods keep parse state in fields
 * between calls, so they need elements in document order, with each start followed by its matching
 * end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using com.tortatra.app;
using com.tortatra.basis;
using com.tortatra.service.devices;
using com.tortatra.utils;
using IApplicationLifetimeAware = System.Windows.IApplicationLifetimeAware;

namespace com.tortatra.service
{
    public class DeviceService : IApplicationLifetimeAware, IServiceManager
    {
        private const String TAG = "DeviceService - ";

        private const String EXTRA_SERVICE_NAME = "serviceName";

        private const String EXTRA_SERVICE_PARAM = "serviceParam";

        public const String EXTRA_UI_ENABLED = "uienabled";

        public static readonly String ACTION_YES_SERVICE_STARTED = "com.tortatra.app.service.phonebackup.yes.service.started";

        public static readonly String ACTION_SERVICE_STARTED = "com.tortatra.app.service.phonebackup.service.started";

        public static readonly String ACTION_SERVICE_STOPPED = "com.tortatra.app.service.phonebackup.service.stopped";

        public static readonly String ACTION_SERVICE_LOW_MEMORY = "com.tortatra.app.service.phonebackup.servicelowmemory";

        public static readonly String ACTION_MANAGER_STARTED = "com.tortatra.app.service.phonebackup.manager.started";

        public static readonly String ACTION_ALL_MANAGERS_STARTED = "com.tortatra.app.service.phonebackup.allmanagers.started";

        public static readonly String ACTION_UI_STATE_CHANGE = "com.tortatra.app.service.phonebackup.ui.statechanged";

        /// <summary>
        /// Built from the type's full name, so in this namespace it is
        /// "com.tortatra.service.DeviceService.phonebackup.". Static initializers run in
        /// declaration order, so this field must stay above the two actions built from it;
        /// otherwise they would read null and reduce to their bare suffix.
        /// </summary>
        private static readonly String ACTION_PREFIX = (typeof(DeviceService)).FullName + ".phonebackup.";

        private static readonly String ACTION_START_SERVICE = ACTION_PREFIX + "ACTION_START_SERVICE";

        private static readonly String ACTION_START_ALL_SERVICES = ACTION_PREFIX + "ACTION_START_ALL_SERVICES";

        /// <summary>
        /// Null until StartServices runs and null again after StopServices, so anyone reading
        /// ServiceFactory must expect null.
        /// </summary>
        private ServiceFactory _ServiceFactory;

        private Context _Context;
        public ServiceFactory ServiceFactory
        {
            get { return _ServiceFactory; }

        }

        /// <summary>
        /// Only stores the context; no factory exists until StartServices is called.
        /// </summary>
        public DeviceService(Context a_Context)
        {
            _Context = a_Context;
        }

        /// <summary>
        /// Hands construction of the named class to ClassInstanciation, with null as the second
        /// argument and the calling thread's synchronization context, which is null on a thread
        /// that has none. The result is cast, so an object of another type throws
        /// InvalidCastException here.
        /// </summary>
        public static IDatabaseProviderComponent newDatabaseProviderComponent(String a_Class)
        {
            return
                (IDatabaseProviderComponent)
                ClassInstanciation.instanciateClass(a_Class, null, SynchronizationContext.Current);
        }


        /// <summary>
        /// Resolves the name with Type.GetType and builds the object through its parameterless
        /// constructor. Every failure ends in null rather than an exception. An unresolved name
        /// makes GetType return null, which CreateInstance rejects with ArgumentNullException. Any
        /// other error, including a type that does not implement IDatabaseComponent, falls into the
        /// general catch. A name without assembly qualification is searched only in the calling
        /// assembly and the core library. Warnings appear only when BAppConfig.DEBUG is set.
        /// </summary>
        public static IDatabaseComponent newDatabaseComponent(String a_Class)
        {
            try
            {
                return (IDatabaseComponent)Activator.CreateInstance(Type.GetType(a_Class));
            }
            catch (System.UnauthorizedAccessException e)
            {
                if (BAppConfig.DEBUG)
                {
                    Log.w(Context.LOG_TAG, TAG + "IllegalAccessException : ", e);
                }
            }
            catch (System.ArgumentNullException e)
            {
                if (BAppConfig.DEBUG)
                {
                    Log.w(Context.LOG_TAG, TAG + "InstantiationException : ", e);
                }
            }
            catch (System.Exception e)
            {
                if (BAppConfig.DEBUG)
                {
                    Log.w(Context.LOG_TAG, TAG + "ClassNotFoundException : ", e);
                }
            }
            return null;
        }

        /** This method is called when the service is starting. */
        public virtual void StartServices(ApplicationServiceContext context)
        {

            // The factory receives this object as its IServiceManager, which the methods below
            // implement.
            _ServiceFactory = new ServiceFactory(this);
            // If open reports failure, StopServices closes the factory and clears the field, so a
            // factory that failed to open is not reachable through ServiceFactory.
            if (!_ServiceFactory.open((Context)getContext())) {
                StopServices();
            }
        }

        /** This method is called when the service is stopping. */
        public virtual void StopServices()
        {
            // The null check makes repeated stops harmless: after the first call the field is
            // null, and later calls do nothing.
            if (_ServiceFactory != null)
            {
                _ServiceFactory.close();
                _ServiceFactory = null;
            }
        }

        public virtual void Exited()
        {
            if (BAppConfig.DEBUG)
            {
                Log.d(Context.LOG_TAG, TAG + "Exited");
            }
        }

        public virtual void Exiting()
        {
            if (BAppConfig.DEBUG)
            {
                Log.d(Context.LOG_TAG, TAG + "Exiting");
            }
            // Stopping here closes the factory before the application finishes exiting.
            StopServices();
        }

        public virtual void Started()
        {
            if (BAppConfig.DEBUG)
            {
                Log.d(Context.LOG_TAG, TAG + "Started");
            }
        }

        public virtual void Starting()
        {
            if (BAppConfig.DEBUG)
            {
                Log.d(Context.LOG_TAG, TAG + "Starting");
            }
            // StartServices ignores its argument, so null is passed.
            StartServices(null);

        }

        /// <summary>
        /// debug and warning write only when BAppConfig.DEBUG is set, while error always logs. All
        /// three use the service log tag and prefix the text with TAG.
        /// </summary>
        public virtual void debug(String a_Text)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d(Context.LOG_TAG_SRV, TAG + a_Text);
            }

        }

        public virtual void warning(String a_Text)
        {
            if (BAppConfig.DEBUG)
            {
                Log.w(Context.LOG_TAG_SRV, TAG + a_Text);
            }
        }

        public virtual void error(String a_Text)
        {

            Log.e(Context.LOG_TAG_SRV, TAG + a_Text);
        }
        // IServiceManagerCallback

        public virtual void onStartComponent(Object a_Intent, IServiceComponent a_Component)
        {
            // Logs the component's runtime type, and only when DEBUG is set; nothing else happens
            // when a component starts.
            if (BAppConfig.DEBUG)
            {
                Log.v(Context.LOG_TAG_SRV, TAG + "start component " + a_Component.GetType().FullName);
            }

        }

        /// <summary>
        /// The body is empty, so calls here have no effect.
        /// </summary>
        public virtual void startComponent(Object a_Intent, IServiceComponent component)
        {
        }

        /// <summary>
        /// Returns the context given to the constructor; StartServices casts it back to Context
        /// before opening the factory.
        /// </summary>
        public virtual Object getContext()
        {
            return _Context;
        }

        public virtual System.Collections.IList loadConfig()
        {

            // Each call creates a new parser, so the file is read again and a new list of service
            // records comes back. That list includes services marked as disabled.
            DeviceServiceParserConfig serviceConfig = new DeviceServiceParserConfig();
            serviceConfig.loadAndParse("servicefactory.xml");

            return serviceConfig.ServiceComponents;
        }
    }

    /// <summary>
    /// Turns element start and end events into service records, database provider records and a
    /// database name. Reading the document is left to subclasses through loadAndParse.
    /// </summary>
    public abstract class ServiceParserConfig : com.tortatra.sync.client.engine.xml.IXmlEvent
    {

        public class TServiceParameters
        {
            public IDictionary _parameters;
            public IDictionary _parametersList;

            public TServiceParameters()
            {
                // Both maps are read only through the non-generic IDictionary indexer, which on
                // Dictionary returns null for a missing key instead of throwing; the getters below
                // rely on that to return null.
                _parameters = new Dictionary<String, Dictionary<String, String>>();
                _parametersList = new Dictionary<String, Dictionary<String, Dictionary<String, String>>>();
            }

            public virtual String getString(String a_ParamName)
            {
                IDictionary param = (IDictionary)_parameters[a_ParamName];
                if (param == null)
                {
                    return null;
                }
                else
                {
                    return (String)param["value"];
                }
            }

            /// <summary>
            /// Returns the whole attribute dictionary of one parameter, so attributes other than
            /// value can be read; returns null when the parameter is absent.
            /// </summary>
            public virtual IDictionary getParameters(String a_ParamName)
            {
                return (IDictionary)_parameters[a_ParamName];
            }

            public virtual IDictionary getParametersList(String a_ListName)
            {
                return (IDictionary)_parametersList[a_ListName];
            }

            /// <summary>
            /// Two-level lookup: first the named group, then the parameter inside it. A missing
            /// group returns null before the second lookup is tried.
            /// </summary>
            public virtual IDictionary getParameters(String a_ListName, String a_ParamName)
            {
                IDictionary list = (IDictionary)_parametersList[a_ListName];
                if (list == null)
                {
                    return null;
                }
                else
                {
                    return (IDictionary)list[a_ParamName];
                }
            }

            /// <summary>
            /// A missing parameter, or text that is not an integer such as "12a", returns
            /// defaultValue.
            /// </summary>
            public virtual int getInt(String a_ParamName, int defaultValue)
            {
                String val = getString(a_ParamName);
                try
                {
                    if (val != null)
                    {
                        // Int32.Parse throws OverflowException for digits beyond the int range.
                        // Only FormatException is caught here, so such a value reaches the caller.
                        return Int32.Parse(val);
                    }
                    return defaultValue;
                }
                catch (System.FormatException e)
                {
                    // Logged with the service tag whatever the DEBUG setting, and then the method
                    // falls through to defaultValue.
                    Log.e(Context.LOG_TAG_SRV, TAG, e);
                }

                return defaultValue;
            }

            /// <summary>
            /// A missing parameter, or text that is not an integer, returns defaultValue.
            /// </summary>
            public virtual Int64 getLong(String a_ParamName, Int64 defaultValue)
            {
                String val = getString(a_ParamName);
                try
                {
                    // Follows the same rules as getInt, over the Int64 range; OverflowException is
                    // likewise not caught.
                    return val != null ? Int64.Parse(val) : defaultValue;
                }
                catch (System.FormatException e)
                {
                    Log.e(Context.LOG_TAG_SRV, TAG, e);
                }

                return defaultValue;
            }

            public virtual bool getBoolean(String a_ParamName, bool defaultValue)
            {
                String val = getString(a_ParamName);
                if (val == null)
                {
                    return defaultValue;
                }
                // Boolean.Parse accepts "true" or "false" in any case, with surrounding white
                // space. Other text, such as "1" or "yes", throws FormatException, which is not
                // caught here, unlike in getInt and getLong.
                return Boolean.Parse(val);
            }
        }
        /// <summary>
        /// Record for one &lt;service&gt; element: its identifying attributes, the enable and
        /// autoStart flags, whether it provides a database and at which version, and its own
        /// parameters.
        /// </summary>
        public class TServiceComponentClass
        {
            public String _name;
            public String _class;
            public String _assembly;
            public String _alias;
            public bool _enable;
            public bool _autoStart;
            public bool _database;
            public int _databaseVersion;
            public TServiceParameters _parameters;

            public TServiceComponentClass()
            {
                _parameters = new TServiceParameters();
            }
        }

        /// <summary>
        /// Database provider entry. These are built both from enabled services marked as
        /// database-provider and from standalone &lt;database-provider&gt; elements.
        /// </summary>
        public class TDatabaseComponentClass
        {
            public String _class;
            public String _alias;
            public int _version;

            public TDatabaseComponentClass(String a_Class, String a_Alias, int a_Version)
            {
                _class = a_Class;
                _alias = a_Alias;
                _version = a_Version;
            }
        }
        private const String TAG = "ServiceParserConfig - ";

        protected internal const int TAG_UNKNOWN = 0;

        protected internal const int TAG_SERVICE = 1;

        protected internal const int TAG_PARAMETERS = 2;


        public const int END_DOCUMENT = 1;

        public const int START_DOCUMENT = 2;

        public const int START_TAG = 3;

        public const int END_TAG = 4;

        public const int TEXT = 5;

        /// <summary>
        /// Parse state carried between startElement and endElement. A second &lt;service&gt; start
        /// before the first ends would replace the record being built.
        /// </summary>
        protected internal int _currentTag;

        protected internal TServiceComponentClass _currentServiceComponent;

        protected internal List<TServiceComponentClass> _services;

        /// <summary>
        /// Filled from enabled services that provide a database, and exposed as DatabaseComponents.
        /// </summary>
        protected internal List<TDatabaseComponentClass> _databasesList;

        /// <summary>
        /// Filled from standalone &lt;database-provider&gt; elements, and exposed as Databases.
        /// </summary>
        protected internal List<TDatabaseComponentClass> _databases;

        protected internal String _databaseName;

        /// <summary>
        /// Hold the &lt;parameters&gt; group being built and scratch values from the current
        /// element; the group fields are reset when the group ends.
        /// </summary>
        internal IDictionary parameters;
        internal System.String parametersName;
        internal System.String paramName;
        internal System.String name;
        internal IDictionary values;
        internal System.String attributeValue;

        public abstract void loadAndParse(Object a_Ressources);

        public virtual List<TServiceComponentClass> ServiceComponents
        {
            get { return _services; }
        }


        public virtual List<TDatabaseComponentClass> DatabaseComponents
        {
            get { return _databasesList; }
        }


        public virtual List<TDatabaseComponentClass> Databases
        {
            get { return _databases; }
        }


        public virtual String DatabaseName
        {
            get { return _databaseName; }

        }

        public ServiceParserConfig()
        {
            _services = new List<TServiceComponentClass>();
            _databasesList = new List<TDatabaseComponentClass>();
            _databases = new List<TDatabaseComponentClass>();
        }

        public virtual void startElement(String a_Name, IDictionary a_Attributes)
        {

            // Tag names are matched case-insensitively by upper-casing both sides, so <Service>
            // and <SERVICE> behave alike.
            if (a_Name.ToUpper().Equals("service".ToUpper()))
            {
                _currentTag = TAG_SERVICE;
                _currentServiceComponent = new TServiceComponentClass();
                // enable and autoStart default to true, and only an attribute equal to "false" in
                // any case turns them off; "no" or "0" leaves them on. database-provider works the
                // other way: only "true" turns it on.
                _currentServiceComponent._enable = true;
                _currentServiceComponent._autoStart = true;

                if (a_Attributes.Contains("name"))
                    _currentServiceComponent._name = (String)a_Attributes["name"];
                if (a_Attributes.Contains("class"))
                    _currentServiceComponent._class = (String)a_Attributes["class"];
                if (a_Attributes.Contains("assembly"))
                    _currentServiceComponent._assembly = (String)a_Attributes["assembly"];
                if (a_Attributes.Contains("alias"))
                    _currentServiceComponent._alias = (String)a_Attributes["alias"];
                if (a_Attributes.Contains("enable"))
                {
                    attributeValue = (String)a_Attributes["enable"];
                    if (attributeValue != null && "false".ToUpper().Equals(attributeValue.ToUpper()))
                        _currentServiceComponent._enable = false;
                    else
                        _currentServiceComponent._enable = true;
                }
                if (a_Attributes.Contains("auto-start"))
                {
                    attributeValue = (String)a_Attributes["auto-start"];
                    if (attributeValue != null && "false".ToUpper().Equals(attributeValue.ToUpper()))
                        _currentServiceComponent._autoStart = false;
                    else
                        _currentServiceComponent._autoStart = true;
                }
                if (a_Attributes.Contains("database-provider"))
                {
                    attributeValue = (String)a_Attributes["database-provider"];
                    if (attributeValue != null && "true".ToUpper().Equals(attributeValue.ToUpper()))
                        _currentServiceComponent._database = true;
                    else
                        _currentServiceComponent._database = false;
                }
                if (a_Attributes.Contains("database-version"))
                {
                    // Int32.Parse throws on empty or non-numeric text, and nothing in this class
                    // or in loadAndParse catches it, so the exception leaves the parse.
                    _currentServiceComponent._databaseVersion = Int32.Parse((String)a_Attributes["database-version"]);
                }

                // Get Database Component
                if (_currentServiceComponent._enable)
                {
                    // Provider records are taken at the start tag from attributes alone. A
                    // disabled service, or one with no class, adds nothing. Example: <service
                    // class="A.B" database-provider="true" database-version="2"/> adds class A.B
                    // with a null alias and version 2.
                    if (_currentServiceComponent._database && _currentServiceComponent._class != null && !_currentServiceComponent._class.Equals(""))
                    {
                        _databasesList.Add(new TDatabaseComponentClass(_currentServiceComponent._class, _currentServiceComponent._alias, _currentServiceComponent._databaseVersion));
                    }
                }
            }
            else if (a_Name.ToUpper().Equals("parameters".ToUpper()))
            {
                _currentTag = TAG_PARAMETERS;

                parametersName = null;
                // A fresh dictionary, so parameters found before </parameters> go into this group
                // rather than into the service's own map.
                parameters = new Dictionary<String, Dictionary<String, String>>();
                if (a_Attributes.Contains("name"))
                {
                    paramName = "name";
                    parametersName = (String)a_Attributes["name"];
                }
            }
            else if (a_Name.ToUpper().Equals("database-provider".ToUpper()))
            {
                String cl = null;
                String al = null;
                // The version stays 0 when its attribute is absent. An entry is kept only when
                // class is non-empty, whatever alias and version hold.
                int vs = 0;

                if (a_Attributes.Contains("class"))
                {
                    paramName = "class";
                    cl = (String)a_Attributes["class"];
                }

                if (a_Attributes.Contains("alias"))
                {
                    paramName = "alias";
                    al = (String)a_Attributes["alias"];
                }

                if (a_Attributes.Contains("version"))
                {
                    paramName = "version";
                    vs = Int32.Parse((String)a_Attributes["version"]);
                }

                if (cl != null && !cl.Equals(""))
                {
                    _databases.Add(new TDatabaseComponentClass(cl, al, vs));
                }
            }
            else if (a_Name.ToUpper().Equals("database".ToUpper()))
            {
                if (a_Attributes.Contains("name"))
                {
                    paramName = "name";
                    // A later <database> element overwrites a name set by an earlier one.
                    _databaseName = (String)a_Attributes["name"];
                }
            }

            if (a_Attributes.Count > 0 && a_Name.ToUpper().Equals("parameter".ToUpper()))
            {
                // A parameter outside a service or group is dropped, for example one after a
                // service has ended and set the tag back to TAG_UNKNOWN.
                if (_currentTag == TAG_SERVICE || _currentTag == TAG_PARAMETERS)
                {
                    name = (String)a_Attributes["name"];
                    if (name != null)
                    {
                        if (_currentTag == TAG_SERVICE)
                        {
                            // The whole attribute dictionary is stored under the name, so a
                            // repeated name replaces the earlier entry rather than throwing.
                            _currentServiceComponent._parameters._parameters[name] = a_Attributes;
                        }
                        else
                        {
                            parameters[name] = a_Attributes;
                        }
                    }
                }
            }
        }

        public virtual void endElement(String a_Name)
        {
            if (a_Name.ToUpper().Equals("service".ToUpper()))
            {
                // Every service is added, including those with enable set to false, so readers of
                // ServiceComponents must check _enable themselves.
                _services.Add(_currentServiceComponent);
                _currentTag = TAG_UNKNOWN;
                _currentServiceComponent = null;
                return;
            }
            else if (a_Name.ToUpper().Equals("parameters".ToUpper()))
            {
                // Going back to TAG_SERVICE assumes the group sat inside a service, so later
                // parameters go to that service again.
                _currentTag = TAG_SERVICE;
                if (parametersName != null && parametersName.Length > 0 && parameters != null && parameters.Count > 0)
                {
                    _currentServiceComponent._parameters._parametersList[parametersName] = parameters;
                }
                parametersName = null;
                parameters = null;
            }
        }

        public virtual void dataElement(String a_Data) { }
    }

    public class DeviceServiceParserConfig : ServiceParserConfig
    {

        // load and parse XML that gives informations about the sevices
        public override void loadAndParse(Object a_RessourceName)
        {
            // A null or empty name returns with nothing parsed, which leaves ServiceComponents
            // empty.
            if (TextUtils.isEmpty((String)a_RessourceName))
            {
                return;
            }

            // The settings attach an XmlXapResolver, so the name is resolved against the
            // application package.
            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create((String)a_RessourceName, new System.Xml.XmlReaderSettings { XmlResolver = new System.Xml.XmlXapResolver() }))
            {
                // bIsService controls forwarding. Elements before <services> or after </services>
                // are ignored, and the <services> element itself never reaches startElement.
                bool bIsService = false;
                String name = null;

                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case System.Xml.XmlNodeType.Element: /* Start Tag */
                            // This match is case-sensitive, unlike the matching in startElement,
                            // so only a lowercase <services> opens the section.
                            if (String.Compare(reader.Name, "services") == 0)
                            {
                                bIsService = true;
                            }
                            else if (bIsService)
                            {
                                Dictionary<String, String> attrs = new Dictionary<string, string>();
                                name = reader.Name;
                                // Read before the attribute loop, because MoveToAttribute makes an
                                // attribute the current node, after which IsEmptyElement no longer
                                // describes the element.
                                bool isEmpty = reader.IsEmptyElement;
                                for (int i = 0; i < reader.AttributeCount; i++)
                                {
                                    reader.MoveToAttribute(i);
                                    // Attributes are copied into a plain dictionary keyed by
                                    // attribute name, which is the IDictionary that startElement
                                    // reads.
                                    attrs.Add(reader.Name, reader.Value);
                                }

                                if (BAppConfig.DEBUG)
                                {
                                    Log.d(Context.LOG_TAG_SRV, "<" + reader.Name + " " + attrs + " >");
                                }

                                startElement(name, attrs);
                                if (isEmpty)
                                {
                                    endElement(name);
                                }
                            }
                            break;
                        // Self-closing elements raise no EndElement; they are closed above right
                        // after startElement.
                        case System.Xml.XmlNodeType.EndElement: /* End Tag */
                            if (String.Compare(reader.Name, "services") == 0)
                            {
                                bIsService = false;
                            }
                            else if (bIsService)
                            {
                                if (BAppConfig.DEBUG)
                                {
                                    Log.d(Context.LOG_TAG_SRV, "</" + reader.Name + ">");
                                }

                                endElement(reader.Name);
                            }
                            break;
                        case System.Xml.XmlNodeType.Attribute: /* Attribute */
                            break;
                        case System.Xml.XmlNodeType.Text: /* Text */
                            break;
                        case System.Xml.XmlNodeType.Document: /* Document */
                            break;
                    }
                }
            }
        }
    }

}
