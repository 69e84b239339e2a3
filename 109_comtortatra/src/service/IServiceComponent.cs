using System;
using System.Collections.Generic;
using com.tortatra.basis;
using System.Data.Linq;

namespace com.tortatra.service
{
    /**
     *<p><b><font face="Verdana" color="#7F9FCF">
     *<u> IServiceComponent </u></font></b></p> 
     *
     * Live cycle:
     * <pre>
     * ServiceComponent instance is built
     *       |
     * IServiceManager.startComponent(IServiceComponent)
     *       |
     *       +-- onCreate()
     *
     *       +-- [ IDatabaseProviderComponent.onCreate() ]
     *       +-- [ IDatabaseProviderComponent.onOpen() ]
     *       +-- [ IDatabaseProviderComponent.onUpgrade() ]
     *
     *       +-- [ onUpgrade() ]
     *
     *       +-- [ onStart() ]
     *
     *       |
     *
     *       +-- Service ready to work
     *       |
     *
     *       +-- [ onUIStateChanged() ]
     *       +-- [ IDatabaseComponent methods calls ]
     *       +-- [ ContentObserver method calls handling ]
     *       |
     *
     *       +-- [ onDestroy() ]
     * </pre>
     *
     * @see IServiceManager
     * @see IDatabaseProviderComponent
     */
    public interface IServiceComponent : IDatabaseProviderComponent
    {
        /// <summary>
        /// False until the service manager has finished starting the component. Calls made before
        /// that may find its databases not yet open.
        /// </summary>
        bool Started{get;}

        /// <summary>
        /// The object this component shares with the others through the dictionary given to
        /// onCreate.
        /// </summary>
        ShareObject ShareObject { get; }

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Return the version of the service associated with this component.
		 * </font></b></p> 
		 * 
		 * @return the version of the service
		 */
        int ServiceVersion { get; }

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Called when the service manager creates this component the first time.
		 * </font></b></p> <p>
		 * 
		 * After onCreate returns, IDatabaseProviderComponent.onCreate() is
		 * invoked, then IDatabaseProviderComponent.onOpen() and, optionally,
		 * IDatabaseProviderComponent.onUpgrade() before the service manager
		 * considers that the service provider is up and running.
		 * </p> 
		 * @param a_ServiceManager	the service manager
		 * @param a_ConfigParams	the service configuration parameters
		 * @param a_ShareObjects	the shared objects
		 */
        void onCreate(IServiceManager a_ServiceManager, ServiceParserConfig.TServiceParameters a_ConfigParams, Dictionary<string, ShareObject> a_ShareObjects);

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Called by the service manager to update this component to a newer service
		 * version.
		 * </font></b></p>
		 * 
		 * @param a_OldVersion	the old version
		 * @param a_NewVersion	the new version
		 */
        void onUpgrade(int a_OldVersion, int a_NewVersion);

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Called when the service manager destroys this component.
		 * </font></b></p> 
		 */
        void onDestroy();

        /**
		 * <p><b><font face="Verdana" color="#7F9FCF">
		 * Called when UI state changed from external.
		 * </font></b></p>
		 * 
		 * @param a_bUiEnabled	True if UI enabled, false if disabled
		 */
        void onUIStateChanged(bool a_bUiEnabled);

        /// <summary>
        /// Runs after the database and service upgrade steps, and only once those steps are done.
        /// The parameter is untyped, so the caller and the component have to agree on what it
        /// holds.
        /// </summary>
        void onStart(Object a_Params);

        /// <summary>
        /// Returns an object that a client can use to talk to the component; the intent and the
        /// result are untyped.
        /// </summary>
        Object onBind(Object a_Intent);
    }
}
