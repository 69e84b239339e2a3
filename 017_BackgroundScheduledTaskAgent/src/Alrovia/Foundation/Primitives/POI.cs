namespace Alrovia.Foundation.Primitives
{
    /// <summary>
    /// A place the user saved, such as home or work: its address.
    /// </summary>
    public class POI
    {
        public Address Address { get; set; }
    }
}
