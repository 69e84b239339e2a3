/*
 * Turns objects into JSON text and back with DataContractJsonSerializer, using the runtime type of
 * the instance as the contract. toJSON and toJSONSerializing are identical except that toJSON
 * rewrites "class_" afterwards. The two static flags are one process-wide copy each and start
 * false.
 */
using System;	
using System.IO;
using System.Windows;	
using System.Windows.Controls;
using System.Windows.Ink;
using System.Runtime.Serialization.Json;
using CyvoTro;


namespace CyvoTro
{
    public class JSONService
    {
      

        public static bool   successfullyRegistered =false;
        public static bool restartRegistration = false;

        public JSONService()
        {

        }

        /// <summary>
        /// A null instance throws a NullReferenceException at GetType before anything is written.
        /// </summary>
        public static string toJSON(Object instance)
        {
            MemoryStream ms = new MemoryStream();

            DataContractJsonSerializer dcjs = new DataContractJsonSerializer(instance.GetType());
            // write the instance to the memory stream
             dcjs.WriteObject(ms, instance);
            // The serializer leaves the position at the end of the stream. Without this rewind,
            // ReadToEnd would read nothing.
            ms.Position = 0;
            // store the JSON message into a string
            StreamReader sr = new StreamReader(ms);
            string strJSONMsg = sr.ReadToEnd();
         
            // close the memory stream
            ms.Dispose();
            
           // This is a plain text replace over the whole JSON, so it touches keys and values
           // alike. For example, "subclass_x" becomes "subclassx".
           strJSONMsg = strJSONMsg.Replace("class_", "class");
           return strJSONMsg;
        }

        public static string toJSONSerializing(Object instance)
        {

            MemoryStream ms = new MemoryStream();

            DataContractJsonSerializer dcjs = new DataContractJsonSerializer(instance.GetType());
            // write the instance to the memory stream
            dcjs.WriteObject(ms, instance);
            ms.Position = 0;
            // store the JSON message into a string
            StreamReader sr = new StreamReader(ms);
            string strJSONMsg = sr.ReadToEnd();
            // close the memory stream
            ms.Dispose();
            return strJSONMsg;
        }


        public static Object fromJSON(Stream str, Type type)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(type);
            // Rewinds first, so the stream must be seekable, and it is read from the start
            // whatever position the caller left it at.
            str.Position = 0;

            return ser.ReadObject(str);

        }

        public static Object fromJSON(String json, Type type)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(type);

            // read the memory stream
            return ser.ReadObject(Util.GetMemoryStreamFromString(json));

        }
        
    }
}
