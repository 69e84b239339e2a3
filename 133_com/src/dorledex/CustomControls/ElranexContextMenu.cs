using System.Windows;
using System.Windows.Controls;

namespace dorledex.CustomControls
{
    /// <summary>
    /// A menu of items (its labels) shown when Visible; choosing an item reports its 1-based index
    /// to the script and closes the menu.
    /// </summary>
    public class ElranexContextMenu : CustomBase
    {
        private readonly StackPanel items = new StackPanel();

        public ElranexContextMenu()
        {
            Content = items;
            Visibility = Visibility.Collapsed;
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
                items.Children.Clear();
                for (int i = 0; value != null && i < value.Length; i++)
                {
                    int index = i + 1;
                    Button b = new Button { Content = value[i], Name = value[i] };
                    b.Click += (sender, e) =>
                    {
                        Visibility = Visibility.Collapsed;
                        CustomEvents.OnClickIndex(this, index);
                    };
                    items.Children.Add(b);
                }
            }
        }
    }
}
