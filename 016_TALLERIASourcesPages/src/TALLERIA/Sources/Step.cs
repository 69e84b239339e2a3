namespace TALLERIA.Sources
{
    /// <summary>
    /// What the splash page is doing when the subscription check answers.
    /// </summary>
    public enum Step
    {
        NO_OP,
        FIRST_USE,
        MIGRATION
    }
}
