/*
 * Contract for launching a URI or a mail composer, and for sharing a movie's URL.
 */
namespace Telnezo.Common.ServicesDefinition.SystemInteraction
{
    public interface ISystemInteractionService
    {
        void LaunchUri(string url);

        void LaunchMail(string to);

        void ShareVideoUrl(string movieID);
    }
}
