using Drive.Controls.Interfaces;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// The map's compass button: north up or heading up.
    /// </summary>
    public interface ICompassButton : ISimpleImageButton
    {
        bool IsNorthUp { get; set; }
    }
}
