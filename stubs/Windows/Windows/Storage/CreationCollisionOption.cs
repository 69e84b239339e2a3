// Stand-in for the phone's Windows.Storage.CreationCollisionOption (Windows Runtime).
namespace Windows.Storage
{
    public enum CreationCollisionOption
    {
        GenerateUniqueName = 0,
        ReplaceExisting = 1,
        FailIfExists = 2,
        OpenIfExists = 3,
    }
}
