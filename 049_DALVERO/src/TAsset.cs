/*
 * Asset transfer object with identity, contact and locate fields, plus a copy constructor and a
 * one-line dump.
 */
using System;

namespace DALVERO
{
    public class TAsset : DTO
    {    

        public TAsset()
        {

        }

        /**
         * Copy constructor
         */
        public TAsset(TAsset asset)
        {
            // Copies all six properties one by one, so the source must not be null. class_ is set
            // again by the base constructor rather than copied.
            id = asset.id;
            name = asset.name;
            contactPhone = asset.contactPhone;
            permittedToLocate = asset.permittedToLocate;
            beingTracked = asset.beingTracked;
            locateNotification = asset.locateNotification;
        }
    
     
       public long id { get; set; }

       
        public String name { get; set; }

        
       public String contactPhone { get; set; }

    
        public Boolean permittedToLocate { get; set; }

    
       public Boolean beingTracked { get; set; }

     
        public String locateNotification { get; set; } 

        /// <summary>
        /// Prints the fields in a different order from the one in which they are declared.
        /// </summary>
        public override String ToString() {
            return "TAsset [beingTracked=" + beingTracked + ", contactPhone=" + contactPhone + ", id=" + id +", locateNotification=" + locateNotification + ", name=" + name + ", permittedToLocate=" + permittedToLocate +  "]";
        }
    }
}
