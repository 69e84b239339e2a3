using System;
using System.Collections.Generic;
using PreferenceManager = com.tortatra.service.impl.PreferenceManager;
using SyncCoreServices = com.tortatra.service.sync.SyncCoreServices;
using ClassInstanciation = com.tortatra.utils.ClassInstanciation;
using Intent = com.tortatra.basis.Intent;
using Context = com.tortatra.basis.Context;
using Log = com.tortatra.basis.Log;


using IPreferenceManager = com.tortatra.tools.IPreferenceManager;
using System.Threading;
using com.tortatra.sync.client.engine.engineclient;
using com.tortatra.sync.client.dao;


namespace com.tortatra.service
{
    /// <summary>
    /// Javadoc for class :  < Factory class allowing to instanciate new Service Components.
    /// </summary>
    public class ServiceFactory
    {
        private IServiceManager _ServiceManager;
        private Dictionary<string, IServiceComponent> _ServiceComponents;

        /// <summary>
        /// Javadoc for method :  < Constructor taking the Service Manager as parameter.
        /// </summary>
        /// <param name="a_ServiceManager"> </param>
        public ServiceFactory(IServiceManager a_ServiceManager)
        {
            _ServiceManager = a_ServiceManager;
            _ServiceComponents = new Dictionary<string,IServiceComponent>();
        }


        /// <summary>
        /// Javadoc for method :  < Instanciate new service components.
        /// </summary>
        /// <param name="a_Context"> </param>
        /// <returns> Result of instanciation </returns>
        public virtual bool open(com.tortatra.basis.Context a_Context)
        {
            // A result that is not a List of component classes becomes null, and open then returns
            // false.
            var l_ServiceComponentInstances = _ServiceManager.loadConfig() as List<ServiceParserConfig.TServiceComponentClass>;
            Dictionary<string, ShareObject> l_ShareObjects = new Dictionary<string,ShareObject>();
            com.tortatra.service.ShareObject f_ShareObject;

            // Get registered service version from shared prefs
            int oldVersion = PreferenceManager.getInt(a_Context, "coreservice", "versionCode", - 1);
            
            List<ServiceParserConfig.TServiceComponentClass> l_ServiceComponents = l_ServiceComponentInstances;
            if (l_ServiceComponentInstances != null && l_ServiceComponentInstances.Count > 0)
            {

                for (int i = 0; i < l_ServiceComponents.Count; i++)
                {
                    ServiceParserConfig.TServiceComponentClass l_CurrentServiceComponent = l_ServiceComponents[i];
                    _ServiceManager.debug("newComponent - onCreate, name = " + l_CurrentServiceComponent._name + ", enable = " + l_CurrentServiceComponent._enable + ", class = " + l_CurrentServiceComponent._class + ", autostart = " + l_CurrentServiceComponent._autoStart + ", parameters = " + l_CurrentServiceComponent._parameters);
                    if (!l_CurrentServiceComponent._enable)
                    {
                        _ServiceManager.debug("component disable, name = " + l_CurrentServiceComponent._name);
                        // Disabled components are neither created nor registered, so getComponent
                        // and startComponent report them as not found.
                        continue;
                    }

                    IServiceComponent l_ComponentToStart = newServiceComponent(l_CurrentServiceComponent._class, l_CurrentServiceComponent._assembly);

                    if (l_ComponentToStart != null)
                    {
                        int l_ComponentVersion;
                        // Versions are stored under the alias when given, else the class name,
                        // while the component is registered under _name.
                        string l_ServiceName = l_CurrentServiceComponent._alias != null ? l_CurrentServiceComponent._alias : l_CurrentServiceComponent._class;

                        // Get registered service version from config
                        l_ComponentVersion = PreferenceManager.getInt(a_Context, IPreferenceManager.PREFS_SRV_NAME, l_ServiceName, - 1);
                        // A component with no stored version inherits the global one, so a first
                        // install with neither sees -1 and is upgraded from -1.
                        if (l_ComponentVersion == - 1)
                        {
                            l_ComponentVersion = oldVersion;
                        }

                        // Update to last version of service component
                        int l_componentVersion = l_ComponentToStart.ServiceVersion;
                        // onCreate receives the share objects of components created earlier in the
                        // list, so a component can only see those configured before it.
                        l_ComponentToStart.onCreate(_ServiceManager, l_CurrentServiceComponent._parameters, l_ShareObjects);


                        // Perform service updating
                        if (l_ComponentVersion != l_componentVersion)
                        {
                            // onUpgrade runs after onCreate, so the component already has its
                            // context and registrations while migrating.
                            l_ComponentToStart.onUpgrade(l_ComponentVersion, l_componentVersion);
                        }

                        // Start the service
                        if (l_CurrentServiceComponent._autoStart)
                        {
                            l_ComponentToStart.onStart(null);
                        }

                        // Store the shared object if one is present
                        f_ShareObject = l_ComponentToStart.ShareObject;
                        // The share object is read after onCreate and onStart, since components
                        // such as the preference manager create it in onCreate.
                        if (f_ShareObject != null && f_ShareObject.Name != null && f_ShareObject.getShareObject() != null)
                        {
                            l_ShareObjects[f_ShareObject.Name] = f_ShareObject;


                        }
                        // A later entry with the same name replaces the earlier one, which is then
                        // never destroyed by close.
                        _ServiceComponents[l_CurrentServiceComponent._name] = l_ComponentToStart;

                        // Update registered version for service
                        if (l_ComponentVersion != l_componentVersion)
                        {
                            // Stored only after create, upgrade and start, so a throw in any of
                            // them leaves the old version and the upgrade repeats on the next
                            // open.
                            PreferenceManager.setInt(a_Context, IPreferenceManager.PREFS_SRV_NAME, l_ServiceName, l_componentVersion);
                        }
                    }
                    else
                    {
                        _ServiceManager.error("newComponent - impossible to create component be sure that a default constructor exist in " + l_CurrentServiceComponent._name);
                    }
                }
                // Returns true even when every component was disabled or failed to instantiate.
                return true;
            }

            return false;
        }

        public virtual void close()
        {

            if (_ServiceComponents != null)
            {
                foreach (com.tortatra.service.IServiceComponent cur in _ServiceComponents.Values)
                {
                    // Each component is destroyed before the map is cleared, so a later close
                    // finds nothing to destroy.
                    cur.onDestroy();
                }
                _ServiceComponents.Clear();
            }


        }

        /// <summary> Instanciate a Service Component using reflection, allowing lazy load of service classes.</summary>
        /// <param name="a_Class"> The string representation of class name.
        /// </param>
        /// <param name="a_Assembly"> The assembly holding the class.
        /// </param>
        /// <returns> the component interface if instantiation worked, else null.
        /// </returns>
        private IServiceComponent newServiceComponent(System.String a_Class, String a_Assembly)
        {

           // The current synchronization context is handed to the instantiated class; a null
           // result means creation failed and open logs it.
           return (IServiceComponent)ClassInstanciation.instanciateClass(a_Class, a_Assembly, SynchronizationContext.Current);
           

        }
        /// <summary>
        /// Order the start of a service with Alias name then with classname
        /// </summary>
        /// <param name="a_Intent"></param>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public virtual bool startComponent(System.Object a_Intent, System.String serviceName)
        {
            
            _ServiceManager.debug("start component serviceName " + serviceName);
            // Components are looked up only by their configured _name, not by alias or class name.
            if (serviceName == null)
            {
                return false;
            }
            IServiceComponent comp = null;

            _ServiceComponents.TryGetValue(serviceName, out comp);

            if (comp == null)
            {
                _ServiceManager.error("start component serviceName not found" + serviceName);
                return false;
            }
            // A component that reports itself started is not started again and false is returned.
            if (!comp.Started)
            {
                _ServiceManager.debug("start component " + comp.GetType().FullName);
                // This method will called startComponent just after onCreate and onUpgrade if needed
                _ServiceManager.startComponent(a_Intent, comp);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Order the start of all inactive services 
        /// </summary>
        /// <param name="a_Intent"> </param>
        public virtual void startAllComponent(System.Object a_Intent)
        {

            foreach (IServiceComponent comp in _ServiceComponents.Values)
            {
                if (!comp.Started)
                {

                    _ServiceManager.debug("start component " + comp.GetType().FullName);
                    // This method will called startComponent just after onCreate and onUpgrade if needed
                    _ServiceManager.startComponent(null, comp);
                }
            }


        }

        /// <summary>
        /// Get the desired interface.
        /// </summary>
        /// <param name="a_Intent"> </param>
        /// <returns> </returns>
        public virtual Object onBind(System.Object a_Intent, String a_ServiceName)
        {
            if (_ServiceComponents != null)
            {
                this._ServiceManager.debug("onBind component serviceName " + a_ServiceName);
                if (a_ServiceName == null)
                {

                    // With no name, the first component in dictionary order that returns a
                    // non-null binding wins.
                    foreach (IServiceComponent comp in _ServiceComponents.Values)
                    {
                        object o = comp.onBind(a_Intent);
                        if (o != null)
                        {
                            this._ServiceManager.debug("onBind with component " + comp.GetType().FullName);
                            return o;
                        }
                    }
                    return null;
                }
                IServiceComponent comp1 = null;
                _ServiceComponents.TryGetValue(a_ServiceName, out comp1);
                if (comp1 == null)
                {
                    this._ServiceManager.error("onBind component serviceName not found" + a_ServiceName);
                    return null;
                }
                // A named component is started before binding so it is ready for its caller.
                if (!comp1.Started)
                {
                    this._ServiceManager.debug("start component " + comp1.GetType().FullName);
                    this._ServiceManager.onStartComponent(a_Intent, comp1);
                }
                return comp1.onBind(a_Intent);
            }
            return null;
        }

        /// <summary>
        /// Order to componants the state of the UI
        /// </summary>
        /// <param name="a_bUiEnabled"> </param>
        public virtual void onUIStateChanged(bool a_bUiEnabled)
        {
            if (_ServiceComponents != null)
            {
                foreach (IServiceComponent comp in _ServiceComponents.Values)
                {
                    comp.onUIStateChanged(a_bUiEnabled);
                }
            }
        }

        /// <summary>
        /// Javadoc for method :  Get a component given its real name or its alias name.
        /// </summary>
        /// <param name="serviceName"> The service name </param>
        /// <returns> Returns the registered component or null if no component found </returns>
        public virtual IServiceComponent getComponent(String serviceName)
        {
            _ServiceManager.debug("get component serviceName " + serviceName);
            if (serviceName == null)
            {
                return null;
            }
            IServiceComponent comp = null;

            // Returns null for an unknown name after logging an error.
            _ServiceComponents.TryGetValue(serviceName, out comp);

            if (comp == null)
            {
                _ServiceManager.error("get component serviceName not found" + serviceName);
            }
            return comp;
        }

       

    }
}
