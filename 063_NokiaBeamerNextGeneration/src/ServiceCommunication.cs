/*
 * Wraps a native Beamer service object so that failures inside it are reported through events
 * instead of exceptions. Each property and setter first checks that the wrapper has not been
 * disposed, then calls into the IRTWrapper inside a try block. An AccessViolationException is
 * routed to BeamerServiceAccessDenied and any other exception to BeamerServiceGeneralException,
 * after which a fallback such as null or NONE is returned. SetServerParameters turns the server's
 * session JSON into request, delete, base and share URLs on the wrapper, and
 * ResetServiceParameters clears them again. SetImageQuality maps a quality setting and the
 * screen's aspect ratio to an encoding size and a compression factor, then stores the chosen
 * setting. Dispose releases the wrapper and nulls it, after which every member that checks the
 * disposed state throws ObjectDisposedException.
 */
using Microsoft.Xna.Framework.Media;
using Nokia.Beamer.Components;
using Nokia.Beamer.Components.Device;
using Nokia.Beamer.Native.RT;
using Nokia.Beamer.NextGeneration.L10n;
using Nokia.Beamer.Server;
using SimpleJson;
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using Size = Windows.Foundation.Size;

namespace Nokia.Beamer.NextGeneration
{
    /// <summary>
    /// Beamer Service Communication wrapper class.
    /// Calls IRTWrapper functions in try-catch -blocks and calls BeamerServiceError event on any errors.
    /// </summary>
    public sealed class ServiceCommunication : IDisposable
    {
        /// <summary>
        /// Becomes null only in Dispose, and CheckDisposedStatus treats null as the disposed state.
        /// Clearing it anywhere else would make every checked member throw ObjectDisposedException.
        /// </summary>
        private IRTWrapper m_RTWrapper;
        
        // Default settings
        public static readonly uint DEFAULT_ACCELEROMETER_SAMPLE_INTERVAL = 50;
        /// <summary>
        /// ResetServiceParameters restores only the sample interval default, not this threshold.
        /// </summary>
        public static readonly float DEFAULT_ACCELEROMETER_TRIGGER_THRESHOLD = (float)1.0;
        public static readonly uint DEFAULT_TOAST_TIMEOUT = 180000;
        public static readonly bool DEFAULT_KEEP_ASPECT_RATIO = true;
        /// <summary>
        /// SetImageQuality picks among these compression factors. Quality mode uses 0.9 when the
        /// reported display height is exactly 480 and 0.7 otherwise, while Balanced uses 0.6 and
        /// Speed uses 0.5.
        /// </summary>
        public static readonly float LOW_RES_QUALITY_QUALITY = (float)0.9;
        public static readonly float QUALITY_QUALITY = (float)0.7;
        public static readonly float BALANCED_QUALITY = (float)0.6;
        public static readonly float SPEED_QUALITY = (float)0.5;

        /// <summary>
        /// Encoding sizes are given as width by height. Quality always uses 1080 by 1920, while
        /// Balanced and Speed pick the 16:9 or 15:9 variant from the screen ratio.
        /// </summary>
        public static readonly Size QUALITY_SIZE = new Size(1080, 1920);
        public static readonly Size BALANCED_15_9_SIZE = new Size(480, 800);
        public static readonly Size BALANCED_16_9_SIZE = new Size(480, 853);
        public static readonly Size SPEED_15_9_SIZE = new Size(320, 533);
        public static readonly Size SPEED_16_9_SIZE = new Size(320, 568);
        /// <summary>
        /// About 1.7778. Is_16_9 compares against it with a tolerance of 0.002.
        /// </summary>
        private static readonly double RATIO_16_9 = 16.0/9.0;

        // Rotate to compensate 90 degree clockwise camera rotation
        public static readonly ImageRotation DEFAULT_ROTATION = ImageRotation.TWOHUNDREDANDSEVENTY;

        /// <summary>
        /// An AccessViolationException from the wrapper goes to BeamerServiceAccessDenied, and any
        /// other exception goes to BeamerServiceGeneralException. With no subscriber, the error is
        /// dropped silently.
        /// </summary>
        public event BeamerErrorEventHandler BeamerServiceGeneralException;
        public event BeamerErrorEventHandler BeamerServiceAccessDenied;

        /// <summary>
        /// Wrappers for IRTWrapper functions to 
        /// Catch all exceptions.
        /// </summary>
        public BeamerServiceMode CurrentServiceMode 
        {
            get
            {
                // Throws ObjectDisposedException after Dispose. This check sits outside the try,
                // so the exception reaches the caller instead of the error events.
                this.CheckDisposedStatus();
                try
                {
                    return this.m_RTWrapper.GetMode();
                }
                catch (AccessViolationException ex)
                {
                    if (this.BeamerServiceAccessDenied != null)
                    {
                        this.BeamerServiceAccessDenied(this, new BeamerErrorEventArgs("Access to CurrentServiceMode denied", ex));
                    }
                }
                catch (Exception ex)
                {
                    if (this.BeamerServiceGeneralException != null)
                    {
                        this.BeamerServiceGeneralException(this, new BeamerErrorEventArgs("General exception when accessing CurrentServiceMode", ex));
                    }
                }
                // Reached only after an exception, so a caller cannot tell a failed read from a
                // service that really is in mode NONE.
                return BeamerServiceMode.NONE;
            }
        }
        public string ShareSessionUrl 
        {
            get
            {
                this.CheckDisposedStatus();
                try
                {
                    return this.m_RTWrapper.ShareSessionUrl;
                }
                catch (AccessViolationException ex)
                {
                    if (this.BeamerServiceAccessDenied != null)
                    {
                        this.BeamerServiceAccessDenied(this, new BeamerErrorEventArgs("Access to ShareSessionUrl denied", ex));
                    }
                }
                catch (Exception ex)
                {
                    if (this.BeamerServiceGeneralException != null)
                    {
                        this.BeamerServiceGeneralException(this, new BeamerErrorEventArgs("General exception when accessing ShareSessionUrl", ex));
                    }
                }
                // Null means the read failed. The value itself is filled by SetServerParameters
                // from the JSON shortUrl field.
                return null;
            }
        }
        public string BaseSessionUrl
        {
            get
            {
                this.CheckDisposedStatus();
                try
                {
                    return this.m_RTWrapper.BaseSessionUrl;
                }
                catch (AccessViolationException ex)
                {
                    if (this.BeamerServiceAccessDenied != null)
                    {
                        this.BeamerServiceAccessDenied(this, new BeamerErrorEventArgs("Access to BaseSessionUrl denied", ex));
                    }
                }
                catch (Exception ex)
                {
                    if (this.BeamerServiceGeneralException != null)
                    {
                        this.BeamerServiceGeneralException(this, new BeamerErrorEventArgs("General exception when accessing BaseSessionUrl", ex));
                    }
                }
                // As with ShareSessionUrl, null means the read failed. After
                // ResetServiceParameters the value is an empty string, not null.
                return null;
            }
        }
        public Version ServiceVersion
        {
            get
            {
                string version = null;
                this.CheckDisposedStatus();
                try
                {
                    version = this.m_RTWrapper.Version;
                }
                catch (AccessViolationException ex)
                {
                    if (this.BeamerServiceAccessDenied != null)
                    {
                        this.BeamerServiceAccessDenied(this, new BeamerErrorEventArgs("Access to Version denied", ex));
                    }
                    // Errors return null directly, so the conversion below runs only on a value
                    // the wrapper actually returned.
                    return null;
                }
                catch (Exception ex)
                {
                    if (this.BeamerServiceGeneralException != null)
                    {
                        this.BeamerServiceGeneralException(this, new BeamerErrorEventArgs("General exception when accessing Version", ex));
                    }
                    return null;
                }
                return new Version(ConvertServiceVersion(version));
            }
        }

        /// <summary>
        /// Builds the real RTWrapper. The other constructor accepts any IRTWrapper implementation.
        /// </summary>
        public ServiceCommunication()
            : this(new RTWrapper())
        { }

        public ServiceCommunication(IRTWrapper wrapper)
        {
            this.m_RTWrapper = wrapper;
        }

        public void SetServerParameters(JsonObject json)
        {
            this.CheckDisposedStatus();
            // A null JSON object throws before the try, so the exception reaches the caller
            // instead of the error events.
            if (json == null)
            {
                throw new NullReferenceException("Json object can't be null");
            }
            try
            {
                // Expects string fields named id, url, token and shortUrl. The assignments run in
                // order, so an exception partway through leaves the earlier ones applied and the
                // later ones unchanged.
                this.m_RTWrapper.Session = (string)json["id"];

                // With url U and token T, the request URL is U/img?token=T and the delete URL is
                // U?token=T.
                string RequestUrl = BuildRequestUrl((string)json["url"], (string)json["token"]);
                this.m_RTWrapper.RequestUrl = RequestUrl;
                this.m_RTWrapper.DeleteSessionUrl = (string)json["url"] + "?token=" + (string)json["token"];
                this.m_RTWrapper.BaseSessionUrl = (string)json["url"];
                this.m_RTWrapper.ShareSessionUrl = (string)json["shortUrl"];
                // The user agent is always the literal text userAgent, not a value taken from the
                // JSON.
                this.m_RTWrapper.UserAgent = "userAgent";
            }
            catch (AccessViolationException ex)
            {
                if (this.BeamerServiceAccessDenied != null)
                {
                    this.BeamerServiceAccessDenied(this, new BeamerErrorEventArgs("Access denied when calling SetServerParameters", ex));
                }
            }
            catch (Exception ex)
            {
                if (this.BeamerServiceGeneralException != null)
                {
                    this.BeamerServiceGeneralException(this, new BeamerErrorEventArgs("General exception when calling SetServerParameters", ex));
                }
            }
        }

        /// <summary>
        /// Resets beamer service parameters
        /// </summary>
        public void ResetServiceParameters()
        {
            this.CheckDisposedStatus();
            try
            {
                // Empty strings rather than null are written, so the URL properties read back as
                // empty after a reset.
                this.m_RTWrapper.Session = "";
                this.m_RTWrapper.RequestUrl = "";
                this.m_RTWrapper.DeleteSessionUrl = "";
                this.m_RTWrapper.BaseSessionUrl = "";
                this.m_RTWrapper.ShareSessionUrl = "";

                // Only the sample interval returns to its default. The trigger threshold and toast
                // timeout keep whatever values were set last.
                this.m_RTWrapper.AccelerometerSampleInterval = DEFAULT_ACCELEROMETER_SAMPLE_INTERVAL;
                // Mode NONE is set without a toast. An exception at any earlier step skips the
                // remaining ones, including this mode change.
                this.m_RTWrapper.SetMode(BeamerServiceMode.NONE, false);
            }
            catch (AccessViolationException ex)
            {
                if (this.BeamerServiceAccessDenied != null)
                {
                    this.BeamerServiceAccessDenied(this, new BeamerErrorEventArgs("Access denied when calling SetServerParameters", ex));
                }
            }
            catch (Exception ex)
            {
                if (this.BeamerServiceGeneralException != null)
                {
                    this.BeamerServiceGeneralException(this, new BeamerErrorEventArgs("General exception when calling SetServerParameters", ex));
                }
            }
        }

        /// <summary>
        /// Builds request url from server parameters
        /// </summary>
        /// <param name="sessionURL">session url</param>
        /// <param name="token">authentication token</param>
        /// <returns>request url string</returns>
        private string BuildRequestUrl(string sessionURL, string token)
        {
            StringBuilder requestUrl = new StringBuilder();
            requestUrl.Append(sessionURL);
            requestUrl.Append("/img?token=");
            requestUrl.Append(token);
            return requestUrl.ToString();
        }

        /// <summary>
        /// Sets BeamerServiceMode of beamer service
        /// </summary>
        public void SetMode(BeamerServiceMode mode, bool toast)
        {
            this.CheckDisposedStatus();
            try
            {
                this.m_RTWrapper.SetMode(mode, toast);
            }
            catch (AccessViolationException ex)
            {
                if (this.BeamerServiceAccessDenied != null)
                {
                    this.BeamerServiceAccessDenied(this, new BeamerErrorEventArgs("Access denied when calling SetMode", ex));
                }
            }
            catch (Exception ex)
            {
                if (this.BeamerServiceGeneralException != null)
                {
                    this.BeamerServiceGeneralException(this, new BeamerErrorEventArgs("General exception when calling SetMode", ex));
                }
            }
        }

        /// <summary>
        /// Sets toast data for background app
        /// </summary>
        public void SetToastData(string guid)
        {
            this.CheckDisposedStatus();
            // The null check runs before the try, so a null guid throws NullReferenceException to
            // the caller.
            if (guid == null)
            {
                throw new NullReferenceException("Can't set toast data with null guid");
            }
            try
            {
                // Toast texts come from the localized resources, and the payload text is cleared.
                // The GUID is set last, so if any text call throws, the GUID keeps its old value.
                this.m_RTWrapper.SetToastText(BeamerServiceToastText.APPNAME, AppResources.NLBeamerToastNotificationAppNameText);
                this.m_RTWrapper.SetToastText(BeamerServiceToastText.SESSIONSTARTED, AppResources.NLBeamerToastNotificationConnectedText);
                this.m_RTWrapper.SetToastText(BeamerServiceToastText.SESSIONSTOPPED, AppResources.NLBeamerToastNotificationDisconnectedText);
                this.m_RTWrapper.SetToastText(BeamerServiceToastText.SESSIONCHANGED, AppResources.NLBeamerToastNotificationUpdateText);
                this.m_RTWrapper.SetToastText(BeamerServiceToastText.PAYLOAD, "");
                this.m_RTWrapper.GUID = guid;
            }
            catch (AccessViolationException ex)
            {
                if (this.BeamerServiceAccessDenied != null)
                {
                    this.BeamerServiceAccessDenied(this, new BeamerErrorEventArgs("Access denied when calling SetToastData", ex));
                }
            }
            catch (Exception ex)
            {
                if (this.BeamerServiceGeneralException != null)
                {
                    this.BeamerServiceGeneralException(this, new BeamerErrorEventArgs("General exception when calling SetToastData", ex));
                }
            }
        }

        /// <summary>
        /// Sets accelerometer threshold data
        /// </summary>
        public void SetAccelerometerData(uint sampleInterval, float triggerThreshold)
        {
            this.CheckDisposedStatus();
            try
            {
                // If setting the interval throws, the threshold is not applied. The threshold
                // covers the WHOLE axis rather than a single one.
                this.m_RTWrapper.AccelerometerSampleInterval = sampleInterval;
                this.m_RTWrapper.SetAccelerometerAxisTriggerThreshold(BeamerServiceAccelerometerAxis.WHOLE, triggerThreshold);
            }
            catch (AccessViolationException ex)
            {
                if (this.BeamerServiceAccessDenied != null)
                {
                    this.BeamerServiceAccessDenied(this, new BeamerErrorEventArgs("Access denied when calling SetAccelerometerData", ex));
                }
            }
            catch (Exception ex)
            {
                if (this.BeamerServiceGeneralException != null)
                {
                    this.BeamerServiceGeneralException(this, new BeamerErrorEventArgs("General exception when calling SetAccelerometerData", ex));
                }
            }
        }

        /// <summary>
        /// Sets background application's notification time out
        /// </summary>
        public void SetToastTimeOut(uint timeout)
        {
            this.CheckDisposedStatus();
            try
            {
                // The value is passed on unchanged. This class never applies DEFAULT_TOAST_TIMEOUT
                // itself.
                this.m_RTWrapper.ToastTimeout = timeout;
            }
            catch (AccessViolationException ex)
            {
                if (this.BeamerServiceAccessDenied != null)
                {
                    this.BeamerServiceAccessDenied(this, new BeamerErrorEventArgs("Access denied when calling SetToastTimeOut", ex));
                }
            }
            catch (Exception ex)
            {
                if (this.BeamerServiceGeneralException != null)
                {
                    this.BeamerServiceGeneralException(this, new BeamerErrorEventArgs("General exception when calling SetToastTimeOut", ex));
                }
            }
        }

        /// <summary>
        /// Sets image quality
        /// </summary>
        public void SetImageQuality(AppSettings.QualitySettings qualitySetting)
        {
            // Error is rejected before the disposed check, so an Error setting throws
            // InvalidOperationException even on a disposed instance.
            if (qualitySetting.Equals(AppSettings.QualitySettings.Error))
            {
                throw new InvalidOperationException();
            }

            CheckDisposedStatus();

            Size size;
            float quality;
            bool is_16_9 = false;

            // The shorter side is passed as width. A 720 by 1280 screen gives 1280/720 ≈ 1.7778,
            // within 0.002 of 16:9, while 768 by 1280 gives about 1.6667 and falls back to the
            // 15:9 sizes.
            if (Screen.DisplayResolution.Height > Screen.DisplayResolution.Width)
            {
                is_16_9 = Is_16_9(Screen.DisplayResolution.Width, Screen.DisplayResolution.Height);
            }
            else
            {
                is_16_9 = Is_16_9(Screen.DisplayResolution.Height, Screen.DisplayResolution.Width);
            }


            switch (qualitySetting)
            {
                case AppSettings.QualitySettings.Quality:
                    // A reported height of exactly 480 gets the higher 0.9 factor, and every other
                    // height gets 0.7.
                    if (Screen.DisplayResolution.Height == 480)
                    {
                        quality = LOW_RES_QUALITY_QUALITY;
                    }
                    else
                    {
                        quality = QUALITY_QUALITY;
                    }
                    size = QUALITY_SIZE;
                    break;

                case AppSettings.QualitySettings.Balanced:
                    // For example, a 720 by 1280 screen is encoded at 480 by 853 in Balanced mode,
                    // while a 480 by 800 screen is encoded at 480 by 800.
                    if (is_16_9)
                    {
                        size = BALANCED_16_9_SIZE;
                    }
                    else
                    {
                        size = BALANCED_15_9_SIZE;
                    }
                    quality = BALANCED_QUALITY;
                    break;

                case AppSettings.QualitySettings.Speed:
                    if (is_16_9)
                    {
                        size = SPEED_16_9_SIZE;
                    }
                    else
                    {
                        size = SPEED_15_9_SIZE;
                    }
                    quality = SPEED_QUALITY;
                    break;

                // Any other setting value behaves like Quality.
                default:
                    if (Screen.DisplayResolution.Height == 480)
                    {
                        quality = LOW_RES_QUALITY_QUALITY;
                    }
                    else
                    {
                        quality = QUALITY_QUALITY;
                    }
                    size = QUALITY_SIZE;
                    break;
            }

            try
            {                
                // Aspect ratio is always kept and the image is always rotated by DEFAULT_ROTATION,
                // so only size and quality vary between settings.
                this.m_RTWrapper.SetImageEncodingSettings(size, DEFAULT_KEEP_ASPECT_RATIO, quality, DEFAULT_ROTATION);
            }
            catch (AccessViolationException ex)
            {
                if (this.BeamerServiceAccessDenied != null)
                {
                    this.BeamerServiceAccessDenied(this, new BeamerErrorEventArgs("Access to SetImageEncodingSettings denied.", ex));
                }
            }
            catch (Exception ex)
            {
                if (this.BeamerServiceGeneralException != null)
                {
                    this.BeamerServiceGeneralException(this, new BeamerErrorEventArgs("General exception when calling SetImageEncodingSettings", ex));
                }
            }

            // The setting is saved even when the encoding call above failed. Any save error is
            // swallowed without raising an event.
            try
            {
                AppSettings.Quality = qualitySetting;
                AppSettings.Save();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Compares given resolution to 16:9 resolution with tolerance 0.002
        /// </summary>
        /// <returns>true if resolution ratio is equal to (or almost equal to) 16:9</returns>
        public bool Is_16_9(double width, double height)
        {
            // The ratio is always the long side over the short side, so it is at least 1 and the
            // order of the arguments does not matter.
            double ratio;
            if (height > width)
            {
                ratio = height / width;
            }
            else
            {
                ratio = width / height;
            }

            // The test uses the absolute difference, so a ratio of 1.776 passes while 1.775, about
            // 0.0028 away, does not.
            if (Math.Abs(ratio - RATIO_16_9) > 0.002)
            {
                // ratio is not approximately 16:9
                return false;
            }
            else
            {
                return true;
            }
        }

        public AppSettings.QualitySettings GetImageQuality()
        {
            // Reads only the saved setting. It neither checks the disposed state nor touches the
            // wrapper.
            return AppSettings.Quality;
        }

        /// <summary>
        /// Disposes beamer service. Must be called before killing the application.
        /// </summary>
        public void Dispose()
        {
            // A second Dispose throws ObjectDisposedException, because the first one has already
            // nulled the wrapper.
            this.CheckDisposedStatus();
            try
            {
                this.m_RTWrapper.Dispose();
            }
            catch (AccessViolationException ex)
            {
                if (this.BeamerServiceAccessDenied != null)
                {
                    this.BeamerServiceAccessDenied(this, new BeamerErrorEventArgs("Access denied when disposing", ex));
                }
            }
            catch (Exception ex)
            {
                if (this.BeamerServiceGeneralException != null)
                {
                    this.BeamerServiceGeneralException(this, new BeamerErrorEventArgs("General exception when disposing", ex));
                }
            }
            // The wrapper is dropped even when its own Dispose failed, so the instance counts as
            // disposed either way.
            this.m_RTWrapper = null;
        }

        /// <summary>
        /// Checks if RTWrapper is disposed and throws and exception if it is
        /// </summary>
        private void CheckDisposedStatus()
        {
            if (this.m_RTWrapper == null)
            {
                throw new ObjectDisposedException("RTWrapper.cs");
            }
        }

        /// <summary>
        /// Converts version with ',' to version with '.'
        /// </summary>
        /// <returns>Converted version string</returns>
        private string ConvertServiceVersion(string version)
        {
            if (version == null)
            {
                throw new ArgumentNullException("Null version can't be converted");
            }

            // Commas become dots, and NUL characters at either end are trimmed, so "2,0\0\0"
            // becomes "2.0".
            string converted = version.Replace(',', '.');
            converted = converted.Trim('\0');
            return converted;

        }
    }
}
