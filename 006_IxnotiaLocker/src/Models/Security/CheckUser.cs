/*
 * Keeps a user's status and next step as raw XML strings and exposes typed enum views over them.
 * Each typed setter writes the raw string, so a value set through either side reads back the same.
 */
using System;
using Ixnotia.Locker.Models.Security;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Security
{
    [XmlRoot("checkUser", Namespace = "")]
    public class CheckUser : CustomXmlSerializable
    {
       

        [XmlElement("nextStep")]
        public string nextStep { get; set; }

        [XmlElement("userStatus")]
        public string userStatus { get; set; }

        [XmlIgnore]
        public UserStatus UserStatus 
        {
            get
            {
                UserStatus result = UserStatus.None;
                // The parse ignores case, so the upper-case text written by the setter reads back
                // as the same value. Null or unknown text yields UserStatus.None.
                if (!Enum.TryParse<UserStatus>(userStatus, true, out result))
                    return UserStatus.None;

                return result;
            }
            set
            {
                userStatus = value.ToString().ToUpper();
            }
        }


        [XmlIgnore]
        public NextStep NextStep
        {
            get
            {
                NextStep result = NextStep.None;

                if (!Enum.TryParse<NextStep>(nextStep, true, out result))
                    return NextStep.None;

                return result;
            }
            set
            {
                // The value is stored in lower case, unlike userStatus, but the getter ignores
                // case, so both read back alike.
                nextStep = value.ToString().ToLower();
            }
        }

    }
}
