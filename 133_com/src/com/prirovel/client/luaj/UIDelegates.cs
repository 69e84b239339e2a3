/*
 * Delegates taking any number of arguments; only the call form returns a value.
 */
namespace com.prirovel.client.luaj
{
    public delegate object UICallDelegate(params object[] arg);

    public delegate void UIQueueDelegate(params object[] arg);
}
