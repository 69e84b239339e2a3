namespace Nokia.Beamer.Server
{
    /// <summary>
    /// Handles application version status events.
    /// </summary>
    public delegate void ApplicationVersionEventHandler(object sender, ApplicationVersionEventArgs e);
}
