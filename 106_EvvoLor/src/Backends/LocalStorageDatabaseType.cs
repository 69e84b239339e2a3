namespace EvvoLor.Backends {
    /// <summary>
    /// Local Storage database type. Clients using the Shared database type share the database; clients using the Private database type use a private database.
    /// </summary>
    public enum LocalStorageDatabaseType {
        /// <summary>
        /// Shared is the first member, so it is the default value of this enum.
        /// </summary>
        Shared,
        Private,
        CompileTime
    }
}
