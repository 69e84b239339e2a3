namespace Nokia.Beamer.Server
{
    /// <summary>
    /// Handles error events carrying an <see cref="ErrorEventArgs"/>.
    /// </summary>
    public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);
}
