// Replaces the phone toolkit's Microsoft.Phone.Controls.TiltEffect: which elements tilt when touched (IsTiltEnabled,
// and the control types that tilt). Nothing is drawn, so the tilt itself is not shown.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Phone.Controls
{
    public class TiltEffect : DependencyObject
    {
        public static readonly DependencyProperty IsTiltEnabledProperty =
            DependencyProperty.RegisterAttached("IsTiltEnabled", typeof(bool), typeof(TiltEffect), new PropertyMetadata(false));

        private static readonly List<Type> tiltableItems = new List<Type>();

        private TiltEffect()
        {
        }

        /// <summary>The control types that tilt when tilt is enabled on them or their container.</summary>
        public static List<Type> TiltableItems
        {
            get { return tiltableItems; }
        }

        public static bool GetIsTiltEnabled(DependencyObject source)
        {
            return (bool)source.GetValue(IsTiltEnabledProperty);
        }

        public static void SetIsTiltEnabled(DependencyObject source, bool value)
        {
            source.SetValue(IsTiltEnabledProperty, value);
        }

        /// <summary>Ends the animation that returns a tilted element to rest; nothing is tilted here, since nothing is drawn.</summary>
        public static void StopTiltReturnStoryboardAndCleanup()
        {
        }
    }
}
