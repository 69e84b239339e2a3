namespace CyvoTro
{
    /// <summary>
    /// A row model that lists sort and group by: the text it is compared on.
    /// </summary>
    public interface ILLComparableModel
    {
        string getComparableProperty();
    }
}
