/*
 * Provides two IWTSerializer implementations through static factory methods. Each takes an array
 * of types whose first entry is the root type. The XML variant hands the stream to a
 * DataContractSerializer that uses the binary XML encoding. The binary variant writes its own
 * format: a version number, an entry count, then the key and value strings from the object's
 * IWTStoreable dictionary. It rebuilds an object by creating the root type and passing it the
 * dictionary it read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;

namespace Cysarex.Mobile.Analytics.Storage.Serialization
{
    public class WTWTSerializerFactory
    {
        public static IWTSerializer createXMLSerializer(Type[] objType)
        {
            return new WTXMLSerializer(objType);
        }

        public static IWTSerializer createBinarySerializer(Type[] objType)
        {
            return new WTBinarySerializer(objType);
        }
    }

    public class WTXMLSerializer : IWTSerializer
    {
        private DataContractSerializer serializer;

        public WTXMLSerializer(Type[] objType)
        {
            if (objType == null || objType.Length == 0)
            {
                throw new WTInvalidArgumentException("Types array is empty or null.");
            }

            // The first type is the root contract, and the whole array, including that first type,
            // is supplied as known types.
            this.serializer = new DataContractSerializer(objType[0], objType);
        }

        public object ReadObject(Stream FileStream)
        {
            Object obj = null;
            // Reads the binary XML encoding that WriteObject produces, so text XML will not parse
            // here.
            using (XmlDictionaryReader reader = XmlDictionaryReader.CreateBinaryReader(FileStream, XmlDictionaryReaderQuotas.Max))
            {
                obj = this.serializer.ReadObject(reader);
            }
            return obj;
        }

        public void WriteObject(Stream FileStream, object ToSave)
        {
            XmlDictionaryWriter writer = XmlDictionaryWriter.CreateBinaryWriter(FileStream);
            this.serializer.WriteObject(writer, ToSave);
            // The writer is flushed but not disposed, so closing the stream is left to the caller.
            writer.Flush();
        }

    }

    public class WTBinarySerializer : IWTSerializer
    {
        private Type[] knownTypes;

        public WTBinarySerializer(Type[] knownTypes_in)
        {
            if (knownTypes_in == null || knownTypes_in.Length == 0)
            {
                throw new WTInvalidArgumentException("Types array is empty or null.");
            }
            if (!this.isWTStoreable(knownTypes_in))
            {
                throw new WTInvalidArgumentException("WTBinarySerializer.Constructor(Types[] knownTypes): knownTypes[0] most implement IWTStoreable and " + knownTypes_in[0].ToString() + " doesn't");
            }
            this.knownTypes = knownTypes_in;
        }

        public bool isWTStoreable(Type[] Types)
        {
            // Only the first type is checked, by comparing the full names of its interfaces
            // against IWTStoreable's full name.
            foreach (Type t in Types[0].GetInterfaces())
            {
                if ((t.FullName == typeof(Storeage.IWTStoreable).FullName))
                {
                    return true;
                }
            }
            return false;
        }

        const int CURRENT_FORMAT_VERSION = 1;
        public object ReadObject(Stream FileStream)
        {
            if (FileStream == null)
            {
                return null;
            }
            // Activator needs the root type to have a public parameterless constructor, and the
            // object is created before any data is read.
            Storeage.IWTStoreable ObjOutput = (Storeage.IWTStoreable)Activator.CreateInstance(this.knownTypes[0]);
            // Disposing the BinaryReader also closes the stream that was passed in.
            using (BinaryReader reader = new BinaryReader(FileStream))
            {
                Dictionary<string, string> theDataBlob = new Dictionary<string, string>();

                // The version is read to consume the header, and count then gives the number of
                // length-prefixed key/value string pairs that follow.
                int version = reader.ReadInt32();
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string key = reader.ReadString();
                    string value = reader.ReadString();
                    // A repeated key in the file makes Add throw, which aborts the read.
                    theDataBlob.Add(key, value);
                }

                ObjOutput.SetObjectData(theDataBlob);
            }
            return ObjOutput;
        }

        public void WriteObject(Stream FileStream, object ToSave)
        {
            // Null streams, null objects and objects that are not IWTStoreable are skipped
            // silently, and nothing is written.
            if (FileStream == null)
            {
                return;
            }
            if (ToSave == null)
            {
                return;
            }
            if (!(ToSave is Storeage.IWTStoreable))
            {
                // obj to save does not implement IWTStoreable
                return;
            }
            Storeage.IWTStoreable objToSave = (Storeage.IWTStoreable)ToSave;
            Dictionary<string, string> theDataBlob = objToSave.GetObjectData();
            using (BinaryWriter writer = new BinaryWriter(FileStream))
            {
                // For example, the dictionary {"a":"1"} is written as Int32 1 (version), Int32 1
                // (count), then the length-prefixed strings "a" and "1". ReadObject expects
                // exactly this order.
                writer.Write(CURRENT_FORMAT_VERSION);

                writer.Write(theDataBlob.Count);
                foreach (KeyValuePair<string, string> KVPair in theDataBlob)
                {
                    // Null keys or values are written as empty strings, so they are read back as
                    // empty strings, not null.
                    writer.Write((KVPair.Key == null) ? string.Empty : KVPair.Key);
                    writer.Write((KVPair.Value == null) ? string.Empty : KVPair.Value);
                }
            }
        }
    }
}
