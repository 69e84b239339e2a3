namespace EvvoLor.DataContext
{
    /// <summary>
    /// Migration DataContext Interface
    /// </summary>
    internal interface IMigrationDataContext
    {
         /// <summary>
         /// Takes the target schema version as an int, such as the value of a DatabaseVersionEnum
         /// member.
         /// </summary>
         bool Migrate( int NextSchemaVersion );
    }
}
