/*
 * Describes one video by name, path and a Filming number. IgnoreDataMember keeps PreviewImage out
 * of serialization.
 */
using System.IO;
using System.Runtime.Serialization;

namespace Telnezo.Common.Model
{
    public class VideoModel
    {
        public int Filming { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        [IgnoreDataMember]
        public Stream PreviewImage { get; set; }
    }
}
