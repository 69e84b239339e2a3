namespace Ixnotia.Locker.WP8.Common
{
    /// <summary>
    /// 	Represents different types of agent
    /// </summary>
    public enum AgentTypes
    {
        /// <summary>
        /// Explicit values start at 1, so a zero value is not a valid agent type.
        /// </summary>
        Periodic = 1,
        ResourceIntensive = 2,
        App = 3,
    }
}
