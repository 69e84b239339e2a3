/*
 * Holds the err block that responses carry beside stat, as three strings: code, message and
 * explanation.
 */
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts
{
    [DataContract(Name="Err")]
    public class Error
    {
        [DataMember(Name = "code")]
        public string ErrorCode
        {
            get;
            set;
        }

        [DataMember(Name = "msg")]
        public string ErrorMsg
        {
            get;
            set;
        }

        [DataMember(Name = "expl")]
        public string ErrorExplanation
        {
            get;
            set;
        }
    }
}
