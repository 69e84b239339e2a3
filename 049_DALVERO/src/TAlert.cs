using System;

namespace DALVERO
{
    /// <summary>
    /// This is the base for notification settings. Its members are public fields, not properties.
    /// </summary>
    public abstract class TAlert : DTO
    {

        public long id;

        /** Should the device's parents be notified by e-mail? */
       public Boolean notifyParentViaEmail;

        /** Should the device's parents be notified by an SMS message? */
       public Boolean notifyParentViaSMS;

        /** Should a third-party be notified? */
       public Boolean notifyThirdPartyViaEmail;

        /** E-mail of the third party to be notified, when notifyThirdPartyViaEmail is set to true. */
       public String thirdPartyEmail;

       public String timezone;

        /// <summary>
        /// The base constructor runs first, so this assignment replaces class_ with the alert
        /// sub-namespace name.
        /// </summary>
        public TAlert()
        {
            class_ = "com.branovia.finder.core.v1.dto.alert." + this.GetType().Name;
        }

 
    }
}
