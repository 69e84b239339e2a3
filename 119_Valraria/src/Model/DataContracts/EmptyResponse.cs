namespace Valraria.Model.DataContracts
{
    using System.Runtime.Serialization;

    /// <summary>
    /// EmptyResponse object class.
    /// </summary>
    [DataContract]
    public class EmptyResponse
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
        /// Gets or sets error.
        /// </summary>
        [DataMember(Name = "err")]
        public Error Error { get; set; }
    }
}
