/*
 * Exposes one shared static AppResources instance through an instance property, so every
 * LocalizedStrings object returns the same resources.
 */
using Windows.Storage;
using RcseObaEngineWrapper;

namespace RcseHub.Localization
{
  public class LocalizedStrings
  {
    public LocalizedStrings()
    {
    }

    private static AppResources localizedResources = new AppResources();

    public AppResources LocalizedResources { get { return localizedResources; } }
  }
}
