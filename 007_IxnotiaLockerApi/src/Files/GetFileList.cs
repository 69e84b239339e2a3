/*
 * Fetches a page of files from the content endpoint, with paging, sorting and caching inherited
 * from GetPagedList.
 */
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Files
{
    public class GetFileList : GetPagedList<FileList>
    {   
        public GetFileList() : base(Endpoints.Content)
        {
        }

        protected override string OperationPath
        {
            get { return "service/content/1/files"; }
        }
    }
}
