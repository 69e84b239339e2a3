using System;
using System.Windows;
using System.Windows.Controls;

namespace Drive.FrameworkExtensions
{
    /// <summary>
    /// The app's message dialog, shown over a page: a title (Message), a description and other
    /// elements below it, and one or two buttons (FirstButton, SecondButton). Any button closes it
    /// and CloseCallback gets which one.
    /// </summary>
    public class Dialog : ContentControl
    {
        private readonly StackPanel panel = new StackPanel();
        private readonly TextBlock message = new TextBlock { Name = "DialogMessage", TextWrapping = TextWrapping.Wrap };
        private readonly TextBlock description = new TextBlock { Name = "DialogDescription", TextWrapping = TextWrapping.Wrap };
        private readonly StackPanel body = new StackPanel();
        private readonly Button firstButton = new Button { Name = "FirstButton" };
        private readonly Button secondButton = new Button { Name = "SecondButton" };
        private readonly StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal };
        private IDialogPage parentPage;

        public Dialog()
        {
            panel.Children.Add(message);
            panel.Children.Add(description);
            panel.Children.Add(body);
            buttons.Children.Add(firstButton);
            buttons.Children.Add(secondButton);
            panel.Children.Add(buttons);
            Content = panel;
            firstButton.Click += (s, e) => Close(CloseReason.FirstButton);
            secondButton.Click += (s, e) => Close(CloseReason.SecondButton);
            FirstButtonText = null;
            SecondButtonText = null;
        }

        public string Message
        {
            get { return message.Text; }
            set { message.Text = value; }
        }

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        public string FirstButtonText
        {
            get { return firstButton.Content as string; }
            set { SetButton(firstButton, value); }
        }

        public string SecondButtonText
        {
            get { return secondButton.Content as string; }
            set { SetButton(secondButton, value); }
        }

        public Action<CloseReason> CloseCallback { get; set; }

        /// <summary>Covers the whole page rather than its top.</summary>
        public bool FullScreen { get; set; }

        /// <summary>Whether the back key closes the dialog (else the page gets it).</summary>
        public bool CanConsumeBackButtonEvent { get; set; } = true;

        /// <summary>Buttons side by side or one under the other.</summary>
        public ButtonLayout ButtonsLayout
        {
            get { return buttons.Orientation == Orientation.Horizontal ? ButtonLayout.Horizontal : ButtonLayout.Vertical; }
            set { buttons.Orientation = value == ButtonLayout.Horizontal ? Orientation.Horizontal : Orientation.Vertical; }
        }

        /// <summary>The callback runs when the closing animation ends; this dialog has none, so at once either way.</summary>
        public bool CloseCallbackAfterAnimation { get; set; }

        public bool IsOpen
        {
            get { return parentPage != null; }
        }

        public void AppendText(string text)
        {
            body.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap });
        }

        public void AppendUIElement(UIElement element)
        {
            body.Children.Add(element);
        }

        public void Show(IDialogPage page)
        {
            if (page == null || parentPage != null)
                return;
            parentPage = page;
            page.DialogContainer.Children.Add(this);
        }

        /// <summary>Shows the dialog and closes it by itself after the given time (0: stays open).</summary>
        public void Show(IDialogPage page, int autoCloseTimeMS)
        {
            Show(page);
            if (autoCloseTimeMS > 0)
                Deferred.Execute(() => Close(CloseReason.Closed), autoCloseTimeMS);
        }

        public void Close(CloseReason reason)
        {
            if (parentPage == null)
                return;
            parentPage.DialogContainer.Children.Remove(this);
            parentPage = null;
            if (CloseCallback != null)
                CloseCallback(reason);
        }

        private static void SetButton(Button button, string text)
        {
            button.Content = text;
            button.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
