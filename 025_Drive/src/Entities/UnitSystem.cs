namespace Drive.Entities
{
    public enum UnitSystem
    {
        Metric,
        ImperialUK,
        ImperialUS
    }
}
