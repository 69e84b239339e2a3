/*
 * Reads a JSON array as strings, handing each element to ReadValue, whose out character lets the
 * base class know whether a separator was consumed.
 */
namespace Umbrella.Web.Serialization.Json
{
    class ValueCollectionReader : CollectionReader<string>
    {
        public ValueCollectionReader(JsonReader reader)
            : base(reader)
        {
        }

        public override string Read(JsonReader reader, char firstChar, out char? overChar)
        {
            return reader.ReadValue(firstChar, out overChar);
        }
    }
}
