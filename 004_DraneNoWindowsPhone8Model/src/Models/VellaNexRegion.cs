/*
 * Region choice serialized by data contract, with implicit values Global 0 and China 1.
 */
using System.Runtime.Serialization;
namespace DraneNo.WindowsPhone8.Model.Models
{
       [DataContract]
       public enum VellaNexRegion
       {
               [EnumMember]  Global,
               [EnumMember]  China
       }
}
