// Stand-in for the phone's native album renderer (AlbumStoreComp): the delegate of one of its events.
namespace AlbumStoreComp
{
    public delegate void ContentRemovedHandler(object sender, string uri);
}
