using System.IO;
using Nokia.NMAA;
using Windows.Storage;

namespace Drive.Services
{
    /// <summary>
    /// Makes the engine's objects the app uses: its runtime, the voice list, and the commute engine
    /// (kept in the app's local folder, MyRoute).
    /// </summary>
    public class NmaaFactory
    {
        private IMyRoute myRoute;

        public IRuntime CreateRuntime()
        {
            return new Runtime();
        }

        public IVoiceList CreateVoiceList()
        {
            return new VoiceList();
        }

        public IMyRoute GetMyRoute()
        {
            if (myRoute == null)
            {
                myRoute = MyRoute.Instance();
                myRoute.Initialize(Path.Combine(ApplicationData.Current.LocalFolder.Path, "MyRoute"));
            }
            return myRoute;
        }
    }
}
