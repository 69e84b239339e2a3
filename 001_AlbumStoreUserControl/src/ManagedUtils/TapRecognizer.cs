using System;
using Windows.UI.Xaml;

namespace ManagedUtils
{
    /// <summary>
    /// Tells a single tap from the pointer's presses and releases: a press and release of one pointer within
    /// MaxTapTime ms that moved at most MaxTapMove pixels, with no further press within DoubleTapTime ms
    /// (a second tap makes a double tap, which is the renderer's zoom).
    /// </summary>
    public class TapRecognizer
    {
        private const int MaxTapTime = 500;
        private const double MaxTapMove = 20;
        private const int DoubleTapTime = 300;

        private readonly DispatcherTimer m_confirmTimer = new DispatcherTimer();
        private int m_pointerId = -1;
        private double m_pressX;
        private double m_pressY;
        private int m_pressTime;

        public TapRecognizer()
        {
            m_confirmTimer.Interval = TimeSpan.FromMilliseconds(DoubleTapTime);
            m_confirmTimer.Tick += ConfirmTimer_Tick;
        }

        public event EventHandler<EventArgs> OnSingleTapConfirmed;

        public void OnPress(double x, double y, int pointerId, int timestamp)
        {
            // A press while a tap waits for confirmation makes it a double tap.
            bool secondTap = m_confirmTimer.IsEnabled;
            m_confirmTimer.Stop();
            m_pointerId = secondTap ? -1 : pointerId;
            m_pressX = x;
            m_pressY = y;
            m_pressTime = timestamp;
        }

        public void OnRelease(double x, double y, int pointerId, int timestamp)
        {
            if (pointerId != m_pointerId)
                return;
            m_pointerId = -1;
            if (timestamp - m_pressTime <= MaxTapTime && Math.Abs(x - m_pressX) <= MaxTapMove && Math.Abs(y - m_pressY) <= MaxTapMove)
                m_confirmTimer.Start();
        }

        private void ConfirmTimer_Tick(object sender, object e)
        {
            m_confirmTimer.Stop();
            if (OnSingleTapConfirmed != null)
                OnSingleTapConfirmed(this, EventArgs.Empty);
        }
    }
}
