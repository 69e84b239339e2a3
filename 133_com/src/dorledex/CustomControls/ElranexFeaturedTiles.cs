/*
 * Shows a carousel of featured tiles that swaps to the next tile on a timer, on a flick, or on a
 * tap of an indicator button. The Data setter turns each row into a MarketingTile and adds one
 * indicator button per row, so tile, row and button share the same zero-based index.
 * processAnimations advances tileIndex, moves the old picture to imageB and the new one to imageA,
 * recolours the indicators, prepares the badges, starts the storyboard and restarts the timer.
 * ImageRoot_Loaded creates the images and the storyboard that processAnimations and the Data
 * setter use, so it has to run first. The timer fires off the UI thread, so its callback goes
 * through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Controls;
using System.Threading;
using System.ComponentModel;


namespace dorledex.CustomControls
{
    public partial class ElranexFeaturedTiles : CustomBase
    {
        /// <summary>
        /// One tile per row, in the same order as rows and the indicator buttons, so tileIndex
        /// indexes all three.
        /// </summary>
        MarketingTileCollection marketingTiles;
        /// <summary>
        /// Background for indicator buttons that are not the current tile.
        /// </summary>
        System.Windows.Media.SolidColorBrush brushGray = new System.Windows.Media.SolidColorBrush(new System.Windows.Media.Color() { R = 65, G = 64, B = 66, A = 255 });
        /// <summary>
        /// imageA shows the incoming tile and imageB the outgoing one during a swap.
        /// </summary>
        Image imageA;
        Image imageB;
        Image imageIsTrial;
        Image imagePlay;
        Image imagePremium;
        /// <summary>
        /// Starts at -1 so the first increment in processAnimations lands on tile 0.
        /// </summary>
        int tileIndex = -1;
        /// <summary>
        /// Milliseconds for the slide; the badge fades start once the slide ends.
        /// </summary>
        double _animationDuration = 500d;
        /// <summary>
        /// The first Loaded event only builds the visuals; any later Loaded event also runs a swap.
        /// </summary>
        Boolean InitialLoad = true;
        /// <summary>
        /// Milliseconds used as both the first delay and the repeat period of the timer.
        /// </summary>
        int timeToSwap = 5000;
        TimerCallback timerCallback;
        Timer timer;
        Object myState;
        Storyboard storyBoard;
        ExponentialEase exponentialEase;
        Duration duration;
        Duration durationHalf;
        /// <summary>
        /// Taken from the phone theme's accent brush and used for the current tile's indicator.
        /// </summary>
        SolidColorBrush indicatorColor = (System.Windows.Media.SolidColorBrush)System.Windows.Application.Current.Resources["PhoneAccentBrush"];

        bool isPlayAble;
        bool isPremium;
        bool isTrial;

        /// <summary>
        /// Registers the type with TiltEffect and stops before creating the timer in design mode.
        /// The timer reads timeToSwap now, so a later AnimationInterval value takes effect only
        /// when processAnimations recreates the timer.
        /// </summary>
        public ElranexFeaturedTiles()
		{
            InitializeComponent();
            TiltEffect.TiltableItems.Add(typeof(ElranexFeaturedTiles));

            marketingTiles = new MarketingTileCollection();
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;  // don't do rest of constructor in VisualStudio, it'll never work in designer
            }
            timerCallback = new TimerCallback(ElranexFeaturedTilesTimerClick);
            myState = new Object();
            timer = new Timer(timerCallback, myState, timeToSwap, timeToSwap);
        }

        #region Initialization 
        /// <summary>
        /// Builds the two sliding images, the badge overlay and the storyboard each time ImageRoot
        /// loads, after clearing any earlier children.
        /// </summary>
        private void ImageRoot_Loaded(object sender, RoutedEventArgs e)
        {
            //Clip Root
            RectangleGeometry a = new RectangleGeometry();
            // Clipping to the control's own size hides the parts of the images that slide outside
            // it.
            System.Windows.Rect rec = new System.Windows.Rect(0, 0, this.Width, this.Height);
            a.Rect = rec;
            this.LayoutRoot.Clip = a;

            ImageRoot.Children.Clear();
            ImageRoot.Width = Width;

            imageA = new Image();
            imageA.Width = Width;
            // Keeps a 1.6 width-to-height ratio, e.g. a width of 480 gives a height of 300.
            imageA.Height = Width / 1.6;
            imageA.Stretch = Stretch.UniformToFill;
            ImageRoot.Children.Add(imageA);
            imageB = new Image();
            imageB.Width = Width;
            imageB.Height = Width / 1.6;
            imageB.Stretch = Stretch.UniformToFill;
            ImageRoot.Children.Add(imageB);

            imageIsTrial = new Image();
            imageIsTrial.Source = new BitmapImage(new Uri("/icons/un-Locked_content.png", UriKind.Relative));
            imageIsTrial.Margin = new Thickness(0);
            imageIsTrial.Stretch = Stretch.None;
            imageIsTrial.Visibility = Visibility.Collapsed;
            imageIsTrial.HorizontalAlignment = HorizontalAlignment.Right;
            imageIsTrial.VerticalAlignment = VerticalAlignment.Top;

            imagePlay = new Image();
            imagePlay.Source = new BitmapImage(new Uri("/icons/Play_icon_48px.png", UriKind.Relative));
            imagePlay.Margin = new Thickness(12, 12, 0, 0);
            imagePlay.Stretch = Stretch.None;
            imagePlay.Visibility = Visibility.Collapsed;
            imagePlay.Opacity = 0;

            imagePremium = new Image();
            imagePremium.Source = new BitmapImage(new Uri("/icons/Locked_content.png", UriKind.Relative));
            imagePremium.Margin = new Thickness(0);
            imagePremium.Stretch = Stretch.None;
            imagePremium.Visibility = Visibility.Collapsed;
            imagePremium.HorizontalAlignment = HorizontalAlignment.Right;
            imagePremium.VerticalAlignment = VerticalAlignment.Top;
            imagePremium.Opacity = 0;

            StackPanel outer = new StackPanel();
            outer.Width = Width;
            outer.Orientation = Orientation.Horizontal;
            outer.Children.Add(imagePlay);

            Grid grid = new Grid();

            //Define columns
            ColumnDefinition columnDef1 = new ColumnDefinition();
            // The left column holds the play icon and the right one, 89 wide, holds the badges; a
            // width of 480 splits into 391 and 89.
            columnDef1.Width = new GridLength(Width - 89);
            grid.ColumnDefinitions.Add(columnDef1);
            ColumnDefinition columnDef2 = new ColumnDefinition();
            columnDef2.Width = new GridLength(89);
            grid.ColumnDefinitions.Add(columnDef2);

            //Set Column of the outer stackpanel
            Grid.SetColumn(outer, 0);
            // Trial and premium badges share one cell and overlap; processAnimations shows
            // whichever the tile needs.
            Grid.SetColumn(imageIsTrial, 1);
            Grid.SetColumn(imagePremium, 1);

            grid.Children.Add(outer);
            grid.Children.Add(imageIsTrial);
            grid.Children.Add(imagePremium);

            this.ImageRoot.Children.Add(grid);

            GestureListener gestureListenerImageRoot = GestureService.GetGestureListener((DependencyObject)ImageRoot);
            // Removing the handler before adding it keeps a repeated Loaded event from subscribing
            // it twice.
            gestureListenerImageRoot.Flick -= new System.EventHandler<FlickGestureEventArgs>(gestureListenerImageRoot_Flick);
            gestureListenerImageRoot.Flick += new System.EventHandler<FlickGestureEventArgs>(gestureListenerImageRoot_Flick);

            #region anmoation
            storyBoard = new Storyboard();
            exponentialEase = new ExponentialEase();
            exponentialEase.EasingMode = EasingMode.EaseInOut;
            duration = new Duration(TimeSpan.FromMilliseconds(this._animationDuration));
            durationHalf = new Duration(TimeSpan.FromMilliseconds(this._animationDuration / 2));

            DoubleAnimation da = null;

            // imageA slides in from the right edge to 0, through the Canvas.Left attached
            // property.
            da = new DoubleAnimation();
            da.From = this.Width;
            da.To = 0;
            da.Duration = duration;
            Storyboard.SetTarget(da, imageA);
            Storyboard.SetTargetProperty(da, new PropertyPath("(Canvas.Left)"));
            da.EasingFunction = exponentialEase;
            storyBoard.Children.Add(da);

            // imageB, holding the previous picture, slides out to the left at the same time and
            // over the same duration.
            da = new DoubleAnimation();
            da.From = 0;
            da.To = -this.Width;
            da.Duration = duration;
            Storyboard.SetTarget(da, imageB);
            Storyboard.SetTargetProperty(da, new PropertyPath("(Canvas.Left)"));
            da.EasingFunction = exponentialEase;
            storyBoard.Children.Add(da);

            // BeginTime equal to the slide duration makes each badge fade in after the slide; with
            // 500 ms it fades from 500 to 1000 ms.
            da = new DoubleAnimation();
            da.From = 0;
            da.To = 1;
            da.BeginTime = this.duration.TimeSpan;
            da.Duration = duration;
            Storyboard.SetTarget(da, imagePlay);
            Storyboard.SetTargetProperty(da, new PropertyPath("Opacity"));
            da.EasingFunction = exponentialEase;
            storyBoard.Children.Add(da);

            da = new DoubleAnimation();
            da.From = 0;
            da.To = 1;
            da.BeginTime = this.duration.TimeSpan;
            da.Duration = duration;
            Storyboard.SetTarget(da, imagePremium);
            Storyboard.SetTargetProperty(da, new PropertyPath("Opacity"));
            da.EasingFunction = exponentialEase;
            storyBoard.Children.Add(da);

            da = new DoubleAnimation();
            da.From = 0;
            da.To = 1;
            da.BeginTime = this.duration.TimeSpan;
            da.Duration = duration;
            Storyboard.SetTarget(da, imageIsTrial);
            Storyboard.SetTargetProperty(da, new PropertyPath("Opacity"));
            da.EasingFunction = exponentialEase;
            storyBoard.Children.Add(da);
            #endregion anmoation

            // The first load only builds; the constructor's timer or the Data setter starts the
            // first swap.
            if (InitialLoad)
            {
                InitialLoad = false;
                return;
            }
            else
                processAnimations();
        }



        #endregion Initialization

        /// <summary>
        /// Timer callbacks run on a thread-pool thread, so UI work is marshalled to the Dispatcher.
        /// </summary>
        private void ElranexFeaturedTilesTimerClick(Object myState)
        {
            this.Dispatcher.BeginInvoke(new Action(this.processAnimations));

        }


        /// <summary>
        /// Does nothing while there are no tiles, and in that case the timer is not recreated
        /// either.
        /// </summary>
        private void processAnimations()
        {
            if (marketingTiles.Count > 0)
            {
                tileIndex = tileIndex + 1;
                // Wraps to the start, e.g. with 3 tiles index 2 becomes 3 and then resets to 0.
                if (tileIndex >= marketingTiles.Count) tileIndex = 0;

                // Copies the current picture to imageB before replacing it, so the old tile slides
                // out while the new one slides in.
                imageB.Source = imageA.Source;

                imageA.Source = marketingTiles[tileIndex].TileImage;

                // Sets every indicator to gray and then the current one to the accent colour; this
                // expects one button per tile.
                for (int i = 0; i < this.ImageIndicatorArea.Children.Count; i++)
                {
                    ((this.ImageIndicatorArea.Children[i] as Button)).Background = brushGray;
                }

                ((this.ImageIndicatorArea.Children[tileIndex] as Button)).Background = indicatorColor;

                imageA.Tag = tileIndex;
                // Each badge the tile needs is set visible at opacity 0 so the storyboard can fade
                // it in; the others are collapsed.
                if (marketingTiles[tileIndex].IsPlayable)
                {
                    imagePlay.Opacity = 0;
                    imagePlay.Visibility = Visibility.Visible;
                }
                else
                {
                    imagePlay.Visibility = Visibility.Collapsed;
                }
                if (marketingTiles[tileIndex].IsPremium)
                {
                    imagePremium.Opacity = 0;
                    imagePremium.Visibility = Visibility.Visible;
                }
                else
                {
                    imagePremium.Visibility = Visibility.Collapsed;
                }
                if (marketingTiles[tileIndex].IsTrial)
                {
                    imageIsTrial.Opacity = 0;
                    imageIsTrial.Visibility = Visibility.Visible;
                }
                else
                {
                    imageIsTrial.Visibility = Visibility.Collapsed;
                }
         
                storyBoard.Begin();

                #region Used To recreate the timer after any selection
                // The timer is never created in design mode, so there is nothing to replace there.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }
                // Replacing the timer after each swap gives a tapped or flicked tile a full
                // interval before the next automatic swap.
                timerCallback = new TimerCallback(ElranexFeaturedTilesTimerClick);
                myState = new Object();

                timer.Dispose();
                timer = new Timer(timerCallback, myState, timeToSwap, timeToSwap);
                #endregion Used To recreate the timer after any selection

            }
        }

        /// <summary>
        /// Read only when ImageRoot_Loaded builds the storyboard, so a change affects only
        /// storyboards built after it.
        /// </summary>
        public double AnimationDuration
        {
            get { return this._animationDuration; }
            set { _animationDuration = value; }
        }

        public int AnimationInterval
        {
            get { return timeToSwap; }
            set { timeToSwap = value; }
        }

        public bool IsPlayAble
        {
            get { return isPlayAble; }
            set { isPlayAble = value; }
        }

        public bool IsPremium
        {
            get { return isPremium; }
            set { isPremium = value; }
        }

        public bool IsTrial
        {
            get { return isTrial; }
            set { isTrial = value; }
        }

        /// <summary>
        /// Read on every swap, so a new brush applies from the next swap.
        /// </summary>
        public System.Windows.Media.SolidColorBrush IndicatorColor
        {
            get { return indicatorColor; }
            set { indicatorColor = value; }
        }


        IDictionary<string, IElranexTableTemplate> templates;
        IElranexTableRow[] rows;
        com.prirovel.client.luaj.SysUINamedAttributeID[] attributes;

        public override IDictionary<string, IElranexTableTemplate> Templates
        {
            set { templates = value; }
        }

        /// <summary>
        /// Rebuilds the tile list and the indicator buttons from scratch. Without templates, values
        /// are taken by position: 0 title, 1 description, 2 absolute image URL, 3 to 5 the
        /// playable, premium and trial flags. A null value keeps the tile's default.
        /// </summary>
        public override IElranexTableRow[] Data
        {
            set
            {
                rows = value;
                marketingTiles.Clear();
                ImageIndicatorArea.Children.Clear();

                if (templates == null)
                {
                    #region Without Templates

                   

                    // j numbers the buttons from 0, and that number becomes each button's Tag.
                    j = 0;

                    foreach (IElranexTableRow row in rows)
                    {
                        MarketingTile obj = new MarketingTile("", "", "");

                        if (row.valueAt(0) != null)
                        {
                            obj.Title = (row.valueAt(0)).ToString();

                        }
                        if (row.valueAt(1) != null)
                        {
                            obj.Description = (row.valueAt(1)).ToString();
                        }

                        if (row.valueAt(2) != null)
                        {
                            obj.TileImageUrl = (row.valueAt(2)).ToString();
                            obj.TileImage = new BitmapImage(new Uri(obj.TileImageUrl, UriKind.Absolute));
                            // Each row with an image overwrites imageA, so the last row's picture
                            // stays there until processAnimations swaps.
                            imageA.Source = obj.TileImage;
                        }

                        if (row.valueAt(3) != null)
                            obj.IsPlayable = (Boolean)row.valueAt(3);
                        if (row.valueAt(4) != null)
                            obj.IsPremium = (Boolean)row.valueAt(4);
                        if (row.valueAt(5) != null)
                            obj.IsTrial = (Boolean)row.valueAt(5);

                        marketingTiles.Add(obj);

                        Button btn = new Button();
                        btn.Background = brushGray;
                        btn.Width = 50;
                        btn.Height = 50;
                        btn.BorderThickness = new Thickness(0, 0, 0, 0);
                        btn.HorizontalAlignment = HorizontalAlignment.Right;
                        // The zero-based Tag lets the tap handler find the tile this button stands
                        // for.
                        btn.Tag = j;
                        btn.Tap +=new EventHandler<System.Windows.Input.GestureEventArgs>(buttonImageIndicator_Tap);
                        ImageIndicatorArea.Children.Add(btn);
                        j++;
                    }

                    // Allows 50 per button but no more than the control's width, e.g. 12 rows give
                    // 600, which is capped to 480.
                    ImageIndicatorArea.Width = rows.Count() * 50;
                    if (ImageIndicatorArea.Width > this.Width)
                    {
                        ImageIndicatorArea.Width = this.Width;
                    }


                    // tileIndex is not reset here, so the swap continues from the previous index
                    // plus one, wrapping to 0 if it passes the new count.
                    processAnimations();

                    #endregion Without Templates

                }
                else
                {
                    #region With Templates

                    // Reads the "default" template's columns first; a missing key makes the
                    // dictionary lookup throw.
                    attributes = templates["default"].columns();     // get base column info

                    j = 0;
                    foreach (IElranexTableRow row in rows)
                    {

                        // Each row names its own template, and that template's column list
                        // replaces the default one for this row.
                        string template = row.template();             // get the template name
                        attributes = templates[template].columns();   // get descriptors about contents

                        MarketingTile obj = new MarketingTile("", "", "");

                        // i is the position of the current column, and the row's value at that
                        // same position is read.
                        i = 0;
                        foreach (com.prirovel.client.luaj.SysUINamedAttributeID attr in attributes)
                        {

                            // Matches columns by name, so column order can differ between
                            // templates; unknown names are skipped but still advance i.
                            if (attr.Name == "Title")
                            {
                                obj.Title = (row.valueAt(i)).ToString();
                            }
                            else if (attr.Name == "Description")
                            {
                                obj.Description = (row.valueAt(i)).ToString();
                            }
                            else if (attr.Name == "TileImageUrl")
                            {
                                obj.TileImageUrl = (row.valueAt(i)).ToString();
                                obj.TileImage = new BitmapImage(new Uri(obj.TileImageUrl, UriKind.Absolute));
                                imageA.Source = obj.TileImage;
                            }
                            else if (attr.Name == "IsPlayable")
                            {
                                obj.IsPlayable = (Boolean)row.valueAt(i);
                            }
                            else if (attr.Name == "IsPremium")
                            {
                                obj.IsPremium = (Boolean)row.valueAt(i);
                            }
                            else if (attr.Name == "IsTrial")
                            {
                                obj.IsTrial = (Boolean)row.valueAt(i);
                            }
                            i++;
                        }
                        marketingTiles.Add(obj);
                        Button btn = new Button();
                        btn.Background = brushGray;
                        btn.Width = 50;
                        btn.Height = 50;
                        btn.BorderThickness = new Thickness(0, 0, 0, 0);
                        btn.HorizontalAlignment = HorizontalAlignment.Right;
                        btn.Tag = j;
                        btn.Tap +=new EventHandler<System.Windows.Input.GestureEventArgs>(buttonImageIndicator_Tap);
                        ImageIndicatorArea.Children.Add(btn);
                        j++;
                    }
                    // Same width rule as without templates: 50 per button, capped at the control's
                    // width.
                    ImageIndicatorArea.Width = rows.Count() * 50;
                    if (ImageIndicatorArea.Width > this.Width)
                    {
                        ImageIndicatorArea.Width = this.Width;
                    }

                    processAnimations();
                    #endregion With Templates

                }
            }
        }

        /// <summary>
        /// Returns the base value; assigning a value has no effect here.
        /// </summary>
        public override int Selected
        {
            get
            {
                return base.Selected;
            }
            set
            {
               
            }
        }

        public override void SetData(IElranexTableRow[] rows, int index, int delcount)
        {
           
        }


        /// <summary>
        /// Reports the current tile as a one-based index through OnClickIndex and passes the
        /// matching row through OnRowClick.
        /// </summary>
        private void ImageRoot_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            CustomEvents.OnClickIndex(this, tileIndex + 1);
            CustomEvents.OnRowClick(this, rows[tileIndex], "ElranexFeaturedTiles");
        }


        /// <summary>
        /// A flick in any direction advances to the next tile, the same as a timer tick.
        /// </summary>
        private void gestureListenerImageRoot_Flick(object sender, FlickGestureEventArgs e)
        {
            Orientation direction = e.Direction;
            double angle = e.Angle;
            processAnimations();
        }

        /// <summary>
        /// Loop counters shared by the Data setter: i is the column position and j the button
        /// number.
        /// </summary>
        int i; int j;
        /// <summary>
        /// Reports the zero-based tileIndex, unlike the tap handler, which adds one.
        /// </summary>
        private void ImageRoot_Hold(object sender, System.Windows.Input.GestureEventArgs e)
        {
            CustomEvents.OnHold(this, tileIndex);
            CustomEvents.OnRowHold(this, rows[tileIndex], "ElranexFeaturedtiles");
        }

        /// <summary>
        /// Uses the same Tag minus one step as the button handler, so the swap's increment lands on
        /// the tapped tile.
        /// </summary>
        private void rectangleImageIndicator_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Rectangle rm = (Rectangle)sender;
            tileIndex = (int)rm.Tag - 1;
            processAnimations();

        }

        /// <summary>
        /// Subtracting one from the Tag lets processAnimations' increment land on the tapped tile:
        /// Tag 2 becomes 1 and then 2, and Tag 0 becomes -1 and then 0.
        /// </summary>
        void buttonImageIndicator_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Button btn = (Button)sender;
            tileIndex = (int)btn.Tag - 1;
            processAnimations();
        }
    }
}
