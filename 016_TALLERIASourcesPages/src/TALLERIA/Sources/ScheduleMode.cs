namespace TALLERIA.Sources
{
    /// <summary>
    /// The backup schedule ("backupmode"): FETCH is the daily backup that Settings shows as on (6).
    /// </summary>
    public enum ScheduleMode
    {
        FETCH = 6
    }
}
