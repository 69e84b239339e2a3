/*
 * Stages of a video upload, from pending to completed or error; None and Uploaded are aliases of
 * PendingUpload and Publised.
 */
using Telnezo.Common.Model.Binding;
using Telnezo.Common.Setup;

namespace Telnezo.Common.Model
{
    public enum VideoUploadState
    {
        //待上传
        PendingUpload,
        //正在上传
        Uploading,
        //上传已经发布，服务器端可见
        Publised,
        //上传完成
        Completed,
        //上传错误
        Error,
        None = PendingUpload,
        Uploaded = Publised,
    }
}
