/*
 * Holds the reported status of five workers, each read from its own element; a missing element
 * leaves that property null.
 */
using System;
using System.Xml.Serialization;


namespace Ixnotia.Locker.Models.Content
{
    [XmlRoot("workerStatuses")]
    public class WorkerStatuses
    {
        [XmlRoot("workerStatus")]
        public class WorkerStatus
        {
            [XmlElement("status")]
            public string Status { get; set; }

            /// <summary>
            /// Computed from Status and never serialized. Matching is exact and case-sensitive:
            /// "ok" passes, while "OK" or " ok" do not, and null or empty gives false.
            /// </summary>
            [XmlIgnore]
            public bool IsOk
            {
                get { return !string.IsNullOrEmpty(Status) && Status.Equals("ok"); }
            }

            [XmlIgnore]
            public bool IsNoWork
            {
                get { return !string.IsNullOrEmpty(Status) && Status.Equals("no_work"); }
            }

            /// <summary>
            /// True for either "ok" or "no_work"; any other text, null included, gives false.
            /// </summary>
            [XmlIgnore]
            public bool IsOkOrNoWork
            {
                get { return IsOk || IsNoWork; }
            }
        }

        [XmlElement("fileTypeWorkerStatus")]
        public WorkerStatus FileTypeWorkerStatus { get; set; }

        [XmlElement("metadataWorkerStatus")]
        public WorkerStatus MetadataWorkerStatus { get; set; }

        [XmlElement("thumbnailWorkerStatus")]
        public WorkerStatus ThumbnailWorkerStatus { get; set; }

        [XmlElement("transcodingAudioWorkerStatus")]
        public WorkerStatus TranscodingAudioWorkerStatus { get; set; }

        [XmlElement("transcodingVideoWorkerStatus")]
        public WorkerStatus TranscodingVideoWorkerStatus { get; set; }
    }
}
