/*
 * Contract for asking asynchronously whether a given social service should be offered.
 */
using CareUI.ContentProvider.Models;
using System.Threading.Tasks;

namespace CareUI.ContentProvider.Providers.Interfaces
{
    public interface ISocialServiceAvailability
    {
        Task<bool> GetServiceAvailability(SocialService service);
    }
}
