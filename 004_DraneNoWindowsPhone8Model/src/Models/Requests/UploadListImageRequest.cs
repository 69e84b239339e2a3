/*
 * Carries the same image payload as UploadImageRequest, but is based on ListRequest instead of
 * PersonalizedRequest.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class UploadListImageRequest : ListRequest
    {
        [Required]
        [RequestContent]
        public ImageContent Image { get; set; }
    }
}
