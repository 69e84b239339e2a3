/*
 * Wraps a single value, a list of items or a string so each can be passed wherever an
 * IBinarySerializable is expected. Each Write and Read forwards to one writer or reader helper and
 * writes nothing else itself; Read replaces Value with what it reads.
 */
using System.IO;
using System.Collections.Generic;

namespace DraneNo.WindowsPhone8.Model.REST
{
    public class BinaryWrapper<T> : IBinarySerializable
        where T : new()
    {
        public T Value { get; set; }

        public BinaryWrapper(T value)
        {
            this.Value = value;
        }

        /// <summary>
        /// The parameterless constructor lets the type meet a new() constraint, so it can be
        /// created empty and then filled by Read.
        /// </summary>
        public BinaryWrapper()
        { }

        public void Write(BinaryWriter writer, int schemaVersion)
        {
            writer.WriteGeneric(this.Value, schemaVersion);
        }

        /// <summary>
        /// schemaVersion goes to ReadGeneric by value, so the caller's version is never changed
        /// here.
        /// </summary>
        public void Read(BinaryReader reader, ref int schemaVersion)
        {
            this.Value = reader.ReadGeneric<T>(schemaVersion);
        }

        public static BinaryWrapper<TValue> Create<TValue>(TValue value)
            where TValue : new()
        {
            return new BinaryWrapper<TValue>(value);
        }

        /// <summary>
        /// string has no parameterless constructor, so it can't meet TValue : new(); this overload
        /// sends strings to StringWrapper instead.
        /// </summary>
        public static StringWrapper Create(string value)
        {
            return new StringWrapper(value);
        }
    }

    public class BinaryListWrapper<T> : IBinarySerializable
        where T : IBinarySerializable, new()
    {
        public List<T> Value { get; set; }

        public BinaryListWrapper(List<T> value)
        {
            this.Value = value;
        }

        public BinaryListWrapper()
        { }

        public void Write(BinaryWriter writer, int schemaVersion)
        {
            writer.WriteList(this.Value, schemaVersion);
        }

        public void Read(BinaryReader reader, ref int schemaVersion)
        {
            this.Value = reader.ReadList<T>(schemaVersion);
        }

        /// <summary>
        /// These factories return BinaryWrapper, not a list wrapper, and ignore the enclosing T,
        /// which a call must still name.
        /// </summary>
        public static BinaryWrapper<TValue> Create<TValue>(TValue value)
            where TValue : new()
        {
            return new BinaryWrapper<TValue>(value);
        }

        public static StringWrapper Create(string value)
        {
            return new StringWrapper(value);
        }
    }

    public class StringWrapper : IBinarySerializable
    {
        public string Value { get; set; }

        public StringWrapper(string value)
        {
            this.Value = value;
        }

        public StringWrapper()
        { }

        public void Write(BinaryWriter writer, int schemaVersion)
        {
            writer.WriteString(this.Value);
        }

        /// <summary>
        /// schemaVersion is ignored and left as passed.
        /// </summary>
        public void Read(BinaryReader reader, ref int schemaVersion)
        {
            this.Value = reader.ReadString();
        }
    }
}
