// Stands in for the phone's native SQLiteComponent: the tables a count can look at.
namespace SQLiteComponent
{
    public enum MelsanorSQLiteTable
    {
        Objects,
        LastSyncTime
    }
}
