using System;
namespace com.tortatra.sync.client.dao
{
	/// <summary>
	/// Singleton in charge on building concrete Journal Manager
	/// </summary>
    /// Construit un Journal file systeme
	public class BPersistenceManagerFactory
	{
        /// <summary>
        /// Each call builds a new file-based persistence manager; no instance is shared between
        /// calls.
        /// </summary>
        public static com.tortatra.sync.client.engine.engineclient.IPersistenceManager createInstance(System.Object a_Parameter)
        {
            return new com.tortatra.sync.client.dao.@file.BPersistenceManager(a_Parameter);
        }
	}
}
