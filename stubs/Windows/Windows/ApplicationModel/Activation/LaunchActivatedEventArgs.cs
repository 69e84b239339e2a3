// Stand-in for the phone's Windows.ApplicationModel.Activation.LaunchActivatedEventArgs (Windows Runtime): how the app was started.
namespace Windows.ApplicationModel.Activation
{
    public sealed class LaunchActivatedEventArgs
    {
        public LaunchActivatedEventArgs(string arguments, string tileId)
        {
            Arguments = arguments;
            TileId = tileId;
        }

        public string Arguments { get; private set; }

        public string TileId { get; private set; }
    }
}
