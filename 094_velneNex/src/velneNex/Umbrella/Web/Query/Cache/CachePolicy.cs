namespace velneNex.Umbrella.Web.Query.Cache
{
	/// <summary>
	/// Stored as a byte; Inherit is 0, so a default value defers to the parent policy.
	/// </summary>
	public enum CachePolicy : byte
	{
		/// <summary>
		///   Use the parent policy
		/// </summary>
		Inherit = 0,

		/// <summary>
		///   Do not use the cache
		/// </summary>
		NoCache,

		/// <summary>
		///   Only use the cache, never try to query remote
		/// </summary>
		CacheOnly,

		/// <summary>
		///   Try to get from the local cache, even it's invalid or null, then query the remote service and update the cache
		/// </summary>
		CacheAndRefresh,

		/// <summary>
		///   Try to get an valid value from the local cache, query the remote service only if this failed, then update the
		///   cached value
		/// </summary>
		CacheThenRefresh,

		/// <summary>
		///   Always query the remote service, discard all local data
		/// </summary>
		Discard,

		/// <summary>
		///   NoCache under the name that the async value presenter reads
		/// </summary>
		NetworkOnly = NoCache
	}
}
