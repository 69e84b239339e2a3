using Microsoft.Phone.Info;

namespace RcseObaEngineWrapper
{
    /// <summary>
    /// CRcseEngine class for RCS-e engine interface
    /// </summary>
    /// <remarks>
    /// Used to communicate with the RCS-e manager.
    /// </remarks>
    internal class CRcseEngineNative
    {
        /// <summary>
        /// Has no members; constructing it does nothing.
        /// </summary>
        public CRcseEngineNative()
        {

        }
    }
}
