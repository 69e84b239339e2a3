using System.Windows.Controls;

namespace Drive.FrameworkExtensions
{
    /// <summary>
    /// A page that can show the app's dialogs over its content.
    /// </summary>
    public interface IDialogPage
    {
        Panel DialogContainer { get; }
    }
}
