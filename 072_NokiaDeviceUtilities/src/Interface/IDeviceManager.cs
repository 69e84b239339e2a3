using System;
using Nokia.Device.Utilities.Data;

namespace Nokia.Device.Utilities.Interface
{
    #region Delegate
    /// <summary>
    /// delegate
    /// </summary>
    /// <param name="state"></param>
    public delegate void SimStateChangedHandler(SimState state);
    #endregion
    
    /// <summary>
    /// interface
    /// </summary>
    public interface IDeviceManager : IDisposable
    {
        /// <summary>
        /// event
        /// </summary>
        event SimStateChangedHandler SimStateChanged;

        /// <summary>
        /// Device-level details, separate from the SIM record.
        /// </summary>
        DeviceData GetDeviceDetails();

        /// <summary>
        /// Only the active SIM's record is returned.
        /// </summary>
        SimData GetActiveSimDetails();

        /// <summary>
        /// Derives an MCC from the device culture rather than the SIM.
        /// </summary>
        string GenerateMCCFromDeviceCulture();
    }
    
    /// <summary>
    /// Reported through SimStateChanged; ACTIVESIMCHANGED covers a switch of active SIM.
    /// </summary>
    public enum SimState
    {
        /// <summary>
        /// Sim Removed.
        /// </summary>
        SIMREMOVED,

        /// <summary>
        /// Sim Inserted.
        /// </summary>
        SIMINSERTED,

        /// <summary>
        /// Active Sim Changed.
        /// </summary>
        ACTIVESIMCHANGED
    }
}
