// Stands in for the Player Framework's MediaPlayer: a MediaElement with the player's start position and saved state;
// no transport controls are drawn.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.PlayerFramework
{
    public class MediaPlayer : ContentControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(MediaPlayer), new PropertyMetadata(null, OnSourceChanged));

        private readonly MediaElement element = new MediaElement();

        public MediaPlayer()
        {
            Content = element;
            element.MediaOpened += (s, e) =>
            {
                if (StartupPosition.HasValue) element.Position = StartupPosition.Value;
                var opened = MediaOpened;
                if (opened != null) opened(this, e);
            };
            element.CurrentStateChanged += (s, e) =>
            {
                var changed = CurrentStateChanged;
                if (changed != null) changed(this, e);
            };
        }

        public event RoutedEventHandler MediaOpened;
        public event RoutedEventHandler CurrentStateChanged;

        public Uri Source { get { return (Uri)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public TimeSpan? StartupPosition { get; set; }
        public MediaElementState CurrentState { get { return element.CurrentState; } }

        public void Play() { element.Play(); }
        public void Pause() { element.Pause(); }

        public MediaState GetMediaState()
        {
            return new MediaState { IsPlaying = element.CurrentState == MediaElementState.Playing, Position = element.Position };
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MediaPlayer)d).element.Source = (Uri)e.NewValue;
        }
    }
}
