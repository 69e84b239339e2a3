using System.Collections.Generic;

namespace com.tortatra.service.sync
{
    /// <summary>
    /// Data communication between observers
    /// </summary>
    public class ObserverMessage
    {

        /// <summary>
        /// object data
        /// </summary>
        public Dictionary<string, object> data;

        /// <summary>
        /// Constructor
        /// </summary>
        public ObserverMessage()
        {
            // data is a public field that starts empty. Any holder may replace it or set it to
            // null, so readers should not assume it is present.
            data = new Dictionary<string, object>();
        }
    }
}
