/*
 * Plain result holder with an action string and two flags, authReset and resend.
 */
using System;

namespace DALVERO
{
    public class DeliveryResult
    {
        public String actionTaken { get; set; }
        public Boolean authReset { get; set; }
        public Boolean resend { get; set; }
    }

    
}
