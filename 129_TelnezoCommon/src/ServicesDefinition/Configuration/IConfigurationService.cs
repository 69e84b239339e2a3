/*
 * Contract that holds the current configuration and the user capabilities, with an async
 * Initialize and a flag that reports whether initialization has happened.
 */
using System.Threading.Tasks;
using Telnezo.Common.Model;

namespace Telnezo.Common.ServicesDefinition.Configuration
{
    public interface IConfigurationService
    {
        ConfigurationModel CurrentConfiguration { get; set; }

        UserCapabilitiesModel UserCapabilities { get; set; }

        bool IsInitialized { get; }

        Task Initialize();
    }
}
