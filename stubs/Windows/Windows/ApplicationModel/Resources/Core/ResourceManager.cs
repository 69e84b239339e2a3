// Stand-in for the phone's Windows.ApplicationModel.Resources.Core.ResourceManager (Windows Runtime).
namespace Windows.ApplicationModel.Resources.Core
{
    public sealed class ResourceManager
    {
        private static readonly ResourceManager CurrentManager = new ResourceManager();
        private readonly ResourceMap _main = new ResourceMap(null);

        public static ResourceManager Current
        {
            get { return CurrentManager; }
        }

        public ResourceMap MainResourceMap
        {
            get { return _main; }
        }
    }
}
