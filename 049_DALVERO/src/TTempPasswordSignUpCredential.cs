using System;

namespace DALVERO
{
    /// <summary>
    /// This is the sign-up payload, shaped like the sign-in credential. class_ names this type.
    /// </summary>
    public class TTempPasswordSignUpCredential : DTO
    {
        //The phone number used to sign in to the product.
        //required: true
        public String phoneNumber { get; set; } 

        //required: false
        public String password { get; set; } 
    }
}
