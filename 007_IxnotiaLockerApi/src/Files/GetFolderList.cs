/*
 * Fetches a page of folders from the content endpoint, using the inherited paging, sorting and
 * caching.
 */
using Ixnotia.Locker.Models;

namespace Ixnotia.Locker.Api.Files
{
    public class GetFolderList : GetPagedList<FolderList>
    {
        public GetFolderList() : base(Endpoints.Content)
        {
        }

        protected override string OperationPath
        {
            get { return "service/content/1/folders"; }
        }
    }
}
