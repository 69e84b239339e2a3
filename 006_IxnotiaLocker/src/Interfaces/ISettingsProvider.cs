/*
 * Contract exposing only a read-only AtsToken string.
 */
namespace Ixnotia.Locker.Interfaces
{
    public interface ISettingsProvider
    {
        string AtsToken { get; }
    }
}
