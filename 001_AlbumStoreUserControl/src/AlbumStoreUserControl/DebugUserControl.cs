using AlbumStoreComp;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace AlbumStoreUserControl
{
    /// <summary>
    /// The debug line over the view: the shown item's index, the list's count and the item's URI.
    /// </summary>
    public class DebugUserControl : UserControl
    {
        private readonly TextBlock m_text = new TextBlock { Name = "DebugText", VerticalAlignment = VerticalAlignment.Top };

        public DebugUserControl(AlbumAPI albumAPI)
        {
            Content = m_text;
            IsHitTestVisible = false;
        }

        public void UpdateIndexUriAndCount(int index, string uri, int count)
        {
            m_text.Text = (index + 1) + "/" + count + " " + uri;
        }
    }
}
