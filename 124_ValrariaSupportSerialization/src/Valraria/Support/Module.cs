using velneNex.Umbrella.Patterns.IoC;

// ReSharper disable once CheckNamespace
namespace Valraria.Support
{
    /// <summary>Module.</summary>
    public class Module
    {
        /// <summary>Initializes the specified container.</summary>
        /// <param name="container">The container.</param>
        public static void Initialize(Container container)
        {
            // Serialization is the only sub-module registered here, so its registrations take
            // effect when this runs.
            Serialization.Module.Initialize(container);
        }
    }
}
