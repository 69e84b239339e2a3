/*
 * Lists the files inside one folder. FolderId goes into the path and is 0 if it was never set.
 */
namespace Ixnotia.Locker.Api.Files
{
    public class GetFolderContents : GetFileList
    {
        protected override string OperationPath
        {
            get { return string.Format("service/content/1/folders/{0}/", FolderId); }
        }

        public long FolderId { get; set; }   
    }
}
