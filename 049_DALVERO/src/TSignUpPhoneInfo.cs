using System;
using System.Collections.Generic;

namespace DALVERO
{
    /**
    * Returned as part of the signup process to adequately determine the basic info for the signup
    * process.
    */
    public class TSignUpPhoneInfo
    {
        public List<TSignUpPhoneDetails> phones { get; set; }

        /// <summary>
        /// phones must not be null. Each entry is followed by a space, so the result ends with one.
        /// </summary>
        public override String ToString() {
            String str = "[TSignUpPhoneInfo] phones=";
            foreach (TSignUpPhoneDetails phoneDetial in phones)
            {
                str += phoneDetial.ToString() + " ";
            }
            return str;

        }
    }
}
