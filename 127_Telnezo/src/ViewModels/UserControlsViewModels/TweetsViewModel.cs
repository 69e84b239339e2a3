/*
 * Fetches tweets from the Twitter service when created and exposes them as an observable
 * collection for binding.
 */
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telnezo.Common.Controllers;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Model;
using Telnezo.Services.Twitter;

namespace Telnezo.ViewModels.UserControlsViewModels
{
    public class TweetsViewModel : VMBase
    {
        private ObservableCollection<TweetItem> tweets;
        private ITwitterAPIService twitterService;
        public ObservableCollection<TweetItem> Tweets
        {
            get { return tweets; }
            set
            {
                tweets = value;
                RaisePropertyChanged("Tweets");
            }
        }
        public TweetsViewModel(ITwitterAPIService twitterService)
        {
            this.twitterService = twitterService;
            // InitializeData is async void and is not awaited, so Tweets stays null until the
            // fetch completes, and any error it throws does not reach the caller.
            InitializeData();
        }

        private async void InitializeData()
        {
            List<TweetItem> tempTweets = await twitterService.GetTweets();
            // A fresh collection is assigned, so bindings are notified through the Tweets property
            // change.
            Tweets = new ObservableCollection<TweetItem>(tempTweets);
        }
    }
}
