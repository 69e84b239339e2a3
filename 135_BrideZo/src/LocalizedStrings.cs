/*
 * Every LocalizedStrings instance returns the same static AppResources object through
 * LocalizedResources.
 */
using BrideZo.Resources;

namespace BrideZo
{
  public class LocalizedStrings
  {
    private static AppResources _localizedResources = new AppResources();

    public AppResources LocalizedResources { get { return _localizedResources; } }
  }
}
