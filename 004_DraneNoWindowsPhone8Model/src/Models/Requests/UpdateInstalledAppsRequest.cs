/*
 * Personalized request that sends the added and removed installed apps as a JSON content body.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class UpdateInstalledAppsRequest : PersonalizedRequest
    {
        [RequestContent]
        public JsonContent<UpdateInstalledAppsRequestBody> Body { get; set; }
    }
}
