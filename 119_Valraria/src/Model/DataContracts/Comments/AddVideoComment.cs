namespace Valraria.Model.DataContracts.Comments
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using Valraria.Model.DataContracts.Channel;

    /// <summary>
    /// AddVideoComment object class.
    /// </summary>
    [DataContract]
    public class AddVideoComment
    {
        /// <summary>
        /// Gets or sets generated time.
        /// </summary>
        [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

        /// <summary>
        /// Gets or sets status.
        /// </summary>
        [DataMember(Name = "stat")]
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets current comment id of type list..
        /// </summary>
        [DataMember(Name = "comment")]
        public List<CommentID> CommentId { get; set; }

        /// <summary>
        /// Gets or sets error.
        /// </summary>
        [DataMember(Name = "err")]
        public Error ErrorInfo { get; set; }
    }

    /// <summary>
    /// CommentID object class.
    /// </summary>
    [DataContract]
    public class CommentID
    {
        /// <summary>
        /// Gets or sets id.
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }
    }
}
