/*
 * Opens a URL in the phone's web browser task. NavigateToAsync wraps the same call in a deferred
 * observable, so the browser opens only when the result is subscribed to.
 */
using System;
using System.Windows;
using System.Reactive.Linq;

using Microsoft.Phone.Tasks;
using Microsoft.Practices.ServiceLocation;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Utilities.Tasks.Browser;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Browser
{
    public class Browser : IBrowser
    {
        public void NavigateTo(Uri url)
        {
            var task = new WebBrowserTask { Uri = url };
            task.Show();
        }

        public IAsyncValue<bool> NavigateToAsync(Uri url)
        {
            return
                Observable.Defer(() =>
                                    {
                                        NavigateTo(url);
                                        // Yields true once the task has been shown, on the
                                        // immediate scheduler. The value says nothing about what
                                        // the user then did in the browser.
                                        return AsyncValue.Return(true, ServiceLocator.Current.GetInstance<ISchedulers>().Immediate);
                                    })
                    .AsAsyncValue();
        }

    }
}
