/*
 * Groups a notification endpoint and a home endpoint, both built over the same IApi instance that
 * is also handed to the base class.
 */
using DraneNo.WindowsPhone8.Model.Models;

namespace DraneNo.WindowsPhone8.BackgroundTask.MinimalApi
{
    public class DraneNoAPIV3 : DraneNoAPIV3Base
    {
        public readonly NotificationAPI Notification;

        public DraneNoAPIV3(IApi api) : base(api)
        {
            Notification = new NotificationAPI(api);
            Home = new HomeAPI(api);
        }

        public HomeAPI Home { get; set; }
    }
}
