namespace FenmeZa
{
    /// <summary>
    /// Where one file of an upload goes, as the server's reply gives it.
    /// </summary>
    public class FileUpload
    {
    }
}
