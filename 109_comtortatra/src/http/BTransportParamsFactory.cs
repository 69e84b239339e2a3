/*
 * Returns transport parameters: a non-empty class name is instantiated dynamically and cast,
 * otherwise a default BBasicTransportParams.
 */
using System.Threading;

namespace com.tortatra.http
{
    public class BTransportParamsFactory
    {
        private const string TAG = "BTransportParamsFactory - ";

        public static BBasicTransportParams create(string aClassName, string aAssembly, SynchronizationContext aContext)
        {
            if (aClassName != null && aClassName.Length > 0)
            {
                // The cast throws if the created object is not a BBasicTransportParams.
                return (BBasicTransportParams)com.tortatra.utils.ClassInstanciation.instanciateClass(aClassName, aAssembly, aContext);
            }
            else
            {
                //by default
                return new BBasicTransportParams();
            }
        }

        /// <summary>
        /// Always takes the default branch.
        /// </summary>
        public static BBasicTransportParams create()
        {
            return create(null, null, null);
        }
    }
}
