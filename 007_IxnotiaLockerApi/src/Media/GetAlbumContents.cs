/*
 * Lists the media inside one album, with AlbumId placed in the path.
 */
namespace Ixnotia.Locker.Api.Media
{
    public class GetAlbumContents : GetMediaList
    {
        protected override string OperationPath
        {
            get { return string.Format("service/content/1/albums/{0}/", AlbumId); }
        }

        public long AlbumId { get; set; }
    }
}
