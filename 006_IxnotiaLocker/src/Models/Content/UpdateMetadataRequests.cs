using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    /// <summary>
    /// These types differ only in their root element: media, file or track.
    /// </summary>
    [XmlRoot("media")]
    public class UpdateMediaRequest: UpdateEntryRequest
    {
    }

    [XmlRoot("file")]
    public class UpdateFileRequest: UpdateEntryRequest
    {
        
    }
    
    [XmlRoot("track")]
    public class UpdateTrackRequest : UpdateEntryRequest
    {

    }
}
