// Replaces the TiltEffect sample class (TiltEffect.TiltEffect) that the apps carry: which elements tilt when
// touched, kept by the phone toolkit stand-in's TiltEffect. Nothing is drawn, so the tilt itself is not shown.
using System.Windows;

namespace TiltEffect
{
    public static class TiltEffect
    {
        public static void SetIsTiltEnabled(DependencyObject source, bool value)
        {
            Microsoft.Phone.Controls.TiltEffect.SetIsTiltEnabled(source, value);
        }
    }
}
