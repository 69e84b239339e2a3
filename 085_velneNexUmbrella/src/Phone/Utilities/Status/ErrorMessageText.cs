/*
 * Holds the title and body text of an error message as two settable strings.
 */
namespace velneNex.Umbrella.Phone.Utilities.Status
{
    public class ErrorMessageText
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
