namespace com.tortatra.sync.ViewModel
{
    /// <summary>
    /// The sync screen's view model that a Context holds (Context.ViewModel); no caller reads any
    /// member of it.
    /// </summary>
    public class SyncViewModel
    {
    }
}
