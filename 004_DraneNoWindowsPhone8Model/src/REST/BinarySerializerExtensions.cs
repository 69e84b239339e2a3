/*
 * Reads and writes a compact binary format over BinaryWriter and BinaryReader, for types that
 * implement IBinarySerializable. Nothing in the stream names a type, so writers and readers come
 * in matching pairs and must be called in the same order. WriteGeneric picks an encoding from the
 * runtime type, and ReadGeneric or ReadPrimitive pick the decoding from the requested type.
 * Collections are written as an int count followed by the items, and nullable values as a bool
 * presence flag followed by the value. Two global switches on SerializationHelper, one for lists
 * and one for dates, change the byte layout, so data must be read under the same settings it was
 * written with.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;
using System.Linq;

namespace DraneNo.WindowsPhone8.Model.REST
{
    public static class BinarySerializerExtensions
    {
        /// <summary>
        /// Runs the object's own Write against an in-memory stream and returns the bytes it
        /// produced; schemaVersion is passed through unchanged so the object can choose its layout.
        /// </summary>
        public static byte[] Serialize(this IBinarySerializable serializable, int schemaVersion = 0)
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    serializable.Write(bw, schemaVersion);
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Writes the count and then each item; a null list is written as count -1 so that
        /// ReadList&lt;T&gt; can return null instead of an empty list.
        /// </summary>
        public static void WriteList<T>(this BinaryWriter writer, List<T> list, int schemaVersion)
        {
            if (list != null)
            {
                writer.Write(list.Count);
                foreach (var item in list)
                {
                    // In legacy mode each item is cast to IBinarySerializable and written without
                    // a presence flag, while WriteGeneric puts a bool flag before such objects, so
                    // the two modes give different bytes and ReadList<T> checks the same switch.
                    if (SerializationHelper.LegacyListSerialization)
                    {
                        (item as IBinarySerializable).Write(writer, schemaVersion);
                    }
                    else
                    {
                        WriteGeneric(writer, item, schemaVersion);
                    }
                }
            }
            else
            {
                writer.Write(-1);
            }
        }

        /// <summary>
        /// Each pair is written as Item1 then Item2 through WriteGeneric, the order ReadListTuple
        /// reads them back in; a null list gives count -1.
        /// </summary>
        public static void WriteListTuple<T1, T2>(this BinaryWriter writer, List<Tuple<T1, T2>> list, int schemaVersion)
        {
            if (list != null)
            {
                writer.Write(list.Count);
                foreach (var item in list)
                {
                    WriteGeneric(writer, item.Item1, schemaVersion);
                    WriteGeneric(writer, item.Item2, schemaVersion);
                }
            }
            else
            {
                writer.Write(-1);
            }
        }

        /// <summary>
        /// Unlike WriteList, a null linked list is written as count 0, so ReadLinkedList reads it
        /// back as an empty list, not null.
        /// </summary>
        public static void WriteLinkedList<T>(this BinaryWriter writer, LinkedList<T> list, int schemaVersion)
        {
            if (list != null)
            {
                writer.Write(list.Count);
                foreach (var item in list)
                {
                    WriteGeneric(writer, item, schemaVersion);
                }
            }
            else
            {
                writer.Write(0);
            }
        }

        /// <summary>
        /// The count is written as given and not counted from items, so the caller must pass
        /// exactly the number of elements the sequence yields. For example, itemsCount 3 with a
        /// two-item sequence leaves the reader expecting one more item, and every later read is
        /// misaligned.
        /// </summary>
        public static void WriteListAsEnumerable<T>(this BinaryWriter writer, int itemsCount, IEnumerable<T> items, int schemaVersion)
        {
            writer.Write(itemsCount);
            foreach (var item in items)
            {
                WriteGeneric(writer, item, schemaVersion);
            }
        }

        /// <summary>
        /// A null array is written as count 0, and ReadArray returns an empty array for it.
        /// </summary>
        public static void WriteArray<T>(this BinaryWriter writer, T[] list, int schemaVersion)
        {
            if (list != null)
            {
                writer.Write(list.Length);
                foreach (var item in list)
                {
                    WriteGeneric(writer, item, schemaVersion);
                }
            }
            else
            {
                writer.Write(0);
            }
        }

        /// <summary>
        /// String-only form: each item is a length-prefixed BinaryWriter string with no presence
        /// flag, and a null list gives count -1, matching the non-generic ReadList.
        /// </summary>
        public static void WriteList(this BinaryWriter writer, List<string> list)
        {
            if (list != null)
            {
                writer.Write(list.Count);
                foreach (var item in list)
                {
                    writer.Write(item);
                }
            }
            else
            {
                writer.Write(-1);
            }
        }

        /// <summary>
        /// Writes a bool presence flag before the object so that Read&lt;T&gt; can return default
        /// for null; the flag takes one byte.
        /// </summary>
        public static void Write<T>(this BinaryWriter writer, T value, int schemaVersion)
            where T : IBinarySerializable
        {
            if (value != null)
            {
                writer.Write(true);
                value.Write(writer, schemaVersion);
            }
            else
            {
                writer.Write(false);
            }
        }

        /// <summary>
        /// The non-legacy layout is an int DateTimeKind followed by 64-bit ticks, 12 bytes in all;
        /// ReadDateTime checks the same switch to decode it.
        /// </summary>
        public static void Write(this BinaryWriter writer, DateTime value)
        {
            if (SerializationHelper.LegacyDateTimeSerialization)
            {
                WriteDateTimeLegacy(writer, value);
            }
            else
            {
                writer.Write((int)value.Kind);
                writer.Write(value.Ticks);
            }
        }

        /// <summary>
        /// Writes only the ticks, so the Kind is lost and ReadDateTimeLegacy rebuilds the value
        /// with Kind Unspecified; a UTC time comes back with the same ticks but without the UTC
        /// marking.
        /// </summary>
        public static void WriteDateTimeLegacy(this BinaryWriter writer, DateTime value)
        {
            writer.Write(value.Ticks);
        }

        /// <summary>
        /// Null is written as an empty string, so a null reads back as empty; WriteStringNew is the
        /// form that keeps null.
        /// </summary>
        public static void WriteString(this BinaryWriter writer, string value)
        {
            writer.Write(value ?? string.Empty);
        }

        /// <summary>
        /// Writes a bool flag, then the string only when it is present; ReadStringNew mirrors this
        /// and returns null when the flag is false.
        /// </summary>
        public static void WriteStringNew(this BinaryWriter writer, string value)
        {
            writer.Write(value != null);
            if (value != null)
                writer.Write(value);
        }

        /// <summary>
        /// The flag comes first, then the value through WriteGeneric; ReadNullable reads the value
        /// with ReadPrimitive, so T must be one of the types ReadPrimitive handles.
        /// </summary>
        public static void WriteNullable<T>(this BinaryWriter writer, T? value, int schemaVersion)
            where T : struct
        {
            if (value.HasValue)
            {
                writer.Write(true);
                writer.WriteGeneric(value.Value, schemaVersion);
            }
            else
            {
                writer.Write(false);
            }
        }

        /// <summary>
        /// Passes -1 as the schema version; the primitive branches of WriteGeneric do not use it.
        /// </summary>
        public static void WriteNullable<T>(this BinaryWriter writer, T? value)
            where T : struct
        {
            writer.WriteNullable(value, -1);
        }

        public static T? ReadNullable<T>(this BinaryReader reader)
            where T : struct
        {
            var hasValue = reader.ReadBoolean();
            if (hasValue)
            {
                return reader.ReadPrimitive<T>();
            }
            return null;
        }

        /// <summary>
        /// Writes the enum as its underlying integer, 4 bytes for int-based and 8 for long-based
        /// enums; any other underlying type, such as byte or short, throws NotSupportedException.
        /// </summary>
        public static void WriteEnum(this BinaryWriter writer, object value)
        {
            Type enumType = Enum.GetUnderlyingType(value.GetType());
            if (enumType == typeof(int))
            {
                writer.Write((int)value);
            }
            else if (enumType == typeof(long))
            {
                writer.Write((long)value);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Reads the width WriteEnum wrote, chosen from T's underlying type, then casts through
        /// object back to the enum.
        /// </summary>
        public static T ReadEnum<T>(this BinaryReader reader)
        {
            Type enumType = Enum.GetUnderlyingType(typeof(T));
            if (enumType == typeof(int))
            {
                return (T)(object)reader.ReadInt32();
            }
            else if (enumType == typeof(long))
            {
                return (T)(object)reader.ReadInt64();
            }

            throw new NotSupportedException();
        }

        public static string ReadStringNew(this BinaryReader reader)
        {
            if (reader.ReadBoolean())
                return reader.ReadString();
            return null;
        }

        /// <summary>
        /// Tests the runtime type in a fixed order, and the order matters: string and byte[] come
        /// before IEnumerable because both are enumerable, and a boxed enum fails the int test, so
        /// enums reach the Enum branch. No type tag is written, so the reader must ask for the same
        /// type.
        /// </summary>
        public static void WriteGeneric(this BinaryWriter writer, object value, int schemaVersion)
        {
            if (value is string)
            {
                writer.WriteString((string)value);
            }
            else if (value is int)
            {
                writer.Write((int)value);
            }
            else if (value is short)
            {
                writer.Write((short)value);
            }
            else if (value is long)
            {
                writer.Write((long)value);
            }
            else if (value is uint)
            {
                writer.Write((uint)value);
            }
            else if (value is ushort)
            {
                writer.Write((ushort)value);
            }
            else if (value is ulong)
            {
                writer.Write((ulong)value);
            }
            else if (value is double)
            {
                writer.Write((double)value);
            }
            else if (value is float)
            {
                writer.Write((float)value);
            }
            else if (value is DateTime)
            {
                // Goes through the DateTime overload above, so the legacy date switch applies here
                // too.
                writer.Write((DateTime)value);
            }
            else if (value is DateTime?)
            {
                writer.WriteNullable<DateTime>((DateTime?)value, schemaVersion);
            }
            else if (value is decimal)
            {
                writer.Write((decimal)value);
            }
            else if (value is byte)
            {
                writer.Write((byte)value);
            }
            else if (value is char)
            {
                writer.Write((char)value);
            }
            else if (value is int?)
            {
                writer.WriteNullable<int>((int?)value, schemaVersion);
            }
            else if (value is short?)
            {
                writer.WriteNullable<short>((short?)value, schemaVersion);
            }
            else if (value is long?)
            {
                writer.WriteNullable<long>((long?)value, schemaVersion);
            }
            else if (value is uint?)
            {
                writer.WriteNullable<uint>((uint?)value, schemaVersion);
            }
            else if (value is ushort?)
            {
                writer.WriteNullable<ushort>((ushort?)value, schemaVersion);
            }
            else if (value is ulong?)
            {
                writer.WriteNullable<ulong>((ulong?)value, schemaVersion);
            }
            else if (value is decimal?)
            {
                writer.WriteNullable<decimal>((decimal?)value, schemaVersion);
            }
            else if (value is float?)
            {
                writer.WriteNullable<float>((float?)value, schemaVersion);
            }
            else if (value is double?)
            {
                writer.WriteNullable<double>((double?)value, schemaVersion);
            }
            else if (value is byte?)
            {
                writer.WriteNullable<byte>((byte?)value, schemaVersion);
            }
            else if (value is char?)
            {
                writer.WriteNullable<char>((char?)value, schemaVersion);
            }
            else if (value is byte[])
            {
                // BinaryWriter writes the raw bytes with no length prefix, so the reader must
                // already know how many to read.
                writer.Write((byte[])value);
            }
            else if (value is bool)
            {
                writer.Write((bool)value);
            }
            else if (value is bool?)
            {
                writer.WriteNullable<bool>((bool?)value, schemaVersion);
            }
            else if (value is Guid)
            {
                // Writes the 16 bytes of Guid.ToByteArray, which ReadGuid reads back.
                writer.WriteGuid((Guid)value);
            }
            else if (value is Enum)
            {
                writer.WriteEnum(value);
            }
            else if (value is IBinarySerializable)
            {
                // Goes through Write<T>, so a presence flag comes before the object; on the read
                // side ReadBinarySerializable expects that flag.
                writer.Write(value as IBinarySerializable, schemaVersion);
            }
            else if (value is System.Collections.IEnumerable)
            {
                // Any other sequence is copied into a List<object> and written with WriteList: the
                // count, then each element dispatched again by its own runtime type.
                writer.WriteList((value as System.Collections.IEnumerable).Cast<object>().ToList(), schemaVersion);
            }
            else
            {
                // Types with no branch, such as other structs or classes, throw
                // NotSupportedException naming the type.
                throw new NotSupportedException(string.Format("Invalid type: {0}", value.GetType()));
            }
        }

        /// <summary>
        /// Maps the requested type to a reader call that mirrors WriteGeneric's encodings;
        /// List&lt;T&gt; is read through reflection, and IBinarySerializable types are read with a
        /// presence flag. Primitive types are matched by exact type, so a nullable type such as
        /// int? matches no branch and reaches the final throw.
        /// </summary>
        public static T ReadGeneric<T>(this BinaryReader reader, int schemaVersion) where T : new()
        {
            if (typeof(T) == typeof(string))
            {
                return (T)(object)reader.ReadString();
            }
            else if (typeof(T) == typeof(int))
            {
                return (T)(object)reader.ReadInt32();
            }
            else if (typeof(T) == typeof(short))
            {
                return (T)(object)reader.ReadInt16();
            }
            else if (typeof(T) == typeof(long))
            {
                return (T)(object)reader.ReadInt64();
            }
            else if (typeof(T) == typeof(uint))
            {
                return (T)(object)reader.ReadUInt32();
            }
            else if (typeof(T) == typeof(ushort))
            {
                return (T)(object)reader.ReadUInt16();
            }
            else if (typeof(T) == typeof(ulong))
            {
                return (T)(object)reader.ReadUInt64();
            }
            else if (typeof(T) == typeof(decimal))
            {
                return (T)(object)reader.ReadDecimal();
            }
            else if (typeof(T) == typeof(double))
            {
                return (T)(object)reader.ReadDouble();
            }
            else if (typeof(T) == typeof(float))
            {
                return (T)(object)reader.ReadSingle();
            }
            else if (typeof(T) == typeof(byte))
            {
                return (T)(object)reader.ReadByte();
            }
            else if (typeof(T) == typeof(char))
            {
                return (T)(object)reader.ReadChar();
            }
            else if (typeof(T) == typeof(bool))
            {
                return (T)(object)reader.ReadBoolean();
            }
            else if (typeof(T) == typeof(DateTime))
            {
                return (T)(object)reader.ReadDateTime();
            }
            else if (typeof(T) == typeof(Guid))
            {
                return (T)(object)reader.ReadGuid();
            }
            else if (typeof(T).IsGenericType && typeof(T).GetGenericTypeDefinition() == typeof(List<>))
            {
                // A List<X> is read by calling ReadList<X> through reflection, because X is only
                // known at run time here.
                return (T)ReadListOfType(reader, typeof(T).GetGenericArguments()[0], schemaVersion);
            }
            else if (typeof(T).IsEnum)
            {
                return reader.ReadEnum<T>();
            }
            else if (typeof(IBinarySerializable).IsAssignableFrom(typeof(T)))
            {
                return reader.ReadBinarySerializable<T>(schemaVersion);
            }

            throw new NotSupportedException(string.Format("Invalid type: {0}", typeof(T)));
        }

        /// <summary>
        /// Same mapping as ReadGeneric but without list or IBinarySerializable support and without
        /// a schema version; ReadNullable uses it for the value behind the flag.
        /// </summary>
        public static T ReadPrimitive<T>(this BinaryReader reader) where T : new()
        {
            if (typeof(T) == typeof(string))
            {
                return (T)(object)reader.ReadString();
            }
            else if (typeof(T) == typeof(int))
            {
                return (T)(object)reader.ReadInt32();
            }
            else if (typeof(T) == typeof(short))
            {
                return (T)(object)reader.ReadInt16();
            }
            else if (typeof(T) == typeof(long))
            {
                return (T)(object)reader.ReadInt64();
            }
            else if (typeof(T) == typeof(uint))
            {
                return (T)(object)reader.ReadUInt32();
            }
            else if (typeof(T) == typeof(ushort))
            {
                return (T)(object)reader.ReadUInt16();
            }
            else if (typeof(T) == typeof(ulong))
            {
                return (T)(object)reader.ReadUInt64();
            }
            else if (typeof(T) == typeof(decimal))
            {
                return (T)(object)reader.ReadDecimal();
            }
            else if (typeof(T) == typeof(double))
            {
                return (T)(object)reader.ReadDouble();
            }
            else if (typeof(T) == typeof(float))
            {
                return (T)(object)reader.ReadSingle();
            }
            else if (typeof(T) == typeof(byte))
            {
                return (T)(object)reader.ReadByte();
            }
            else if (typeof(T) == typeof(char))
            {
                return (T)(object)reader.ReadChar();
            }
            else if (typeof(T) == typeof(bool))
            {
                return (T)(object)reader.ReadBoolean();
            }
            else if (typeof(T) == typeof(DateTime))
            {
                return (T)(object)reader.ReadDateTime();
            }
            else if (typeof(T) == typeof(Guid))
            {
                return (T)(object)reader.ReadGuid();
            }
            else if (typeof(T).IsEnum)
            {
                return reader.ReadEnum<T>();
            }

            throw new NotSupportedException(string.Format("Invalid type: {0}", typeof(T)));
        }

        /// <summary>
        /// Reads the presence flag written by Write&lt;T&gt;; when it is false the method returns
        /// default, which is null for a class.
        /// </summary>
        public static T Read<T>(this BinaryReader reader, int schemaVersion)
            where T : IBinarySerializable, new()
        {
            var hasValue = reader.ReadBoolean();
            if (hasValue)
            {
                // For a value type default(T) is not null, so the struct's default value is filled
                // in; for a class a new instance is constructed.
                var instance = default(T) != null ? default(T) : new T();
                // schemaVersion is passed by ref so Read can change it, but the change stays
                // inside this call.
                instance.Read(reader, ref schemaVersion);
                return instance;
            }
            return default(T);
        }

        /// <summary>
        /// Like Read&lt;T&gt;, but the interface is checked at run time because ReadGeneric cannot
        /// constrain T to IBinarySerializable; a type without it throws InvalidOperationException
        /// after the flag has already been consumed.
        /// </summary>
        private static T ReadBinarySerializable<T>(this BinaryReader reader, int schemaVersion)
            where T : new()
        {
            var hasValue = reader.ReadBoolean();
            if (hasValue)
            {
                var instance = default(T) != null ? default(T) : new T();
                var binarySerializable = instance as IBinarySerializable;
                if (binarySerializable == null)
                {
                    throw new InvalidOperationException(string.Format("Type {0} does not implement IBinarySerializable", typeof(T)));
                }

                binarySerializable.Read(reader, ref schemaVersion);
                return (T)binarySerializable;
            }
            return default(T);
        }

        /// <summary>
        /// Returns a List of itemType boxed as object, which ReadGeneric casts to T.
        /// </summary>
        private static object ReadListOfType(BinaryReader reader, Type itemType, int schemaVersion)
        {
            // Strings have no parameterless constructor for ReadList<T>; they are read as WriteString wrote them.
            if (itemType == typeof(string))
                return reader.ReadList();
            // The first public generic method definition named ReadList is ReadList<T>; the string
            // ReadList is not generic, so it is passed over.
            var method = typeof(BinarySerializerExtensions).GetMethods()
                .First(m => m.Name == "ReadList" && m.IsGenericMethodDefinition);
            // Invoked as a static call, with the reader as the extension method's first argument.
            return method.MakeGenericMethod(itemType).Invoke(null, new object[] { reader, schemaVersion });
        }

        /// <summary>
        /// A count above zero reads that many strings, zero gives an empty list, and a negative
        /// count (the -1 written for null) gives null.
        /// </summary>
        public static List<string> ReadList(this BinaryReader reader)
        {
            var count = reader.ReadInt32();
            if (count > 0)
            {
                var list = new List<string>();
                for (int i = 0; i < count; i++)
                {
                    list.Add(reader.ReadString());
                }

                return list;
            }
            else if (count == 0)
            {
                return new List<string>();
            }

            return null;
        }

        /// <summary>
        /// Decodes each pair as T1 then T2 through ReadGeneric, with the same count rules as
        /// ReadList: zero gives an empty list and a negative count gives null.
        /// </summary>
        public static List<Tuple<T1, T2>> ReadListTuple<T1, T2>(this BinaryReader reader, int schemaVersion)
            where T1 : new()
            where T2 : new()
        {
            var count = reader.ReadInt32();
            if (count > 0)
            {
                var list = new List<Tuple<T1, T2>>();
                for (int i = 0; i < count; i++)
                {
                    var item1 = reader.ReadGeneric<T1>(schemaVersion);
                    var item2 = reader.ReadGeneric<T2>(schemaVersion);
                    list.Add(Tuple.Create(item1, item2));
                }

                return list;
            }
            else if (count == 0)
            {
                return new List<Tuple<T1, T2>>();
            }

            return null;
        }

        /// <summary>
        /// A positive count reads that many items, zero gives an empty list, and a negative count
        /// gives null, matching the -1 WriteList writes for null.
        /// </summary>
        public static List<T> ReadList<T>(this BinaryReader reader, int schemaVersion)
            where T : new()
        {
            var count = reader.ReadInt32();
            if (count > 0)
            {
                var list = new List<T>();
                for (int i = 0; i < count; i++)
                {
                    // Legacy items carry no presence flag, matching WriteList in legacy mode, so
                    // each is read straight into a new instance; the other branch goes through
                    // ReadGeneric, which reads the flag first for IBinarySerializable items.
                    if (SerializationHelper.LegacyListSerialization)
                    {
                        var instance = default(T) != null ? default(T) : new T();
                        var iBinarySerializable = instance as IBinarySerializable;
                        iBinarySerializable.Read(reader, ref schemaVersion);
                        list.Add((T)iBinarySerializable);
                    }
                    else
                    {
                        var instance = reader.ReadGeneric<T>(schemaVersion);
                        list.Add(instance);
                    }
                }

                return list;
            }
            else if (count == 0)
            {
                return new List<T>();
            }

            return null;
        }

        /// <summary>
        /// Reads a presence flag, then an int count and that many bytes through ReadArray; returns
        /// null when the flag is false.
        /// </summary>
        public static Binary ReadBinary(this BinaryReader reader)
        {
            var hasValue = reader.ReadBoolean();
            if (hasValue)
            {
                var byteArray = reader.ReadArray<byte>(0);
                return new Binary(byteArray);
            }

            return null;
        }

        /// <summary>
        /// A count of zero or below gives an empty array, never null.
        /// </summary>
        public static T[] ReadArray<T>(this BinaryReader reader, int schemaVersion)
            where T : new()
        {
            var count = reader.ReadInt32();

            if (count > 0)
            {
                var list = new T[count];

                for (int i = 0; i < count; i++)
                {
                    var instance = reader.ReadGeneric<T>(schemaVersion);
                    list[i] = instance;
                }

                return list;
            }

            return new T[0];
        }

        /// <summary>
        /// Must run under the same legacy switch as the matching write, because the two layouts
        /// differ by the 4-byte Kind field.
        /// </summary>
        public static DateTime ReadDateTime(this BinaryReader reader)
        {
            if (SerializationHelper.LegacyDateTimeSerialization)
            {
                return reader.ReadDateTimeLegacy();
            }
            else
            {
                var kind = (DateTimeKind)reader.ReadInt32();
                var ticks = reader.ReadInt64();
                return new DateTime(ticks, kind);
            }
        }

        public static DateTime ReadDateTimeLegacy(this BinaryReader reader)
        {
            var ticks = reader.ReadInt64();
            return new DateTime(ticks);
        }

        /// <summary>
        /// Reads exactly 16 bytes, the size WriteGuid writes.
        /// </summary>
        public static Guid ReadGuid(this BinaryReader reader)
        {
            return new Guid(reader.ReadBytes(16));
        }

        public static void WriteGuid(this BinaryWriter writer, Guid guid)
        {
            writer.Write(guid.ToByteArray());
        }

        /// <summary>
        /// Always returns a list; a count of zero or below gives an empty one.
        /// </summary>
        public static LinkedList<T> ReadLinkedList<T>(this BinaryReader reader, int schemaVersion)
            where T : new()
        {
            var count = reader.ReadInt32();
            var list = new LinkedList<T>();
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    var instance = reader.ReadGeneric<T>(schemaVersion);
                    list.AddLast(instance);
                }
            }

            return list;
        }


        /// <summary>
        /// As an iterator, this reads nothing until the sequence is enumerated and then reads each
        /// item as it is yielded. The caller must enumerate it fully before reading anything else
        /// from the reader, or the next field is misread. A count of zero or below yields nothing.
        /// </summary>
        public static IEnumerable<T> ReadListAsEnumerable<T>(this BinaryReader reader, int schemaVersion)
            where T : new()
        {
            var count = reader.ReadInt32();
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    var instance = reader.ReadGeneric<T>(schemaVersion);
                    yield return instance;
                }
            }
        }
    }
}
