using Microsoft.Phone.Shell;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace Drive.Pages
{
    public partial class RenameFavoritePage : ApplicationPage, IRenameFavoritePage
    {
        /// <summary>
        /// Forwards subscriptions to the text box; removal needs the same delegate instance.
        /// </summary>
        public event TextChangedEventHandler NameTextChanged
        {
            add
            {
                NameTextBox.TextChanged += value;
            }
            remove
            {
                NameTextBox.TextChanged -= value;
            }
        }

        public string NameText
        {
            get
            {
                return NameTextBox.Text;
            }
            set
            {
                NameTextBox.Text = value;
            }
        }

        /// <summary>
        /// Constructor, initialize Rename Favorite page upon creation
        /// </summary>
        public RenameFavoritePage() :
            base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setup the Rename favorite page and focus on the name box
        /// </summary>
        /// <param name="applicationBar">Reference to the application bar to show</param>
        public void Setup(ApplicationBar applicationBar)
        {
            // The bar is handed in by the caller, so the page shows whichever buttons the caller
            // built.
            ApplicationBar = applicationBar;
            // Focus first, then SelectAll, so typing replaces the whole old name at once.
            NameTextBox.Focus();
            NameTextBox.SelectAll();
        }

        /// <summary>
        /// Close Software Keyboard, not specific to wm as added to interface for testability
        /// </summary>
        public void CloseSoftwareKeyboard()
        {
            // Close Software Keyboard            
            NameTextBox.IsEnabled = false;
            // Turning the box off drops focus, which closes the software keyboard; turning it back
            // on keeps it editable without refocusing.
            NameTextBox.IsEnabled = true;
        }
    }
}
