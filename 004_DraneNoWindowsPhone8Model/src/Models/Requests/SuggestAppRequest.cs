/*
 * Personalized request that suggests an app by title and string app id, with a free-text comment.
 */
using System;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class SuggestAppRequest : PersonalizedRequest
    {
        public string Title { get; set; }

        public string Comment
        {
            get;
            set;
        }

        public String AppID { get; set; }
    }
}
