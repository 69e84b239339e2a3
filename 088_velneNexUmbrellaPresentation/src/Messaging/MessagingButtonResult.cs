/*
 * None is 0 and Canceled 1; Ok = 10 makes Cancel, Yes and No 11, 12 and 13.
 */
namespace velneNex.Umbrella.Presentation.Messaging
{
    public enum MessagingButtonResult
    {
        None,

        Canceled,

        Ok = 10,

        Cancel,

        Yes,

        No
    }
}
