/*
 * Contracts for three upload responses that share one envelope shape of timing, status and error.
 * Ticket, UploadCompleted and VerifyChunks each map the same 'ticket' key to a different detail
 * type. TicketDetails lists the host, endpoint, size limit and validity as given,
 * UploadCompletedDetails pairs a ticket id with a video id, and VerifyChunksDetails holds one
 * ChunkDetails entry.
 */
using System;
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts.Upload
{
    [DataContract]
    public class Ticket
    {
        [DataMember(Name = "generated_in")]
        public String GeneratedTime { get; set; }

        [DataMember(Name = "stat")]
        public String Status { get; set; }

        /// <summary>
        /// The 'ticket' key is reused by the sibling responses below, so the wrapper type chosen
        /// for deserialization decides which fields are read.
        /// </summary>
        [DataMember(Name = "ticket")]
        public TicketDetails TicketDetails { get; set; }

        [DataMember(Name = "err")]
        public Error TicketError { get; set; }
    }

    /// <summary>
    ///   Contains details about the upload ticket
    /// </summary>
    [DataContract]
    public class TicketDetails
    {
        [DataMember(Name = "id")]
        public String TicketId { get; set; }

        [DataMember(Name = "host")]
        public String Host { get; set; }

        [DataMember(Name = "endpoint")]
        public String Endpoint { get; set; }

        /// <summary>
        /// Kept as strings, so any size or validity check has to parse them first.
        /// </summary>
        [DataMember(Name = "max_file_size")]
        public String MaxFileSize { get; set; }

        [DataMember(Name = "valid")]
        public String Valid { get; set; }
    }

    [DataContract]
    public class UploadCompleted
    {
        [DataMember(Name = "generated_in")]
        public String GeneratedTime { get; set; }

        [DataMember(Name = "stat")]
        public String Status { get; set; }

        [DataMember(Name = "ticket")]
        public UploadCompletedDetails UploadCompletedDetails { get; set; }

        [DataMember(Name = "err")]
        public Error UploadCompletedError { get; set; }
    }

    [DataContract]
    public class UploadCompletedDetails
    {
        [DataMember(Name = "id")]
        public String TicketId { get; set; }

        [DataMember(Name = "video_id")]
        public String VideoId { get; set; }
    }

    [DataContract]
    public class VerifyChunks
    {
        [DataMember(Name = "generated_in")]
        public String GeneratedTime { get; set; }

        [DataMember(Name = "stat")]
        public String Status { get; set; }

        [DataMember(Name = "ticket")]
        public VerifyChunksDetails VerifyChunksDetails { get; set; }

        [DataMember(Name = "err")]
        public Error ChunksError { get; set; }
    }

    [DataContract]
    public class VerifyChunksDetails
    {
        [DataMember(Name = "id")]
        public String TicketId { get; set; }

        /// <summary>
        /// Mapped to a single object, not a list, so a JSON array under 'chunks' will not fit this
        /// type.
        /// </summary>
        [DataMember(Name = "chunks")]
        public ChunkDetails ChunkDetails { get; set; }
    }

    [DataContract]
    public class ChunkDetails
    {
        [DataMember(Name = "id")]
        public String ChunkId { get; set; }

        [DataMember(Name = "size")]
        public String Size { get; set; }
    }
}
