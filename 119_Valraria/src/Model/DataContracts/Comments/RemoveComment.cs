namespace Valraria.Model.DataContracts.Comments
{
    using System.Runtime.Serialization;

    /// <summary>
    /// RemoveComment object class.
    /// </summary>
    [DataContract]
    public class RemoveComment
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
        /// Gets or sets ErrorInfo.
        /// </summary>
        [DataMember(Name = "err")]
        public Error ErrorInfo { get; set; }
    }
}
