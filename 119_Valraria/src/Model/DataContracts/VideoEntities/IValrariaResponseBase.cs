/*
 * Common members for API responses: generation time, an error object and a status string.
 */
namespace Valraria.Model.DataContracts.VideoEntities
{
    public interface IValrariaResponseBase
    {

        string GeneratedTime { get; set; }
        Error ChunksError { get; set; }
        string Status { get; set; }
    }
}
