/*
 * ResourceManager instances registered by prefix; strings are read by prefix and name, with or
 * without an explicit culture.
 */
namespace velneNex.Umbrella.Presentation.Localization
{
    using System.Resources;

    public interface ILocalizationResourceRegistry
    {
        void Register(string prefix, ResourceManager manager);

        string GetString(string prefix, string resourceName);

        string GetString(string prefix, string resourceName, CultureInfoDecorator cultureInfo);
    }
}
