/*
 * Draws a tile whose title, logo, flags, background and index are dependency properties, and
 * LayoutRoot uses the control itself as its data context. Outside design mode, a thread-pool timer
 * ticks every 3 to 5 seconds. Each tick is passed to the UI thread, where processAnimations
 * alternates between the forward and backward play-icon storyboards. On Loaded the tile joins the
 * tilt effect, clips its root to its size and gives half its height to each panel.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
namespace dorledex.CustomControls
{
    public partial class ElranexStaticTile : UserControl
    {
        private TimerCallback timerCallback;
        private Timer timer;
        private Random rand;
        /// <summary>
        /// Used as both the first delay and the repeat period, and drawn once per instance, so
        /// separate tiles usually tick at different times.
        /// </summary>
        private int randTimer;
        /// <summary>
        /// Starts false and is flipped before each use, so the first tick runs the forward
        /// rotation.
        /// </summary>
        private bool rotateForward;
        /// <summary>
        /// Registered with null metadata, so none of these properties has a change callback and
        /// each starts at its type's default.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(string), typeof(ElranexStaticTile), null);

        public static readonly DependencyProperty ImageLogoProperty =
        DependencyProperty.Register("ImageLogo", typeof(string), typeof(ElranexStaticTile), null);

        public static readonly DependencyProperty IsPlayableProperty =
        DependencyProperty.Register("IsPlayable", typeof(bool), typeof(ElranexStaticTile), null);

        public static readonly DependencyProperty IsFavoriteProperty =
        DependencyProperty.Register("IsFavorite", typeof(bool), typeof(ElranexStaticTile), null);

        public static readonly DependencyProperty TileBackgroundProperty =
        DependencyProperty.Register("TileBackground", typeof(Brush), typeof(ElranexStaticTile), null);

        public static readonly DependencyProperty IndexProperty =
        DependencyProperty.Register("Index", typeof(int), typeof(ElranexStaticTile), null);

        public ElranexStaticTile()
        {
            InitializeComponent();

            this.IsPlayable = false;
            this.IsFavorite = false;
            // Bindings inside LayoutRoot resolve against this control's own properties, such as
            // Title and TileBackground.
            this.LayoutRoot.DataContext = this;
            this.TileBackground = (SolidColorBrush)Application.Current.Resources["PhoneAccentBrush"];

            //Disable the timer while it's in design mode to avoid design time exceptions
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Create the TimerCallback delegate
            timerCallback = new TimerCallback(ElranexStaticTileTimerClick);

            // Create an instance of the Timer class
            object anObject = new object();
            rand = new Random();
            // Next excludes its upper bound, so the period is 3000 to 4999 ms.
            randTimer = rand.Next(3000, 5000);
            timer = new Timer(timerCallback, anObject, randTimer, randTimer);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            TiltEffect.TiltableItems.Add(typeof(ElranexStaticTile));
      

            RectangleGeometry rg = new RectangleGeometry();
            // Uses the explicit Width and Height, so content animated past the tile's edges is
            // hidden.
            Rect r = new Rect(0, 0, this.Width, this.Height);
            rg.Rect = r;
            this.LayoutRoot.Clip = rg;

            // For a tile 200 pixels tall, the title and logo panels each get 100 pixels.
            this.panelTitle.Height = this.Height / 2;
            this.panelTitle.Width = this.Width;

            this.panelLogo.Height = this.Height / 2;
            this.panelLogo.Width = this.Width;

        }

        private void ElranexStaticTileTimerClick(Object myState)
        {
            // Timer callbacks run off the UI thread, so the storyboards are started through the
            // Dispatcher.
            Dispatcher.BeginInvoke(new Action(processAnimations));
        }

        private void processAnimations()
        {
            rotateForward = !rotateForward;
            if (rotateForward)
                RotatePlayIconForward.Begin();
            else RotatePlayIconBackward.Begin();
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string ImageLogo
        {
            get { return (string)GetValue(ImageLogoProperty); }
            set { SetValue(ImageLogoProperty, value); }
        }

        public bool IsPlayable
        {
            get { return (bool)GetValue(IsPlayableProperty); }
            set { SetValue(IsPlayableProperty, value); }
        }

        public bool IsFavorite
        {
            get { return (bool)GetValue(IsFavoriteProperty); }
            set { SetValue(IsFavoriteProperty, value); }
        }

        public Brush TileBackground
        {
            get { return (Brush)GetValue(TileBackgroundProperty); }
            set { SetValue(TileBackgroundProperty, value); }
        }

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing the left button runs the tilt storyboard, and releasing it runs the untilt
            // storyboard.
            storyboardTilt.Begin();
        }

        private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            storyboardUntilt.Begin();
        }
    }
}
