// Replaces the usage-analytics SDK's DataField: one named value of a recorded task event.
namespace Nokia.Analytics
{
    public sealed class DataField
    {
        public DataField(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
