/*
 * Names the three payload formats a REST call can exchange: XML, JSON or binary.
 */
namespace Raldavan.Common.REST
{
    public enum DataFormat
    {
        Xml, 
        Json,     
        Binary
    }
}
