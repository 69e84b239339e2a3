/*
 * Converts objects to and from XML, JSON and a custom binary form, computes SHA-1 hashes, reads
 * whole streams into byte arrays, and loads and saves text, bytes and JSON in the app's isolated
 * storage and packaged resources. Most JSON calls start from createJsonSerializerSettings, which
 * builds a new settings object on each call. It reads the static EnableHumanReadableJsonDateTimes
 * flag, installs the model-type binder and the enum converter, and then lets the caller's
 * configSettings delegate change anything last. Binary calls optionally wrap the stream in GZip
 * and hand a BinaryReader or BinaryWriter to the object's own Read or Write together with a schema
 * version. Many methods dispose the stream they are given, so callers should not expect to reuse
 * it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.GZip;
using System.Data.Linq;


using Newtonsoft.Json;
using Raldavan.Common;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Formatting = Newtonsoft.Json.Formatting;

namespace DraneNo.WindowsPhone8.Model.REST
{
    public static class SerializationHelper
    {
        public static bool LegacyDateTimeSerialization;
        public static bool LegacyListSerialization;
        /// <summary>
        /// Read on every call to createJsonSerializerSettings; when true, an IsoDateTimeConverter
        /// is added so DateTime values are written as ISO 8601 text. Changing it only affects calls
        /// made afterwards.
        /// </summary>
        public static bool EnableHumanReadableJsonDateTimes;

        /// <summary>
        /// Reads the whole stream into a string and passes it to the string overload. Disposing the
        /// StreamReader at the end of the using block also closes xmlDataStream.
        /// </summary>
        public static T XmlDeserialize<T>(Stream xmlDataStream)
        {
            var obj = default(T);
            using (var stringReader = new StreamReader(xmlDataStream))
            {
                obj = XmlDeserialize<T>(stringReader.ReadToEnd());
                // Only seekable streams are rewound, because Seek throws NotSupportedException on
                // network or compressed streams.
                if (xmlDataStream.CanSeek)
                {
                    xmlDataStream.Seek(0, SeekOrigin.Begin);
                }
                stringReader.Close();
            }

            return obj;
        }

        /// <summary>
        /// A new XmlSerializer is built for T on every call. If the root element does not match
        /// what XmlSerializer expects for T, Deserialize throws InvalidOperationException.
        /// </summary>
        public static T XmlDeserialize<T>(string xmlData)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var stringReader = new StringReader(xmlData))
            {
                var obj = (T)serializer.Deserialize(stringReader);
                stringReader.Close();
                return obj;
            }
        }

        /// <summary>
        /// Writes through a StringWriter into a StringBuilder, so the XML declaration reports
        /// UTF-16 however the string is stored later.
        /// </summary>
        public static string XmlSerialize<T>(T item)
        {
            var serializer = new XmlSerializer(typeof(T));

            var xmlData = new StringBuilder();
            using (var writer = new StringWriter(xmlData))
            {
                serializer.Serialize(writer, item);
                writer.Close();
                return xmlData.ToString();
            }
        }

        /// <summary>
        /// Hashes from the stream's current position to its end and leaves the stream there. The
        /// result is uppercase hex pairs joined by dashes: 20 hash bytes give 40 hex digits plus 19
        /// dashes, which is 59 characters.
        /// </summary>
        public static string GetSha1HashFromStream(FileStream fs)
        {
            using (var hasher = new SHA1Managed())
            {
                var hashComputed = hasher.ComputeHash(fs);
                var hashString = BitConverter.ToString(hashComputed);
                return hashString;
            }
        }

        /// <summary>
        /// Extension on string: the text is encoded with enc before hashing, so the same text under
        /// two encodings gives two different hashes. Stripping the dashes leaves 40 uppercase hex
        /// characters.
        /// </summary>
        public static string GetFormattedSha1Hash(this string text, Encoding enc)
        {
            var data = enc.GetBytes(text);

            using (var hasher = new SHA1Managed())
            {
                var hashComputed = hasher.ComputeHash(data);
                var hashString = BitConverter.ToString(hashComputed);
                return hashString.Replace("-", "");
            }
        }

        /// <summary>
        /// Uses ordinal, case-sensitive equality against the dashed 59-character form, so hash must
        /// use uppercase hex with dashes. The 40-character form from GetFormattedSha1Hash never
        /// matches.
        /// </summary>
        public static bool Sha1HashMatches(FileStream file, string hash)
        {
            var sha1String = GetSha1HashFromStream(file);
            return sha1String == hash;
        }

        /// <summary>
        /// Reads the whole stream asynchronously into a byte array.
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static async Task<byte[]> ReadToEnd(Stream stream)
        {
            // Starts at 4096 bytes and doubles whenever the buffer fills. A 10000-byte stream
            // fills 4096, then grows to 8192, then to 16384, and is finally trimmed to 10000.
            var initialOffset = 4096;
            var buffer = new byte[initialOffset];
            int index = 0;
            int bytesRead;

            while ((bytesRead = await stream.ReadAsync(buffer, index, buffer.Length - index)) > 0)
            {
                index += bytesRead;
                // When the buffer is exactly full, one extra byte is probed so a stream that ends
                // on the boundary is not grown for nothing. A stream of exactly 4096 bytes is
                // returned without growing. Any probed byte is stored at index in the doubled
                // buffer, and index moves past it.
                if (index == buffer.Length)
                {
                    int nextByte = stream.ReadByte();
                    if (nextByte != -1)
                    {
                        var newBuferSize = buffer.Length * 2;
                        var newBuffer = new byte[newBuferSize];
                        Buffer.BlockCopy(buffer, 0, newBuffer, 0, buffer.Length);
                        Buffer.SetByte(newBuffer, index, (byte)nextByte);
                        buffer = newBuffer;
                        index++;
                    }
                }
            }

            var fullBinaryFile = buffer;
            // Trims the result to the bytes actually read. An empty stream yields a zero-length
            // array. When the length equals the buffer size, the buffer itself is returned without
            // a copy.
            if (buffer.Length != index)
            {
                fullBinaryFile = new byte[index];
                Buffer.BlockCopy(buffer, 0, fullBinaryFile, 0, index);
            }

            return fullBinaryFile;
        }

        /// <summary>
        /// Uses the same doubling algorithm as ReadToEnd, but blocking. A FileStream is rewound to
        /// 0 first and its old position is restored in finally, so the whole file is returned
        /// wherever the caller had seeked. Other streams are read from their current position and
        /// left at the end.
        /// </summary>
        public static byte[] ReadToEndSync(Stream stream)
        {
            long originalPosition = stream.Position;
            if (stream is FileStream)
            {
                stream.Position = 0;
            }
            try
            {
                
                byte[] buffer = new byte[4096];
                int index = 0;
                int bytesRead;
                while ((bytesRead = stream.Read(buffer, index,  buffer.Length- index)) > 0)
                {
                    index += bytesRead;
                    if (index == buffer.Length)
                    {
                        // Need more space
                        int nextByte = stream.ReadByte();
                        if (nextByte != -1)
                        {
                            byte[] newBuffer = new byte[buffer.Length * 2];
                            Buffer.BlockCopy(buffer, 0, newBuffer, 0, buffer.Length);
                            Buffer.SetByte(newBuffer, index, (byte)nextByte);
                            buffer = newBuffer;
                            index++;
                        }
                    }
                }

                var fullBinaryFile = buffer;
                if (buffer.Length != index)
                {
                    fullBinaryFile = new byte[index];
                    Buffer.BlockCopy(buffer, 0, fullBinaryFile, 0, index);
                }
                return fullBinaryFile;
            }
            finally
            {
                // Restore the original position of file streams
                if (stream is FileStream)
                {
                    stream.Position = originalPosition;
                }
            }
        }

        /// <summary>
        /// One binder instance is shared by every settings object that createJsonSerializerSettings
        /// builds.
        /// </summary>
        private static readonly ModelSerializationBinder modelBinder = new ModelSerializationBinder();

        /// <summary>
        /// Resolves the type names that JSON carries to the model types of this assembly (and generic
        /// model types of them) only; any other name is refused.
        /// </summary>
        private class ModelSerializationBinder : DefaultSerializationBinder
        {
            /// <summary>
            /// Json.NET calls this when TypeNameHandling.Auto meets a type name in the JSON.
            /// base.BindToType resolves the type first. A type that fails isModelType raises
            /// JsonSerializationException, which stops the whole deserialization.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (!isModelType(type))
                {
                    throw new JsonSerializationException(string.Format("Type {0} is not a model type.", type));
                }
                return type;
            }

            private static bool isModelType(Type type)
            {
                // The check is recursive. List<Foo> is refused because List<> is not declared in
                // this assembly. A generic type declared here passes only if each type argument
                // also passes. A non-generic type has no arguments, so All returns true and only
                // the assembly test decides.
                return type.Assembly == typeof(SerializationHelper).Assembly && type.GetGenericArguments().All(isModelType);
            }
        }

        /// <summary>
        /// A new object per call keeps one caller's configSettings changes out of every other call.
        /// </summary>
        private static JsonSerializerSettings createJsonSerializerSettings()
        {
            // Nulls are skipped on write and unknown members are ignored on read, so extra or
            // missing JSON properties do not throw. Auto writes a type name only where the runtime
            // type differs from the declared type, and modelBinder checks those names on read.
            var settings = new JsonSerializerSettings()
            {
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                DefaultValueHandling = DefaultValueHandling.Include,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                TypeNameHandling = TypeNameHandling.Auto,
                SerializationBinder = modelBinder,
            };

            if (EnableHumanReadableJsonDateTimes)
            {
                settings.Converters.Add(new IsoDateTimeConverter());
            }

            // Replaces any StringEnumConverter with FailSafeEnumConverter. An exception here is
            // swallowed, so the settings are still returned, but without that converter.
            try
            {
                var enumConverter = settings.Converters.FirstOrDefault(c => c is StringEnumConverter);
                if (enumConverter != null)
                {
                    settings.Converters.Remove(enumConverter);
                }
                settings.Converters.Add(new FailSafeEnumConverter());
            }
            catch
            {
            }

            return settings;
        }

        /// <summary>
        /// configSettings runs after the defaults, so it can override any of them, including the
        /// binder and TypeNameHandling.
        /// </summary>
        public static T DeserializeJson<T>(string json, Action<JsonSerializerSettings> configSettings = null)
        {
            var settings = createJsonSerializerSettings();

            if (configSettings != null)
            {
                configSettings(settings);
            }

            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        /// <summary>
        /// Output is indented by default; pass Formatting.None for compact text.
        /// </summary>
        public static string SerializeJsonToString<T>(T objectToSerialize, Action<JsonSerializerSettings> configSettings = null, Formatting formatting = Formatting.Indented)
        {
            var settings = createJsonSerializerSettings();
            if (configSettings != null)
            {
                configSettings(settings);
            }

            return JsonConvert.SerializeObject(objectToSerialize, formatting, settings);
        }

        /// <summary>
        /// Configures a JsonSerializer through SetupJsonSerializer, so it gets the same defaults
        /// and configSettings hook as DeserializeJson. Disposing the StreamReader closes the
        /// caller's stream.
        /// </summary>
        public static T DeserializeJsonFromStream<T>(Stream stream, Action<JsonSerializerSettings> configSettings = null)
        {
            using (var sr = new StreamReader(stream))
            using (var reader = new JsonTextReader(sr))
            {
                var serializer = new JsonSerializer();
                SetupJsonSerializer(serializer, configSettings);
                var item = serializer.Deserialize<T>(reader);
                return item;
            }
        }


        /// <summary>
        /// Disposing the StreamWriter flushes the JSON and closes the caller's stream, so nothing
        /// more can be written to it after this returns.
        /// </summary>
        public static void SerializeJsonToStream<T>(Stream stream, T objectToSerialize, Action<JsonSerializerSettings> configSettings = null, Formatting formatting = Formatting.Indented)
        {
            using (var sw = new StreamWriter(stream))
            using (var writer = new JsonTextWriter(sw))
            {
                writer.Formatting = formatting;

                var serializer = new JsonSerializer();

                SetupJsonSerializer(serializer, configSettings);
                serializer.Serialize(writer, objectToSerialize);
            }
        }

        /// <summary>
        /// Copies each value from a freshly built settings object onto an existing serializer,
        /// because JsonSerializer is configured through its own properties. The Error handler is a
        /// lambda over settings, so a handler set by configSettings is looked up when the error is
        /// raised.
        /// </summary>
        public static void SetupJsonSerializer(JsonSerializer s, Action<JsonSerializerSettings> configSettings = null)
        {
            var settings = createJsonSerializerSettings();

            if (configSettings != null)
            {
                configSettings(settings);
            }

            s.ConstructorHandling = settings.ConstructorHandling;
            s.ContractResolver = settings.ContractResolver;
            s.Context = settings.Context;
            settings.Converters.ForEach(c => s.Converters.Add(c));
            s.DefaultValueHandling = settings.DefaultValueHandling;
            s.Error += (o, e) => { if (settings.Error != null) { settings.Error(o, e); } };
            s.MissingMemberHandling = settings.MissingMemberHandling;
            s.NullValueHandling = settings.NullValueHandling;
            s.ObjectCreationHandling = settings.ObjectCreationHandling;
            s.PreserveReferencesHandling = settings.PreserveReferencesHandling;
            s.ReferenceLoopHandling = settings.ReferenceLoopHandling;
            // Assigned only when non-null, so otherwise the serializer keeps its own reference
            // resolver.
            if (settings.ReferenceResolver != null)
            {
                s.ReferenceResolver = settings.ReferenceResolver;
            }
            s.TypeNameAssemblyFormat = settings.TypeNameAssemblyFormat;
            s.TypeNameHandling = settings.TypeNameHandling;
            s.SerializationBinder = settings.SerializationBinder;

            // Added after the converters copied from settings. Converters earlier in the list take
            // precedence, so FailSafeEnumConverter is consulted first.
            s.Converters.Add(new StringEnumConverter());
        }

        /// <summary>
        /// Passes -1 as the schema version. Read receives it by ref, and how it treats -1 depends
        /// on each type's Read.
        /// </summary>
        public static T BinaryDeserializeFromStreamWithAutoVersion<T>(Stream stream, bool decompress = false) where T : IBinarySerializable, new()
        {
            return SerializationHelper.BinaryDeserializeFromStream<T>(stream, -1, decompress);
        }

        public static T BinaryDeserializeFromResourceWithAutoVersion<T>(Uri uri, bool decompress = false)
                    where T : IBinarySerializable, new()
        {
            return SerializationHelper.BinaryDeserializeFromResource<T>(uri, -1, decompress);
        }

        /// <summary>
        /// Goes through BinaryDeserializeFromResourceLight, which wraps the resource stream in a
        /// plain BinaryReader with no GZip layer.
        /// </summary>
        public static T BinaryDeserializeFromResourceWithAutoVersionLight<T>(Uri uri, bool decompress = false)
            where T : IBinarySerializable, new()
        {
            return SerializationHelper.BinaryDeserializeFromResourceLight<T>(uri, -1);
        }

        /// <summary>
        /// Returns null both when the file is absent and when deserialization throws, so callers
        /// cannot tell a missing file from an unreadable one. Exceptions from opening the store or
        /// the file are not caught.
        /// </summary>
        public static T DeserializeJsonFromIsoStore<T>(string path, Action<JsonSerializerSettings> configSettings = null) where T : class
        {
            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!isoStore.FileExists(path))
                {
                    return (T)null;
                }
                using (var file = isoStore.OpenFile(path, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        var obj = SerializationHelper.DeserializeJsonFromStream<T>(file, configSettings);
                        return obj;
                    }
                    catch
                    {
                        // Failure, so return null
                        return (T)null;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the synchronous load on a thread-pool thread. Each call opens its own
        /// isolated-storage handle.
        /// </summary>
        public static Task<T> DeserializeJsonFromIsoStoreAsync<T>(string path, Action<JsonSerializerSettings> configSettings = null) where T : class
        {
            return Task.Run(() => DeserializeJsonFromIsoStore<T>(path, configSettings));
        }

        /// <summary>
        /// Returns null for a missing file instead of throwing. The text is decoded by
        /// StreamReader's default UTF-8 handling, with byte-order-mark detection.
        /// </summary>
        public static string ReadAllTextFromIsoStore(string path)
        {
            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!isoStore.FileExists(path))
                {
                    return null;
                }

                using (var ic = isoStore.OpenFile(path, FileMode.Open))
                using (var sr = new StreamReader(ic))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file. The writer is disposed after the await,
        /// which flushes the text before the file and store handles close.
        /// </summary>
        public static async Task WriteAllTextToIsoStore(string path, string text)
        {
            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            using (var file = isoStore.OpenFile(path, FileMode.Create))
            using (var sw = new StreamWriter(file))
            {
                await sw.WriteAsync(text);
            }
        }

        /// <summary>
        /// Overwrites any existing file at path. SerializeJsonToStream closes the file stream
        /// itself.
        /// </summary>
        public static void SerializeJsonToIsoStore<T>(string path, T obj, Action<JsonSerializerSettings> configSettings = null) where T : class
        {
            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            using (var file = isoStore.OpenFile(path, FileMode.Create))
            {
                SerializationHelper.SerializeJsonToStream<T>(file, obj, configSettings);
            }
        }

        public static Task SerializeJsonToIsoStoreAsync<T>(string path, T obj, Action<JsonSerializerSettings> configSettings = null) where T : class
        {
            return Task.Run(() => SerializationHelper.SerializeJsonToIsoStore<T>(path, obj, configSettings));
        }

        /// <summary>
        /// Application.GetResourceStream returns null for a uri with no matching resource, so
        /// reading .Stream then throws NullReferenceException.
        /// </summary>
        public static T DeserializeJsonFromResource<T>(Uri uri, Action<JsonSerializerSettings> configSettings = null) where T : class
        {
            using (var stream = Application.GetResourceStream(uri).Stream)
            {
                return SerializationHelper.DeserializeJsonFromStream<T>(stream, configSettings);
            }
        }

        /// <summary>
        /// The string is parsed with the given UriKind; resource paths inside the package are
        /// usually relative.
        /// </summary>
        public static async Task<T> DeserializeJsonFromResourceAsync<T>(string url, UriKind urlKind, Action<JsonSerializerSettings> configSettings = null) where T : class
        {
            var uri = new Uri(url, urlKind);
            return (await DeserializeJsonFromResourceAsync<T>(uri, configSettings));
        }

        public static async Task<T> DeserializeJsonFromResourceAsync<T>(Uri uri, Action<JsonSerializerSettings> configSettings = null) where T : class
        {
            var obj = await Task.Run(() => DeserializeJsonFromResource<T>(uri, configSettings));
            return obj;
        }

        /// <summary>
        /// The MemoryStream is handed to BinarySerializeToStream, which takes the bytes from it
        /// after the writer is closed.
        /// </summary>
        public static byte[] BinarySerialize<T>(T obj, int schemaVersion, bool compress = false) where T : IBinarySerializable
        {
            using (var stream = new MemoryStream())
            {
                return BinarySerializeToStream<T>(stream, obj, schemaVersion, compress);
            }
        }

        /// <summary>
        /// ToArray runs after the BinaryWriter's using block ends, so with compress the GZip
        /// trailer has already been flushed into stream. Disposing the writer also closes stream,
        /// and MemoryStream.ToArray still works on a closed stream.
        /// </summary>
        static byte[] BinarySerializeToStream<T>(MemoryStream stream, T obj, int schemaVersion, bool compress = false) where T : IBinarySerializable
        {
            using (var outputStream = (!compress ? (Stream)stream : new GZipOutputStream(stream)))
            {
                using (var writer = new BinaryWriter(outputStream))
                {
                    obj.Write(writer, schemaVersion);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// schemaVersion is passed by value, so any change Read makes to its ref copy is not
        /// returned to the caller.
        /// </summary>
        public static T BinaryDeserialize<T>(byte[] bytes, int schemaVersion, bool decompress = false) where T : IBinarySerializable, new()
        {
            using (var stream = new MemoryStream(bytes))
            {
                return BinaryDeserializeFromStream<T>(stream, schemaVersion, decompress);
            }
        }

        public static T BinaryDeserializeFromResource<T>(Uri uri, int schemaVersion, bool decompress = false) where T : IBinarySerializable, new()
        {
            using (var stream = Application.GetResourceStream(uri).Stream)
            {
                return BinaryDeserializeFromStream<T>(stream, schemaVersion, decompress);
            }
        }

        public static T BinaryDeserializeFromResourceLight<T>(Uri uri, int schemaVersion)
            where T : IBinarySerializable, new()
        {
            using (var stream = Application.GetResourceStream(uri).Stream)
            {
                return BinaryDeserializeFromStreamLight<T>(stream, schemaVersion);
            }
        }

        /// <summary>
        /// The default(T) != null test yields default(T) for value types and new T() for reference
        /// types. A struct therefore starts from its zero value, and Read fills it in place before
        /// it is returned.
        /// </summary>
        static T BinaryDeserializeFromStreamLight<T>(Stream stream, int schemaVersion) where T : IBinarySerializable, new()
        {
            using (var reader = new BinaryReader(stream))
            {
                T obj = default(T) != null ? default(T) : new T();
                obj.Read(reader, ref schemaVersion);
                return obj;
            }
        }

        /// <summary>
        /// With decompress, GZipInputStream wraps the caller's stream. Disposing the reader closes
        /// the caller's stream in both cases.
        /// </summary>
        static T BinaryDeserializeFromStream<T>(Stream stream, int schemaVersion, bool decompress = false) where T : IBinarySerializable, new()
        {
            using (var inputStream = (decompress ? new GZipInputStream(stream) : stream))
            using (var reader = new BinaryReader(inputStream))
            {
                T obj = default(T) != null ? default(T) : new T();
                obj.Read(reader, ref schemaVersion);
                return obj;
            }
        }

        public static T BinaryDeserializeWithAutoVersion<T>(byte[] bytes, bool decompress = false) where T : IBinarySerializable, new()
        {
            return SerializationHelper.BinaryDeserialize<T>(bytes, -1, decompress);
        }

        /// <summary>
        /// Extension on string that chooses the parser by format. Binary, and any value not listed,
        /// throw NotSupportedException.
        /// </summary>
        public static T Deserialize<T>(this string data, DataFormat format)
        {
            switch (format)
            {
                case DataFormat.Xml:
                    return SerializationHelper.XmlDeserialize<T>(data);
                case DataFormat.Json:
                    return SerializationHelper.DeserializeJson<T>(data);
                case DataFormat.Binary:
                    throw new NotSupportedException("Binary deserialization is not supported from text data.");
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Non-generic entry point. It finds the one public generic DeserializeStream by reflection
        /// and invokes it for type. Single throws if a second generic method with that name
        /// appears. MakeGenericMethod throws ArgumentException if type lacks a public parameterless
        /// constructor or is not a class. Exceptions from the target arrive wrapped in
        /// TargetInvocationException.
        /// </summary>
        public static object DeserializeStream(this Stream stream, Type type, DataFormat format, bool compressed)
        {
            var m = typeof(SerializationHelper).GetMethods().Single(x => x.Name == "DeserializeStream" && x.IsGenericMethod);
            m = m.MakeGenericMethod(type);
            return m.Invoke(null, new object[] { stream, format, compressed });
        }

        /// <summary>
        /// Uses the same reflection pattern, keyed on obj.GetType(), so a null obj throws
        /// NullReferenceException before anything is written.
        /// </summary>
        public static void SerializeToStream(this Stream stream, object obj, DataFormat format, bool compressed, int schemaVersionIfBinary = 0)
        {
            var m = typeof(SerializationHelper).GetMethods().Single(x => x.Name == "SerializeToStream" && x.IsGenericMethod);
            m = m.MakeGenericMethod(obj.GetType());
            m.Invoke(null, new object[] { stream, obj, format, compressed, schemaVersionIfBinary });
        }

        /// <summary>
        /// Takes ownership of the stream: it is wrapped in GZip when compressed, and it is disposed
        /// at the end in every case.
        /// </summary>
        public static T DeserializeStream<T>(this Stream stream, DataFormat format, bool compressed) where T : class, new()
        {
            if (compressed)
            {
                stream = new GZipInputStream(stream);
            }

            using (stream)
            {
                switch (format)
                {
                    case DataFormat.Xml:
                        {
                            using (var sr = new StreamReader(stream))
                            {
                                var text = sr.ReadToEnd();
                                var item = SerializationHelper.XmlDeserialize<T>(text);

                                return item;
                            }
                        }
                    case DataFormat.Binary:
                        {
                            // IBinarySerializable is checked at run time, because the generic
                            // constraint only requires class and new().
                            var obj = new T() as IBinarySerializable;
                            if (obj == null)
                            {
                                throw new InvalidOperationException(string.Format("{0} does not implement IBinarySerializable", typeof(T)));
                            }

                            using (var sr = new BinaryReader(stream))
                            {
                                var schemaVersion = -1; // we send the schema version separately, because we need to send the DataEnvelope with schema version.
                                obj.Read(sr, ref schemaVersion);
                            }

                            return obj as T;
                        }
                    case DataFormat.Json:
                        {
                            using (var sr = new StreamReader(stream))
                            {
                                var json = sr.ReadToEnd();
                                // This branch calls JsonConvert with default settings, so the
                                // model binder, FailSafeEnumConverter and configSettings hook used
                                // by DeserializeJson do not apply here.
                                var item = JsonConvert.DeserializeObject<T>(json);
                                return item;
                            }
                        }
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Disposes the stream at the end like DeserializeStream. When compressed, that writes the
        /// GZip trailer and closes the caller's stream.
        /// </summary>
        public static void SerializeToStream<T>(this Stream stream, T obj, DataFormat format, bool compressed, int schemaVersionIfBinary = 0) where T : class, new()
        {
            if (compressed)
            {
                stream = new GZipOutputStream(stream);
            }

            using (stream)
            {
                switch (format)
                {
                    case DataFormat.Xml:
                        {
                            using (var sw = new StreamWriter(stream))
                            {
                                sw.Write(SerializationHelper.XmlSerialize(obj));
                                sw.Close();
                            }
                            break;
                        }
                    case DataFormat.Binary:
                        {
                            // A null obj is replaced with a new T, so Binary writes a default
                            // instance.
                            var serializable = (obj ?? new T()) as IBinarySerializable;
                            if (serializable == null)
                            {
                                throw new InvalidOperationException(string.Format("{0} does not implement IBinarySerializable", typeof(T)));
                            }

                            using (var sr = new BinaryWriter(stream))
                            {
                                serializable.Write(sr, schemaVersionIfBinary);
                            }
                            break;
                        }
                    case DataFormat.Json:
                        {
                            // Uses the shared JSON settings with indented output.
                            // SerializeJsonToStream closes the stream before the outer using
                            // disposes it.
                            SerializationHelper.SerializeJsonToStream(stream, obj);
                            break;
                        }
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Deep-copies by round-tripping through JSON with the shared settings. Only members that
        /// Json.NET serializes survive, and members that were null keep the values the new object's
        /// constructor gives them. Any type name written must pass the model binder on the way
        /// back.
        /// </summary>
        public static T JsonClone<T>(this T t)
        {
            return DeserializeJson<T>(SerializeJsonToString(t));
        }

        /// <summary>
        /// A string is written with StreamWriter's default UTF-8 encoding. The bytes are copied
        /// into a new MemoryStream positioned at 0, because disposing the writer closes mem. A byte
        /// array is wrapped directly without a copy, and any other type throws
        /// NotSupportedException.
        /// </summary>
        public static MemoryStream WrapInMemoryStream(object obj)
        {
            if (obj is string)
            {
                var mem = new MemoryStream();

                using (var sr = new StreamWriter(mem))
                {
                    sr.Write((string)obj);
                }

                return new MemoryStream(mem.ToArray());

            }
            if (obj is byte[])
            {
                return new MemoryStream(((byte[])obj));
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Save the provided object to file
        /// </summary>
        /// <param name="value">The variable to save</param>
        /// <param name="path">The storage file name to use</param>
        public static void SaveJson<T>(T value, string path)
        {
            // Uses a bare JsonSerializer, so none of the shared settings, binder or converters
            // apply. FileMode.Create overwrites any existing file.
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream stream = storage.OpenFile(path, FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(stream))
                    using (JsonTextWriter writer = new JsonTextWriter(sw))
                    {
                        JsonSerializer ser = new JsonSerializer();
                        ser.Serialize(writer, value);
                    }
                }
            }
        }

        /// <summary>
        /// Load the setting from the storage given the name
        /// </summary>
        /// <typeparam name="T">The type to be retrieved</typeparam>
        /// <param name="path">The setting name to be retrieve</param>
        /// <returns></returns>
        public static T LoadJson<T>(string path)
        {
            // FileMode.Open throws for a missing path; there is no null fallback as in
            // DeserializeJsonFromIsoStore. Deserialization uses default serializer settings.
            var retval = default(T);
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream stream = storage.OpenFile(path, FileMode.Open))
                {
                    using (StreamReader sr = new StreamReader(stream))
                    using (JsonTextReader reader = new JsonTextReader(sr))
                    {
                        JsonSerializer ser = new JsonSerializer();
                        retval = ser.Deserialize<T>(reader);
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Save the provided bytes to isostore
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="path"></param>
        public static void SaveBytes(byte[] bytes, string path)
        {
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream stream = storage.OpenFile(path, FileMode.Create))
                {
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        // Writes the raw bytes with no length prefix, so LoadBytes recovers them
                        // from the file length alone.
                        writer.Write(bytes, 0, bytes.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Load the bytes from isostore
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static byte[] LoadBytes(string path)
        {
            var bytes = new byte[0];
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream stream = storage.OpenFile(path, FileMode.Open))
                {
                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        // The file length is cast to int. The loop calls Read repeatedly because
                        // one call may return fewer bytes than asked for. A read of 0 ends it
                        // early, and any bytes not read stay zero.
                        var length = (int)reader.BaseStream.Length;
                        bytes = new byte[length];
                        int offset = 0;
                        int read = 0;
                        while (length > 0)
                        {
                            read = reader.Read(bytes, offset, length);
                            if (read <= 0)
                            {
                                break;
                            }
                            offset += read;
                            length -= read;
                        }
                    }
                }
            }

            return bytes;
        }

        /// <summary>
        /// Save the provided text to isostore
        /// </summary>
        /// <param name="text"></param>
        /// <param name="path"></param>
        public static void SaveText(string text, string path)
        {
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream stream = storage.OpenFile(path, FileMode.Create))
                {
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        // FileMode.Create overwrites any existing file. ReadAllTextFromIsoStore or
                        // LoadText read it back.
                        writer.Write(text);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike ReadAllTextFromIsoStore, a missing file throws instead of returning null. An
        /// empty file gives an empty string.
        /// </summary>
        public static string LoadText(string path)
        {
            var text = string.Empty;
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream stream = storage.OpenFile(path, FileMode.Open))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        text = reader.ReadToEnd();
                    }
                }
            }

            return text;
        }
    }
}
