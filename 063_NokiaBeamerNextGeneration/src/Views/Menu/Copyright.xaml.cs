using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Nokia.Beamer.NextGeneration.Views.Menu
{
    /// <summary>
    /// Copyright page
    /// </summary>
    public partial class Copyright : PhoneApplicationPage
    {
        /// <summary>
        /// Initializes a new instance of the Copyright class.
        /// </summary>
        public Copyright()
        {
            // Unlike the other pages, flow direction is set before InitializeComponent.
            App.SetFlowDirection(this);
            InitializeComponent();
        }
    }
}
