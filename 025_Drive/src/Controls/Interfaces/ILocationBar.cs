using System;
using System.Windows;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// The bar that shows the road the car is on.
    /// </summary>
    public interface ILocationBar
    {
        string Text { get; set; }
        bool IsDayMode { get; set; }
        Visibility Visibility { get; set; }
        void SetState(LocationBarState state);
    }
}
