// Stand-in for the phone's Windows.Foundation.TypedEventHandler<TSender, TResult> (Windows Runtime).
namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
