// Stands in for the phone's System.Windows.Documents.Hyperlink (Silverlight): a link in text; Click is raised by the host.
using System;
using System.Windows.Input;

namespace System.Windows.Documents
{
    public sealed class Hyperlink : Span
    {
        public Hyperlink() { }

        public Uri NavigateUri { get; set; }
        public string TargetName { get; set; }
        public ICommand Command { get; set; }
        public System.Windows.Media.Brush MouseOverForeground { get; set; }
        public TextDecorationCollection MouseOverTextDecorations { get; set; }
        public object CommandParameter { get; set; }

        public event RoutedEventHandler Click;

        /// <summary>The host's tap on the link.</summary>
        public void RaiseClick()
        {
            RoutedEventHandler handler = Click;
            if (handler != null) handler(this, new RoutedEventArgs { OriginalSource = this });
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }
    }
}
