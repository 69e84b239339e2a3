/*
 * Plain account record with id, name, contact, email, timezone, suspension flag and zip code.
 */
using System;

namespace DALVERO
{
    public class TAccountData
    {
        public long id { get; set; }

        public String name { get; set; }

        public String contactPhone { get; set; }

        public String email { get; set; }

        public String timezone { get; set; }

        public Boolean isSuspended { get; set; }

        public String zipcode { get; set; }

        /// <summary>
        /// Lists all seven fields on one bracketed line; null strings come out as empty text.
        /// </summary>
        public override String ToString() {
            return "TAccountData [isSuspended=" + isSuspended + ", contactPhone=" + contactPhone + ", id=" + id +", email=" + email  + ", name=" + name + ",zipcode=" + zipcode+ ", timeZone="+ timezone+"]";
        }
    }
}
