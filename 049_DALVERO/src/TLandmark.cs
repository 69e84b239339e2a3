/*
 * Landmark transfer object holding name, id, address and coordinates. Its constructors copy from
 * another landmark or from a list item view model.
 */
using System;

namespace DALVERO
{
    public class TLandmark : DTO
    {
 
       public TAddress address { get; set; }
     
        public long id { get; set; }
      
        public TLongLat location { get; set; }
     
        public String name { get; set; }

        public TLandmark()
        {
            
        }

        /// <summary>
        /// Builds new TAddress and TLongLat copies, so the two landmarks share no nested objects; a
        /// missing address or location becomes an empty object rather than null.
        /// </summary>
        public TLandmark(TLandmark lm) 
        {
            this.id = lm.id;
            this.name = lm.name;
            this.address = new TAddress(lm.address);
            this.location = new TLongLat(lm.location);
        }

        public TLandmark(LandmarkItemViewModel lm)
        {
            this.id = lm.ID;
            this.name = lm.Name;
            this.address = new TAddress(lm.Address);
            this.location = new TLongLat(lm.Longlat);
        }

        public override String ToString() {
            return "TLandmark [address=" + address + ", location=" + location + ", id=" + id + ", name=" + name + "]";
        }
    }
}
