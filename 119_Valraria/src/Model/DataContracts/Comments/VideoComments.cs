/*
 * Data contracts for a comments reply: an envelope with generation time, status, and either a
 * comment list or error info, where each comment carries its text, creation date, author, id and
 * the id of the comment it answers.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts.Comments
{
    [DataContract]
    public class VideoComments
    {
        #region PROPERTIES
        [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

        [DataMember(Name = "stat")]
        public string Status { get; set; }

        [DataMember(Name = "comments")]
        public AllComments Comments { get; set; }

        [DataMember(Name = "err")]
        public Error ErrorInfo { get; set; }
        #endregion
    }

    [DataContract]
    public class AllComments
    {
        [DataMember(Name = "comment")]
        public List<Comment> CommentList { get; set; }
    }

    [DataContract]
    public class Comment
    {
        [DataMember(Name = "datecreate")]
        public string Datecreate { get; set; }

        [DataMember(Name = "text")]
        public string Text { get; set; }

        [DataMember(Name = "author")]
        public AuthorItem Author { get; set; }

        /// <summary>
        /// Left at 0 when the reply omits the field, since the member is optional.
        /// </summary>
        [DataMember(Name = "id")]
        public int ID { get; set; }

        /// <summary>
        /// The parent comment's id, which links replies to their parent; it is also 0 when absent.
        /// </summary>
        [DataMember(Name = "reply_to_comment_id")]
        public int ReplyTo { get; set; }
    }
}
