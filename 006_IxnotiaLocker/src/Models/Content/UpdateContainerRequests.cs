using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    /// <summary>
    /// Like the item updates, these differ only in their root element: folder, album or playlist.
    /// </summary>
    [XmlRoot("folder")]
    public class UpdateFolderRequest : UpdateEntryRequest
    {
    }

    [XmlRoot("album")]
    public class UpdateCollectionRequest : UpdateEntryRequest
    {
    }

    [XmlRoot("playlist")]
    public class UpdatePlaylistRequest : UpdateEntryRequest
    {
    }
}
