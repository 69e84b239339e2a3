/*
 * Wraps one native BeamerRuntimeComponent, created with the wrapper, and exposes its settings and
 * operations through IRTWrapper, mostly by passing each property and call straight through. The
 * only state kept on the managed side is the last accelerometer sample interval, which SetMode
 * sends to the component again just before switching to Beaming mode. Disposing the wrapper
 * disposes the component, and later calls still go to that disposed component.
 */
using System;
using Nokia.Beamer.Native.RT;
using Windows.Foundation;

namespace Nokia.Beamer.NextGeneration
{
    public sealed class RTWrapper : IRTWrapper, IDisposable
    {
        private BeamerRuntimeComponent m_BeamerRuntimeComponent = new BeamerRuntimeComponent();
        /// <summary>
        /// Copy of the interval last given to AccelerometerSampleInterval, kept because that
        /// property has no getter; it stays 0 until first set.
        /// </summary>
        private uint m_SampleInterval;
        /// <summary>
        /// Write-only: the value goes to the component and cannot be read back through the wrapper.
        /// </summary>
        public string GUID { set { m_BeamerRuntimeComponent.GUID = value; } }
        public string RequestUrl
        {
            get { return m_BeamerRuntimeComponent.RequestUrl; }
            set { m_BeamerRuntimeComponent.RequestUrl = value; }
        }

        public string DeleteSessionUrl
        {
            get { return m_BeamerRuntimeComponent.DeleteSessionUrl; }
            set { m_BeamerRuntimeComponent.DeleteSessionUrl = value; }
        }

        public string ShareSessionUrl
        {
            get { return m_BeamerRuntimeComponent.ShareUrl; }
            set { m_BeamerRuntimeComponent.ShareUrl = value; }
        }

        public string BaseSessionUrl
        {
            get { return m_BeamerRuntimeComponent.BaseUrl; }
            set { m_BeamerRuntimeComponent.BaseUrl = value; }
        }

        public string Session
        {
            get { return m_BeamerRuntimeComponent.Session; }
            set { m_BeamerRuntimeComponent.Session = value; }
        }

        public string Status { get { return m_BeamerRuntimeComponent.Status; } }

        public string Version { get { return m_BeamerRuntimeComponent.Version; } }

        public uint ToastTimeout
        {
            get { return m_BeamerRuntimeComponent.ToastTimeout; }
            set { m_BeamerRuntimeComponent.ToastTimeout = value; }
        }

        public string Token
        {
            get { return m_BeamerRuntimeComponent.Token; }
            set { m_BeamerRuntimeComponent.Token = value; }
        }

        public uint UploadTimeout
        {
            get { return m_BeamerRuntimeComponent.UploadTimeout; }
            set { m_BeamerRuntimeComponent.UploadTimeout = value; }
        }

        /// <summary>
        /// Each set both stores the value in m_SampleInterval and forwards it, so SetMode can
        /// re-apply it later; setting 50 stores 50 and sends 50.
        /// </summary>
        public uint AccelerometerSampleInterval
        {
            set
            {
                m_SampleInterval = value;
                m_BeamerRuntimeComponent.AccelerometerSampleInterval = value;
            }
        }

        public string UserAgent
        {
            get { return m_BeamerRuntimeComponent.UserAgent; }
            set { m_BeamerRuntimeComponent.UserAgent = value; }
        }
        
        public void BeamCurrentScreen()
        {
             m_BeamerRuntimeComponent.BeamCurrentScreen();        
        }

        /// <summary>
        /// The reference is kept after disposing, so a second Dispose call reaches the component's
        /// Dispose again.
        /// </summary>
        public void Dispose()
        {
            if (m_BeamerRuntimeComponent != null)
            {
                m_BeamerRuntimeComponent.Dispose();
            }
        }

        public BeamerServiceMode GetMode()
        {
            return m_BeamerRuntimeComponent.GetMode();
        }

        /// <summary>
        /// For Beaming, the stored interval is written back through the property setter before the
        /// mode changes, so the component holds it when beaming starts; if none was ever set, 0 is
        /// sent. Other modes forward only the mode and toast flag.
        /// </summary>
        public void SetMode(BeamerServiceMode mode, bool toast)
        {
            if (mode.Equals(BeamerServiceMode.Beaming))
            {
                AccelerometerSampleInterval = m_SampleInterval;
            }
            m_BeamerRuntimeComponent.SetMode(mode,toast);
        }

        public void SetToastText(BeamerServiceToastText text, String value)
        {
            m_BeamerRuntimeComponent.SetToastText(text,value);
        }

        public void SetAccelerometerAxisTriggerThreshold(BeamerServiceAccelerometerAxis axis, float threshold)
        {
            m_BeamerRuntimeComponent.SetAccelerometerAxisTriggerThreshold(axis, threshold);
        }

        /// <summary>
        /// Size, aspect flag, quality and rotation are passed unchanged; no range check on quality
        /// is done here.
        /// </summary>
        public void SetImageEncodingSettings(Size size, bool keepAspectRatio, float quality, ImageRotation rotation)
        {
            m_BeamerRuntimeComponent.SetImageEncodingSettings(size,keepAspectRatio,quality,rotation);
        }
    }
}
