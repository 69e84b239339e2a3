using System;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// The icons of the route options that are off.
    /// </summary>
    public interface IRouteOptionsPreview
    {
        void SetHighwaysState(bool allowed);
        void SetTollroadsState(bool allowed);
        void SetFerriesState(bool allowed);
        void SetRailFerriesState(bool allowed);
        void SetTunnelsState(bool allowed);
        void SetUnpavedRoadsState(bool allowed);
    }
}
