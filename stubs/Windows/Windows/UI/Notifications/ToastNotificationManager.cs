// Stand-in for the phone's Windows.UI.Notifications.ToastNotificationManager (Windows Runtime): the toast XML
// templates, a <toast><visual><binding template="..."> with the template's <text id="n"/> (and <image id="1"/>) slots.
using System.Text;
using Windows.Data.Xml.Dom;

namespace Windows.UI.Notifications
{
    public static class ToastNotificationManager
    {
        public static XmlDocument GetTemplateContent(ToastTemplateType type)
        {
            int texts = type == ToastTemplateType.ToastText01 || type == ToastTemplateType.ToastImageAndText01 ? 1
                : type == ToastTemplateType.ToastText02 || type == ToastTemplateType.ToastText03
                  || type == ToastTemplateType.ToastImageAndText02 || type == ToastTemplateType.ToastImageAndText03 ? 2
                : 3;
            StringBuilder xml = new StringBuilder("<toast><visual><binding template=\"" + type + "\">");
            if (type <= ToastTemplateType.ToastImageAndText04)
            {
                xml.Append("<image id=\"1\" src=\"\"/>");
            }
            for (int i = 1; i <= texts; i++)
            {
                xml.Append("<text id=\"" + i + "\"></text>");
            }
            xml.Append("</binding></visual></toast>");
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml.ToString());
            return document;
        }
    }
}
