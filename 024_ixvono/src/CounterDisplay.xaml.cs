/*
 * Shows three memory figures in a user control, each held only as text in its text block, so
 * setters write the number with ToString and getters parse it back with long.Parse; Counter sets
 * the values in kilobytes on the UI thread.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace ixvono
{
    public partial class CounterDisplay:UserControl
    {
        public long TotalMemory
        {
            get
            {
                // long.Parse throws if the text is not a whole number.
                return long.Parse(txtTotalMemory.Text);   
            }
            set
            {
                txtTotalMemory.Text = value.ToString();
            }
        }
        
        public long CurrentMemory
        {
            get
            {
                return long.Parse(txtCurrentMemory.Text);   
            }
            set
            {
                txtCurrentMemory.Text = value.ToString();
            }
        }
        
        public long PeakMemory
        {
            get
            {
                return long.Parse(txtPeakMemory.Text);   
            }
            set
            {
                txtPeakMemory.Text = value.ToString();
            }
        }
        
        public CounterDisplay()
        {
            // InitializeComponent must run first, because it assigns txtTotalMemory, which would
            // otherwise be null below.
            InitializeComponent();
            
            txtTotalMemory.FontFamily = new FontFamily("DIGITALDREAM.TTF#Digital dream");
        }
    }
}
