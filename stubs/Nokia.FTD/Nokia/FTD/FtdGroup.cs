// Stands in for the phone's native field-test bridge: a group of field-test readings; the bridge fills its items.
namespace Nokia.FTD
{
    public sealed class FtdGroup
    {
        internal FtdGroup(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public FtdItem[] Items { get; internal set; }
    }
}
