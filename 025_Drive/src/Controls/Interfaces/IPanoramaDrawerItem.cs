using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// The control PanoramaDrawerItem as its callers see it.
    /// </summary>
    public interface IPanoramaDrawerItem
    {
        ScrollViewer ScrollViewer { get; }
        TranslateTransform Translate { get; }
        ControlTemplate ItemTemplate { set; }
        void InitializeComponent();
            event EventHandler<GestureEventArgs> Tap;
        object DataContext { get; set; }
        double Width { get; set; }
    }
}
