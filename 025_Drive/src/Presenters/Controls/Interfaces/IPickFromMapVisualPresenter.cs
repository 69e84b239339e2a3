using System;
using Drive.Controls;

namespace Drive.Presenters.Controls.Interfaces
{
    /// <summary>
    /// Lets the user pick a place on the map by holding it.
    /// </summary>
    public interface IPickFromMapVisualPresenter
    {
        event EventHandler<PickFromMapEventArgs> PickedFromMap;
        void Start();
        void Stop();
        void ResetPoi();
        void Terminate();
    }
}
