// Stand-in for the phone's Windows.Storage.Pickers.Provider.AddFileResult (Windows Runtime); present so the
// parts' using directive for this namespace resolves.
namespace Windows.Storage.Pickers.Provider
{
    public enum AddFileResult
    {
        Added = 0,
        AlreadyAdded = 1,
        NotAllowed = 2,
        Unavailable = 3
    }
}
