// Stands in for the phone's System.ServiceModel.Web.WebMessageFormat (Silverlight): the formats of a web message.
namespace System.ServiceModel.Web
{
    public enum WebMessageFormat
    {
        Xml,
        Json
    }
}
