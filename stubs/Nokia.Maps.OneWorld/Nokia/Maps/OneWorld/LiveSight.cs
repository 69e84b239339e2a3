// Stands in for the maps SDK's Nokia.Maps.OneWorld LiveSight (the camera view with markers): its state only.
using System;
using System.ComponentModel;
using System.Windows;

namespace Nokia.Maps.OneWorld
{
    public enum ActivationAnimation { None, Jump }

    public enum LiveSightChangeReason { UserRequest, Application }

    public class LiveSightIsVisibleEventArgs : CancelEventArgs
    {
        public LiveSightChangeReason? Reason { get; set; }

        /// <summary>The visibility asked for.</summary>
        public bool IsVisible { get; set; }
    }

    public class LiveSight
    {
        private bool isVisible;

        public event EventHandler<LiveSightIsVisibleEventArgs> IsVisibleChanging;

        public ActivationAnimation ActivationAnimation { get; set; }
        public LiveSightTextureProvider TextureProvider { get; set; }
        public bool IsPauseSceneEnabled { get; set; }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                var args = new LiveSightIsVisibleEventArgs { Reason = LiveSightChangeReason.Application, IsVisible = value };
                if (IsVisibleChanging != null) IsVisibleChanging(this, args);
                if (!args.Cancel) isVisible = value;
            }
        }
    }

    /// <summary>The size of a marker's texture in LiveSight.</summary>
    public class Texture
    {
        public const int IconWidth = 96;
        public const int IconHeight = 96;

        public FrameworkElement Element { get; set; }
        public float Opacity { get; set; }
    }

    /// <summary>Draws the detail of a LiveSight marker; the app's subclass gives the element to show.</summary>
    public class LiveSightTextureProvider
    {
        protected virtual Texture GetDetailTexture(IMarker marker)
        {
            return null;
        }

        protected virtual void OnDetailTextureRemoved(IMarker marker)
        {
        }

        protected Texture CreateFrameworkElementTexture(FrameworkElement element, float opacity)
        {
            return new Texture { Element = element, Opacity = opacity };
        }

        protected void UpdateDetailsTexture(IMarker marker)
        {
            GetDetailTexture(marker);
        }
    }
}
