// Stands in for the phone's native ContactsInitializerConfiguration.CContactsInitializerConfiguration: raises one
// event for each value of the configuration that ContactsInitializer read, in the configuration's order.
using System.Xml.Linq;

namespace ContactsInitializerConfiguration
{
    public delegate void EntryFieldsHandler(string label, string name, string fullname, string phone, string photo);

    public delegate void EntryImageHandler(string id, string image);

    public delegate void FullVcardHandler(string label, string vcard);

    public sealed class CContactsInitializerConfiguration
    {
        public event EntryFieldsHandler entryFields;
        public event EntryImageHandler entryImage;
        public event FullVcardHandler fullVcard;

        public void ReadConfigurationValues()
        {
            foreach (XElement value in ContactsInitializer.Configuration.Elements())
            {
                switch (value.Name.LocalName)
                {
                    case "entry":
                        if (entryFields != null)
                            entryFields(Text(value, "label"), Text(value, "name"), Text(value, "fullname"), Text(value, "phone"), Text(value, "photo"));
                        break;
                    case "image":
                        if (entryImage != null) entryImage(Text(value, "id"), value.Value.Trim());
                        break;
                    case "vcard":
                        if (fullVcard != null) fullVcard(Text(value, "label"), value.Value.Trim());
                        break;
                }
            }
        }

        private static string Text(XElement value, string name)
        {
            return (string)value.Attribute(name) ?? "";
        }
    }
}
