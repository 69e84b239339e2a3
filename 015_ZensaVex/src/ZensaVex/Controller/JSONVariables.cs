namespace ZensaVex.Controller
{
    /// <summary>
    /// Fixed values of the operator's services.
    /// </summary>
    internal static class JSONVariables
    {
        /// <summary>Seconds the number check may take.</summary>
        internal const int MDNTimeOut = 30;
    }
}
