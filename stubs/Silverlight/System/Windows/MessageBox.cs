// Stands in for the phone's System.Windows.MessageBox (Silverlight): a message box is recorded for the host, which
// prints it and answers it (by default OK); code runs on as if the user had pressed the answer.
using System;
using System.Collections.Generic;

namespace System.Windows
{
    public sealed class MessageBox
    {
        private static readonly List<string> shown = new List<string>();

        private MessageBox() { }

        /// <summary>Every message box shown so far, as "caption: text [buttons]" lines, for the host to print.</summary>
        public static IList<string> Shown { get { lock (shown) return shown.ToArray(); } }

        /// <summary>Raised when a message box is shown (the host prints it).</summary>
        public static event Action<string, string, MessageBoxButton> Showing;

        /// <summary>The host's answer to a message box with the buttons given; null answers OK.</summary>
        public static Func<string, string, MessageBoxButton, MessageBoxResult> Answer { get; set; }

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            lock (shown) shown.Add((string.IsNullOrEmpty(caption) ? string.Empty : caption + ": ") + messageBoxText + " [" + button + "]");
            Action<string, string, MessageBoxButton> showing = Showing;
            if (showing != null) showing(messageBoxText, caption, button);
            Func<string, string, MessageBoxButton, MessageBoxResult> answer = Answer;
            return answer != null ? answer(messageBoxText, caption, button) : MessageBoxResult.OK;
        }
    }
}
