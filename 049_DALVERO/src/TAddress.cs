/*
 * Address transfer object with street, city, state, zip and country strings, plus a copy
 * constructor.
 */
using System;

namespace DALVERO
{
    public class TAddress : DTO
    {
        private TAddress tAddress;

        public TAddress()
        {
            
        }

        /// <summary>
        /// Copies all five fields from the source. A null source produces an address whose fields
        /// are all null instead of throwing, which TLandmark depends on.
        /// </summary>
        public TAddress(TAddress tAddress) {
            this.tAddress = tAddress;
            if (tAddress != null)
            {
                streetaddr = tAddress.streetaddr;
                city = tAddress.city;
                state = tAddress.state;
                zipcode = tAddress.zipcode;
                country = tAddress.country;
            }
        }

        public String streetaddr { get; set; }

     
       public String city { get; set; }

       
       public String state { get; set; }

      
       public String zipcode { get; set; }

    
        public String country { get; set; }

        public override String ToString() {
            return "[TAddress] streetaddr=" + streetaddr + ", city=" + city + ", state=" + state + ", zipcode=" + zipcode
                    + ", country=" + country;
        }

    }
}
