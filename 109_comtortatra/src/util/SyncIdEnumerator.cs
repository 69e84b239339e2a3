using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.tortatra.sync.client.engine.engineclient;

namespace com.tortatra.util
{
    /// <summary>
    /// An enumerator of sync ids.
    /// </summary>
    public interface SyncIdEnumerator : IEnumerator
    {
        /// <summary>
        /// Test if still element avalaible in the enumerator
        /// </summary>
        /// <returns>True if there is some element, false if not</returns>
        Boolean hasMoreElements();

        /// <summary>
        /// Return the next enumerator element
        /// </summary>
        /// <returns>the next syncId from the id array, or null if there is no element.</returns>
        TSyncId nextElement();
    }
}
