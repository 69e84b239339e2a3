namespace Drive.Entities
{
    public enum TrafficIncidentSeverity
    {
        None,
        Low,
        Medium,
        High,
        Blocking
    }
}
