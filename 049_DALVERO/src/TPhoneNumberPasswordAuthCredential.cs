using System;

namespace DALVERO
{
    /// <summary>
    /// This is the sign-in payload, and class_ is filled by the DTO base. phoneNumber is required.
    /// </summary>
    public class TPhoneNumberPasswordAuthCredential : DTO
    {
        //The phone number used to sign in to the product.
        //required: true
        public String phoneNumber { get; set; }

        //required: false
        public String password { get; set; }
    }
}
