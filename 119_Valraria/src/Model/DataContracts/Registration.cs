/*
 * Data contract for a registration reply: generation time, status, an error object on failure, and
 * the token text.
 */
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts
{
    [DataContract]
    public class Registration
    {
        #region PROPERTIES
        [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

        [DataMember(Name = "stat")]
        public string Status { get; set; }

        /// <summary>
        /// The "_content" value is kept as one unparsed string.
        /// </summary>
        [DataMember(Name = "_content")]
        public string Tokens { get; set; }

        [DataMember(Name = "err")]
        public Error RegistrationError { get; set; }
        #endregion
    }
}
