/*
 * Opens the system map downloader or map updater task. A TypeInitializationException whose inner
 * exception is an IOException is swallowed, so the call just does nothing; any other
 * initialization failure is thrown again to the caller.
 */
#region Using Directives

using System;
using System.IO;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

#endregion Using Directives

namespace Drive.Presenters.CommonActions
{
    public class OpenMapTaskAction
    {
        public void OpenMapDownloaderTask()
        {
            try
            {
                var task = new MapDownloaderTask();
                task.Show();
            }
            catch (TypeInitializationException ex)
            {
                // Only an IOException inside the type initialization failure is tolerated here.
                if (!(ex.InnerException is IOException))
                {
                    throw ex;
                }
            }
        }

        public void OpenMapUpdaterTask()
        {
            try
            {
                var task = new MapUpdaterTask();
                task.Show();
            }
            catch (TypeInitializationException ex)
            {
                if (!(ex.InnerException is IOException))
                {
                    throw ex;
                }
            }
        }
    }
}
