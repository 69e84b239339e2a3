/*
 * Result of one URI publication, reporting whether it went app-to-app.
 */
namespace Valraria.Business.Contracts {
    public interface INfcUriPublication {
        bool PublishedAppToApp { get; }
    }
}
