/*
 * Supplies default behaviour for service components: version 5000, always reported as started, no
 * share object, no database components, and empty lifecycle hooks, with only onUpgrade and
 * onDestroy left for subclasses to write. The onCreate overload that takes parsed service
 * parameters reduces each parameter to its "value" string and passes the result to the
 * string-dictionary onCreate. A subclass can therefore override just the string-dictionary
 * onCreate and receive parameters from either entry point.
 */
using System.Collections;
using System.Collections.Generic;

namespace com.tortatra.service
{
    public abstract class BAbstractServiceComponent : IServiceComponent, IDatabaseProviderComponent
    {
        protected internal const int DEFAULT_SERVICE_VERSION = 5000;
        public virtual int ServiceVersion
        {
            get
            {
                return DEFAULT_SERVICE_VERSION;
            }
        }

        public virtual bool Started
        {
            get
            {
                return true;
            }
        }

        public virtual ShareObject ShareObject
        {
            get
            {
                return null;
            }
        }

        public virtual IList DatabaseComponents
        {
            get
            {
                return null;
            }
        }

        public virtual void onCreate(IServiceManager a_ServiceManager, Dictionary<string, string> a_ConfigParams, Dictionary<string, ShareObject> a_ShareObjects)
        {
        }

        /// <summary>
        /// Builds a name-to-value map from the parsed configuration and hands it on. When
        /// a_ConfigParams is null, the other overload receives null rather than an empty
        /// dictionary.
        /// </summary>
        public virtual void onCreate(IServiceManager a_ServiceManager, ServiceParserConfig.TServiceParameters a_ConfigParams, Dictionary<string, ShareObject> a_ShareObjects)
        {
            Dictionary<string, string> confParam = null;
            if (a_ConfigParams != null)
            {
                // The capacity is the number of parameters, but entries without a usable value are
                // dropped, so the map can end up smaller.
                confParam = new Dictionary<string, string>(a_ConfigParams._parameters.Count);
                foreach (string key in a_ConfigParams._parameters.Keys)
                {
                    // Each parameter is stored as its own attribute dictionary. A null entry
                    // passes through the cast and is then skipped by the check below.
                    Dictionary<string, string> param = (Dictionary<string, string>)a_ConfigParams._parameters[key];
                    // A parameter dictionary with no "value" key is skipped.
                    string value;
                    if (param != null && param.TryGetValue("value", out value) && value != null)
                    {
                        // For example, a parameter "port" whose dictionary holds value "8080" ends
                        // up as confParam["port"] = "8080". Any other attributes of that parameter
                        // are not carried over.
                        confParam[key] = value;
                    }
                }
            }
            onCreate(a_ServiceManager, confParam, a_ShareObjects);
        }

        public abstract void onUpgrade(int a_OldVersion, int a_NewVersion);

        public virtual void onStart(object a_BundleParams)
        {
        }

        public abstract void onDestroy();

        public virtual object onBind(object a_Intent)
        {
            return null;
        }

        public virtual void onUIStateChanged(bool a_bUiEnabled)
        {
        }
    }
}
