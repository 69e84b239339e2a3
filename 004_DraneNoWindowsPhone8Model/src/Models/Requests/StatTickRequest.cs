/*
 * Personalized request that reports a count of elapsed seconds.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class StatTickRequest : PersonalizedRequest
    {
        public int ElapsedSeconds { get; set; }
    }
}
