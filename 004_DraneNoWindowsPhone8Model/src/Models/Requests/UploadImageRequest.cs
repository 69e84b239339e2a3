/*
 * Personalized request that sends a required image as the request content.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class UploadImageRequest : PersonalizedRequest
    {
        [Required]
        [RequestContent]
        public ImageContent Image { get; set; }
    }
}
