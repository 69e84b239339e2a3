namespace FenmeZa
{
    /// <summary>
    /// A record's custom fields.
    /// </summary>
    public class CustomFields
    {
    }
}
