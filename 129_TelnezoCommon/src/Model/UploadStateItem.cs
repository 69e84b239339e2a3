/*
 * Mutable record of one video upload. It holds what was recorded (file, duration, source, filter,
 * tags, comment, privacy, place and coordinates), its upload state, whether it is uploading and
 * the byte counts.
 */
using System;
using System.Collections.Generic;

namespace Telnezo.Common.Model
{
    public class UploadStateItem
    {
        public string VideoId { get; set; }
        public Telnezo.Api.Model.StartSource Source { get; set; }
        public string FileName { get; set; }
        public float Duration { get; set; }
        public List<string> Tags { get; set; }
        public string Comment { get; set; }
        public int PrivacyLevel { get; set; }
        public VideoUploadState VideoUploadState { get; set; }
        /// <summary>
        /// Despite its name, this holds a DateTime, not a tick count.
        /// </summary>
        public DateTime OriginalDateTicks { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public bool IsUploading { get; set; }
        public string Location { get; set; }
        public ulong TotalBytes { get; set; }
        public ulong BytesUploaded { get; set; }
        public string Filter { get; set; }
    }

}
