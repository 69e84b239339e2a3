/*
 * Resolves resource strings by id, optionally with a view and a scope.
 */
namespace velneNex.Umbrella.Presentation.Light.Resources
{
    using System.Resources;
    using velneNex.Umbrella.Presentation.Localization;

    public interface IResourcesService
    {
        string Get(string id);

        /// <summary>
        /// Get(id) binds to the one-argument overload, since C# prefers a candidate needing no
        /// default arguments.
        /// </summary>
        string Get(string id, IView view = null, string scope = null);
    }
}
