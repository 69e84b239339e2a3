// Stands in for the phone's Microsoft.Phone.Scheduler.RecurrenceInterval (Microsoft.Phone.dll).
namespace Microsoft.Phone.Scheduler
{
    public enum RecurrenceInterval
    {
        None = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 3,
        EndOfMonth = 4,
        Yearly = 5
    }
}
