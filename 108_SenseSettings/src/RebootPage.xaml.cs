using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;
using System.ComponentModel;

namespace SenseSettings
{
    public partial class RebootPage : PhoneApplicationPage
    {
        public RebootPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cancelling every back press keeps the user on this page, since the back key cannot leave
        /// it.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            e.Cancel = true;
        }
    }

    /// <summary>
    /// Provides asynchronous MessageBox functionality.
    /// </summary>
    internal class MessageBoxExtensions
    {
        /// <summary>
        /// Shows a MessageBox asynchronously.
        /// </summary>
        /// <param name="title">The message box title.</param>
        /// <param name="content">The message box content.</param>
        /// <param name="buttons">The captions of the message box buttons.</param>
        /// <param name="icon">The message box icon.</param>
        /// <returns>The index of the button that was selected to close the message box.</returns>
        public static Task<int?> ShowMessageBoxAsync(string title, string content, string[] buttons, MessageBoxIcon icon)
        {
            // Default button index is 0; the result is null when the box closes without a button
            // choice.
            return Task<int?>.Factory.FromAsync(
                Microsoft.Xna.Framework.GamerServices.Guide.BeginShowMessageBox(title, content, buttons, 0, icon, null, null),
                Microsoft.Xna.Framework.GamerServices.Guide.EndShowMessageBox);
        }
    }
}
