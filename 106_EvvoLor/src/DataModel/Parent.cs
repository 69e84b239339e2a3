namespace EvvoLor.DataModel
{
    /// <summary>The object a child object belongs to: its id and model name.</summary>
    public class Parent
    {
        public string id { get; set; }
        public string type { get; set; }
    }
}
