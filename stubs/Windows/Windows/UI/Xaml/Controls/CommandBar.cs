// Stand-in for the phone's Windows.UI.Xaml.Controls.CommandBar (Windows Runtime XAML): the app bar's
// buttons and menu items.
using Windows.Foundation.Collections;

namespace Windows.UI.Xaml.Controls
{
    public class CommandBar : AppBar
    {
        private readonly IObservableVector<ICommandBarElement> primary = new ObservableVector<ICommandBarElement>();
        private readonly IObservableVector<ICommandBarElement> secondary = new ObservableVector<ICommandBarElement>();

        public IObservableVector<ICommandBarElement> PrimaryCommands
        {
            get { return primary; }
        }

        public IObservableVector<ICommandBarElement> SecondaryCommands
        {
            get { return secondary; }
        }
    }
}
