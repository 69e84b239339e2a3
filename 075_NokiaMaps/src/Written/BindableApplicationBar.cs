using System;
using System.Collections;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Phone.Shell;

namespace Nokia.Maps.UIComponents
{
    /// <summary>
    /// An application bar declared in a page's XAML, whose buttons and menu items run commands; the page shows it
    /// as its application bar.
    /// </summary>
    [ContentProperty("Buttons")]
    public class BindableApplicationBar : DependencyObject, IApplicationBar
    {
        private readonly ApplicationBar bar = new ApplicationBar();

        public event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged
        {
            add { bar.StateChanged += value; }
            remove { bar.StateChanged -= value; }
        }

        public string Name { get; set; }
        public bool IsVisible { get { return bar.IsVisible; } set { bar.IsVisible = value; } }
        public bool IsMenuEnabled { get { return bar.IsMenuEnabled; } set { bar.IsMenuEnabled = value; } }
        public double Opacity { get { return bar.Opacity; } set { bar.Opacity = value; } }
        public Color BackgroundColor { get { return bar.BackgroundColor; } set { bar.BackgroundColor = value; } }
        public Color ForegroundColor { get { return bar.ForegroundColor; } set { bar.ForegroundColor = value; } }
        public ApplicationBarMode Mode { get { return bar.Mode; } set { bar.Mode = value; } }
        public IList Buttons { get { return bar.Buttons; } }
        public IList MenuItems { get { return bar.MenuItems; } }
    }

    /// <summary>An application bar button that runs its command when tapped.</summary>
    public class BindableApplicationBarIconButton : ApplicationBarIconButton
    {
        public BindableApplicationBarIconButton()
        {
            Click += (sender, e) => BindableApplicationBarMenuItem.Run(Command, CommandParameter);
        }

        public string Name { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
    }

    /// <summary>An application bar menu item that runs its command when tapped.</summary>
    public class BindableApplicationBarMenuItem : ApplicationBarMenuItem
    {
        public BindableApplicationBarMenuItem()
        {
            Click += (sender, e) => Run(Command, CommandParameter);
        }

        public string Name { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }

        internal static void Run(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }

    /// <summary>The open or closed state of a panel that expands over the map.</summary>
    public class ExpandableComponentData
    {
        public bool IsOpen { get; set; }
    }
}

namespace Nokia.Maps.UIComponents.LiveSight
{
    /// <summary>How the places view starts its camera (LiveSight) mode.</summary>
    public class ArData
    {
        public bool StartInArMapMode { get; set; }
        public bool UseAroundMeRequest { get; set; }
    }
}
