using Nokia.Beamer.Native.RT;
using System;

namespace Nokia.Beamer.NextGeneration
{
    /// <summary>
    /// This interface is used as a wrapper for the window-runtime (RT) object NokiaBeamerService.
    /// By using this wrapper-class, data passed between the native code and RT, is parsed correctly,
    /// (when data is passed from CPP to RT, the data is overly encapsulated, and cannot be accessed).
    /// </summary>
    public interface IRTWrapper : IDisposable
    {
        /// <summary>
        /// Passthrough method for RT method - BeamCurrentScreen
        /// </summary>
        void BeamCurrentScreen();

        /// <summary>
        /// Passthrough method for RT method - GetMode
        /// </summary>
        BeamerServiceMode GetMode();

        #region Setters

        /// <summary>
        /// Setter for RT data property GUID
        /// </summary>
        string GUID { set; }

        /// <summary>
        /// Setter for RT data property RequestUrl
        /// </summary>
        string RequestUrl { get; set; }

        /// <summary>
        /// Setter for RT data property BaseSessionUrl
        /// </summary>
        string BaseSessionUrl { get; set; }

        /// <summary>
        /// Setter for RT data property DeleteSessionUrl
        /// </summary>
        string DeleteSessionUrl { get; set; }

        /// <summary>
        /// Setter for RT data property ShareSessionUrl
        /// </summary>
        string ShareSessionUrl { get; set; }

        /// <summary>
        /// Setter for RT data property Session
        /// </summary>
        string Session { get; set; }

        /// <summary>
        /// Getter for RT data property Status
        /// </summary>
        string Status { get; }

        /// <summary>
        /// Getter for RT data property Version
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Setter for RT data property ToastTimeout
        /// </summary>
        UInt32 ToastTimeout { get; set; }

        /// <summary>
        /// Setter for RT data property Token
        /// </summary>
        string Token { get; set; }

        /// <summary>
        /// Setter for RT data property UploadTimeout
        /// </summary>
        UInt32 UploadTimeout { get; set; }

        /// <summary>
        /// Setter for RT data property AccelerometerSampleInterval
        /// </summary>
        UInt32 AccelerometerSampleInterval { set; }

        /// <summary>
        /// Setter for RT data property UserAgent
        /// </summary>
        string UserAgent { get; set; }

        #endregion Setters

        /// <summary>
        /// Passthrough method for RT method - SetMode
        /// </summary>
        /// <param name="mode"><see cref="BeamerServiceMode"/></param>
        /// <param name="toast"><see cref="bool"/></param>
        void SetMode(BeamerServiceMode mode, bool toast);

        /// <summary>
        /// Passthrough method for RT method - SetToastText
        /// </summary>
        /// <param name="text"><see cref="BeamerServiceToastText"/></param>
        /// <param name="value"><see cref="string"/></param>
        void SetToastText(BeamerServiceToastText text, string value);

        /// <summary>
        /// Passthrough method for RT method - SetAccelerometerAxisTriggerThreshold
        /// </summary>
        /// <param name="axis"><see cref="BeamerServiceAccelerometerAxis"/></param>
        /// <param name="threshold"><see cref="float"/></param>
        void SetAccelerometerAxisTriggerThreshold(BeamerServiceAccelerometerAxis axis, float threshold);

        /// <summary>
        /// Passthrough method for RT method - SetImageEncodingSettings
        /// </summary>
        /// <param name="size"><see cref="Windows.Foundation.Size"/></param>
        /// <param name="keepAspectRatio"><see cref="bool"/></param>
        /// <param name="quality"><see cref="float"/></param>
        /// <param name="rotation"><see cref="ImageRotation"/></param>
        void SetImageEncodingSettings(Windows.Foundation.Size size, bool keepAspectRatio, float quality, ImageRotation rotation);
    }
}
