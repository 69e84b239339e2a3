namespace FenmeZa
{
    /// <summary>
    /// One file that the server's reply offers for download.
    /// </summary>
    public class Downloads
    {
    }
}
