namespace FenmeZa
{
    /// <summary>
    /// The unencrypted data that travels beside a record.
    /// </summary>
    public class Udata
    {
    }
}
