/*
 * Point of interest with name, category, description, phone, address and coordinates; ToString
 * prints all six, with the address and location in their own formats.
 */
using System;

namespace DALVERO
{
    public class TPointOfInterest
    {
  
      public TAddress address { get; set; }

   
        public String category { get; set; }

      
      public String description { get; set; }

    
      public TLongLat location { get; set; }

  
  public String name { get; set; }

    
        public String phone { get; set; }

        public override String ToString() {
            return "TPointOfInterest [address=" + address + ", category=" + category + ", description=" + description + ", name=" + name + ", location=" + location + ", phone=" + phone + "]";
        }
    }
}
