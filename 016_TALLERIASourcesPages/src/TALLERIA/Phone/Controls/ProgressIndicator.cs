namespace TALLERIA.Phone.Controls
{
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// A progress bar with a text, shown over the page in a popup while work runs.
    /// </summary>
    public class ProgressIndicator
    {
        private readonly Popup mPopup = new Popup();
        private readonly TextBlock mText = new TextBlock();

        public ProgressIndicator()
        {
            StackPanel panel = new StackPanel();
            panel.Children.Add(new ProgressBar { IsIndeterminate = true });
            panel.Children.Add(mText);
            mPopup.Child = panel;
        }

        public string Text
        {
            get { return mText.Text; }
            set { mText.Text = value; }
        }

        public void Show()
        {
            mPopup.IsOpen = true;
        }

        public void Hide()
        {
            mPopup.IsOpen = false;
        }
    }
}
