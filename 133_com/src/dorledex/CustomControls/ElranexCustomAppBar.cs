using System.Windows;
using System.Windows.Controls;

namespace dorledex.CustomControls
{
    /// <summary>
    /// An application bar drawn on the page: one button per label, and a click reports the button's
    /// text to ButtonClicked and to the script (as a click of its 1-based index).
    /// </summary>
    public class ElranexCustomAppBar : CustomBase
    {
        public delegate void OnButtonClick(object sender, string ButtonText);

        public event OnButtonClick ButtonClicked;

        private readonly StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal };

        public ElranexCustomAppBar()
        {
            Content = buttons;
        }

        public override bool Visible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>The labels, comma-separated.</summary>
        public override string Text
        {
            get { return labels == null ? "" : string.Join(", ", labels); }
        }

        private string[] labels;

        public override string[] Labels
        {
            set
            {
                labels = value;
                buttons.Children.Clear();
                for (int i = 0; value != null && i < value.Length; i++)
                {
                    int index = i + 1;
                    string text = value[i];
                    Button b = new Button { Content = text, Name = text };
                    b.Click += (sender, e) =>
                    {
                        OnButtonClick clicked = ButtonClicked;
                        if (clicked != null) clicked(this, text);
                        CustomEvents.OnClickIndex(this, index);
                    };
                    buttons.Children.Add(b);
                }
            }
        }
    }
}
