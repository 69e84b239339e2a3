using System;
using System.Collections.Generic;
using com.tortatra.basis;
using com.tortatra.service;
using System.Collections;

namespace com.tortatra.service
{
    /**
     * <p>
     * Top level interface for the whole ServiceManager...
     */
    public interface IServiceManager
    {
        /// <summary>
        /// Typed as Object so the interface does not depend on a platform context type; callers
        /// have to cast it.
        /// </summary>
        Object getContext();

        /// <summary>
        /// Loads the service configuration list; its element type is not fixed by the interface.
        /// </summary>
        IList loadConfig();

        /**
		 * <p> Starts a new component. </p>
		 * 
		 * @param component	the component to start
		 */
        void startComponent(Object a_Intent, IServiceComponent component);

        /**
		 * <p> Starts a new component. </p>
		 * 
		 * @param a_Component	the component to start
		 */
        void onStartComponent(Object a_Intent, IServiceComponent a_Component);

        /// <summary>
        /// Logging entry points for components, from least to most severe.
        /// </summary>
        void debug(String a_Text);

        void warning(String a_Text);

        void error(String a_Text);

    }
}
