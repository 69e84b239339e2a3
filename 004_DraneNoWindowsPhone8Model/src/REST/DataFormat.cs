/*
 * Serialization format choices with implicit values: Xml 0, Json 1, Binary 2.
 */
namespace DraneNo.WindowsPhone8.Model.REST
{
    public enum DataFormat { Xml, Json, Binary }
}
