// Stands in for the phone's Microsoft.Xna.Framework.GamerServices.Guide (Microsoft.Xna.Framework.GamerServices.dll):
// a message box is recorded for the host to print and closes, after the caller returns, with the host's
// answer (a button index: Answer, else HostRecords.Answer) or with none, as when the user presses Back.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Phone;
using PhoneHostRuntime;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private static int open;

        /// <summary>The host's answer to a box (title, text, buttons): the index of the button the user presses, or
        /// null as when the user presses Back.</summary>
        public static Func<string, string, string[], int?> Answer { get; set; }

        public static bool IsVisible
        {
            get { return open > 0; }
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            HostRecords.Add("messagebox", title + " | " + text + " [" + string.Join(", ", buttons) + "]");
            TaskCompletionSource<int?> box = new TaskCompletionSource<int?>(state);
            Interlocked.Increment(ref open);
            Func<string, object> answer = HostRecords.Answer;
            int? button = Answer != null ? Answer(title, text, new List<string>(buttons).ToArray()) : (answer != null ? answer("Guide.MessageBox") : null) as int?;
            HostLoop.Post(() =>
            {
                Interlocked.Decrement(ref open);
                box.SetResult(button);
                if (callback != null)
                {
                    callback(box.Task);
                }
            });
            return box.Task;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }
    }
}
