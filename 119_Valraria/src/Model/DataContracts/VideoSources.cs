/*
 * Maps a video-sources response: an envelope with the generation time, stat, err and a list of
 * Video. Each Video pairs an id with its File entries, and each File describes one playable source
 * by MIME type, profile, URL and pixel size. The file list is read through FileConverter.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Valraria.Model.DataContracts.Credits;
using System.Collections.Generic;

namespace Valraria.Model.DataContracts
{
    [DataContract]
    public class VideoSources
    {
        [DataMember(Name = "generated_in")]
        public string GeneratedTime
        {
            get;
            set;
        }

        [DataMember(Name = "stat")]
        public string Status
        {
            get;
            set;
        }

        [DataMember(Name = "video")]
        public List<Video> Video
        {
            get;
            set;
        }

        [DataMember(Name="err")]
        public Error ErrorInfo
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Holds one video's id together with its downloadable files.
    /// </summary>
    [DataContract]
    public class Video
    {
        [DataMember(Name = "id")]
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// This list is read through FileConverter instead of by default list binding.
        /// </summary>
        [JsonConverter(typeof(FileConverter))]
        [DataMember(Name="file")]
        public List<File> File
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Describes one source rendition of a video, with its MIME type, profile, URL and dimensions.
    /// </summary>
    [DataContract]
    public class File
    {
        [DataMember(Name = "mime_type")]
        public string MimeType
        {
            get;
            set;
        }

        [DataMember(Name = "profile")]
        public string Profile
        {
            get;
            set;
        }

        [DataMember(Name = "url")]
        public string Url
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the string counts elsewhere, height and width are ints, so they can be compared
        /// directly, for example to pick the widest file.
        /// </summary>
        [DataMember(Name = "height")]
        public int Height
        {
            get;
            set;
        }

        [DataMember(Name = "width")]
        public int Width
        {
            get;
            set;
        }
    }
}
