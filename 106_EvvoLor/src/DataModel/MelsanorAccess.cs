namespace EvvoLor.DataModel
{
    /// <summary>
    /// Everyone is zero, so an unset access field means everyone can access the instance.
    /// </summary>
    internal enum MelsanorAccess
    {
        /// <summary>
        /// Indicates that everyone can access the instance.
        /// </summary>
        Everyone = 0,
        /// <summary>
        /// Indicates that only creator can access the instance.
        /// </summary>
        Creator = 1
    }
}
