/*
 * Reports item selections. ItemClick passes the index to selected, which raises SelectionChanged
 * first and only then stores selectedIndex, so handlers still read the previous index there.
 * Visibility hides the base property but only forwards to it.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Shell;
namespace dorledex
{
    public partial class ElranexAppBar : UserControl
    {
        public delegate void SelectionChangedDelegate(ElranexAppBar sender, int index);
        public event SelectionChangedDelegate SelectionChanged;
        /// <summary>
        /// -1 until the first ItemClick.
        /// </summary>
        public int selectedIndex = -1;
        public ElranexAppBar()
        {
            InitializeComponent();
        }

        private void selected(int index)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, index);
            }
            selectedIndex = index;
        }
        public new Visibility Visibility
        {
            get
            {
                return base.Visibility;
            }
            set
            {
                base.Visibility = value;
            }
        }

        public void ItemClick(int i)
        {
            selected(i);
        }
    }
}
