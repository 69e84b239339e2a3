namespace Alrovia.Foundation.Network
{
    /// <summary>
    /// What went wrong with a request: a message describing it.
    /// </summary>
    public class Error
    {
        public string Message { get; set; }
    }
}
