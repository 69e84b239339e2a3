// Stands in for the phone's native SQLiteComponent: which rows a query takes, by deleted flag and creator.
namespace SQLiteComponent
{
    public enum MelsanorQuerySelector
    {
        DefaultExcludingDeletedAndConsideringCreatorId,
        DefaultExcludingDeletedAndIgnoringCreatorId,
        DefaultExcludingDeletedAndExcludingCreatorId,
        IncludingDeletedAndIgnoringCreatorId
    }
}
