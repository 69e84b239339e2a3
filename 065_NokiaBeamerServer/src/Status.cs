namespace Nokia.Beamer.Server
{
    /// <summary>
    /// The application version's status as the server reports it.
    /// </summary>
    public enum Status
    {
        OK,
        UPDATE,
        EXPIRED
    }
}
