/*
 * Phone account record made of identifier, network and billing strings, compatibility strings,
 * role and locatability flags, and a private dictionary of extra properties. It can be filled
 * through the settable properties or in one call through the full constructor, and ToString dumps
 * every field.
 */
using System;
using System.Collections.Generic;

namespace DALVERO
{
    public class TPhoneAccountData
    {

        public string mdn { get; set; }

    
        public string network { get; set; }

      
        public string accountNumber { get; set; }

     
       public string billingSystem { get; set; }
 
      
        public string status { get; set; }

  
        public string controlPlaneLocCompatible { get; set; }

     
        public string brewTagLocCompatible { get; set; }

      
        public string j2meTagLocCompatible { get; set; }
   
     
       public string brewParentCompatible { get; set; }

       
        public string j2meParentCompatible { get; set; }

      
        /// <summary>
        /// Private, so only the full constructor can set it, and only ToString reads it.
        /// </summary>
        private Dictionary<String, String> properties { get; set; }

 
       public bool allowParentRole { get; set; } 

     
        public bool allowChildRole { get; set; }

    
        public bool highQualityLocatable { get; set; }

       
        public bool lowQualityLocatable { get; set; }

        /// <summary>
        /// Leaves every field at its default: null strings, false flags and no properties
        /// dictionary.
        /// </summary>
        public TPhoneAccountData()
        {
        }

        /// <summary>
        /// The arguments are positional, and many of them are strings, so their order matters.
        /// accountNumber comes before billingSystem, and brewParentCompatible comes before
        /// j2meTagLocCompatible, which differs from the order of the property declarations. The
        /// dictionary reference is stored as given.
        /// </summary>
        public TPhoneAccountData(String mdn, String network, String accountNumber, String billingSystem, String status, String controlPlaneLocCompatible, String brewTagLocCompatible, String brewParentCompatible, String j2meTagLocCompatible, String j2meParentCompatible, Boolean allowParentRole, Boolean allowChildRole, Boolean highQualityLocatable, Boolean lowQualityLocatable, Dictionary<String, String> properties) {
            this.mdn = mdn;
            this.network = network;
            this.billingSystem = billingSystem;
            this.accountNumber = accountNumber;
            this.status = status;
            this.controlPlaneLocCompatible = controlPlaneLocCompatible;
            this.brewTagLocCompatible = brewTagLocCompatible;
            this.j2meTagLocCompatible = j2meTagLocCompatible;
            this.brewParentCompatible = brewParentCompatible;
            this.j2meParentCompatible = j2meParentCompatible;
            this.allowParentRole = allowParentRole;
            this.allowChildRole = allowChildRole;
            this.highQualityLocatable = highQualityLocatable;
            this.lowQualityLocatable = lowQualityLocatable;
            this.properties = properties;
        }

        /// <summary>
        /// The properties entry is printed through the dictionary's own ToString, not as its
        /// key/value contents.
        /// </summary>
        public override String ToString() {
            return "TPhoneAccountData [mdn=" + mdn + ", network=" + network + ", accountNumber=" + accountNumber + ", billingSystem=" + billingSystem + ", status=" + status + ", controlPlaneLocCompatible=" + controlPlaneLocCompatible + ", brewTagLocCompatible=" + brewTagLocCompatible + ", j2meTagLocCompatible=" + j2meTagLocCompatible + ", brewParentCompatible=" + brewParentCompatible + ", j2meParentCompatible=" + j2meParentCompatible + ", allowParentRole=" + allowParentRole + ", allowChildRole=" + allowChildRole + ", highQualityLocatable=" + highQualityLocatable + ", lowQualityLocatable=" + lowQualityLocatable + ", properties=" + properties + "]";
        }
    }
}
