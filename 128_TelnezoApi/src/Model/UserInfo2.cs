/*
 * Exposes the user-card data contract under another type name, adding no members.
 */
using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    [DataContract]
    public class UserInfo2 : UserCard
    {
    }
}
