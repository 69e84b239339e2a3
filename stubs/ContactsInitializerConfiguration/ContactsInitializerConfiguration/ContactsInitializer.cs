// Stands in for the phone's native ContactsInitializerConfiguration.ContactsInitializer: reads the preset contacts of
// the operator's configuration, here the file that PHONE_PRESET_CONTACTS names (taken from where the program runs):
//   <contacts>
//     <entry label="Support" name="Support" fullname="Customer support" phone="+15550100" photo="logo"/>
//     <image id="logo">BASE64 JPEG</image>
//     <vcard label="Service">BEGIN:VCARD ... PHOTO;ENCODING=BASE64;TYPE=JPEG:{logo} ... END:VCARD</vcard>
//   </contacts>
// Without the file there are no preset contacts.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ContactsInitializerConfiguration
{
    public sealed class ContactsInitializer
    {
        internal static XElement Configuration = new XElement("contacts");

        public void ReadConfiguration()
        {
            string file = Environment.GetEnvironmentVariable("PHONE_PRESET_CONTACTS");
            Configuration = !string.IsNullOrEmpty(file) && File.Exists(file) ? XElement.Load(file) : new XElement("contacts");
            CEtwLogging.Instance().ObaInfo("ContactsInitializer: " + Configuration.Elements().Count() + " configuration values");
        }
    }
}
