// Stand-in for the phone's Windows.Storage.Pickers.PickerLocationId (Windows Runtime); present so the parts'
// using directive for this namespace resolves.
namespace Windows.Storage.Pickers
{
    public enum PickerLocationId
    {
        DocumentsLibrary = 0,
        ComputerFolder = 1,
        Desktop = 2,
        Downloads = 3,
        HomeGroup = 4,
        MusicLibrary = 5,
        PicturesLibrary = 6,
        VideosLibrary = 7
    }
}
