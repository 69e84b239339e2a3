using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

/// <summary>
/// Conversions that the HTTP transport and the cookie store use: text to UTF-8 bytes and back,
/// and data-contract objects to and from a binary stream.
/// </summary>
public class SupportClass
{
    public static byte[] ToByteArray(string a_Text)
    {
        return Encoding.UTF8.GetBytes(a_Text);
    }

    public static char[] ToCharArray(byte[] a_Bytes)
    {
        return Encoding.UTF8.GetChars(a_Bytes);
    }

    public static void Serialize(BinaryWriter a_Writer, object a_Object, Type a_Type)
    {
        new DataContractSerializer(a_Type).WriteObject(a_Writer.BaseStream, a_Object);
    }

    public static object Deserialize(BinaryReader a_Reader, Type a_Type)
    {
        return new DataContractSerializer(a_Type).ReadObject(a_Reader.BaseStream);
    }
}
