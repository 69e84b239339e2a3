// Stands in for the phone's System.Windows.Controls.HyperlinkButton (Silverlight): a button with NavigateUri; a click
// with a NavigateUri navigates the frame the button is in.
using System;

namespace System.Windows.Controls
{
    public class HyperlinkButton : System.Windows.Controls.Primitives.ButtonBase
    {
        public static readonly DependencyProperty NavigateUriProperty = DependencyProperty.Register("NavigateUri", typeof(Uri), typeof(HyperlinkButton), new PropertyMetadata(null));
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.Register("TargetName", typeof(string), typeof(HyperlinkButton), new PropertyMetadata(null));

        public HyperlinkButton() { }

        public Uri NavigateUri { get { return (Uri)GetValue(NavigateUriProperty); } set { SetValue(NavigateUriProperty, value); } }
        public string TargetName { get { return (string)GetValue(TargetNameProperty); } set { SetValue(TargetNameProperty, value); } }

        /// <summary>Set by the host's frame: navigates to a HyperlinkButton's NavigateUri, given the button.</summary>
        public static Action<HyperlinkButton, Uri> Navigator { get; set; }

        protected override void OnClick()
        {
            base.OnClick();
            Uri uri = NavigateUri;
            Action<HyperlinkButton, Uri> navigator = Navigator;
            if (uri != null && navigator != null) navigator(this, uri);
        }
    }
}
