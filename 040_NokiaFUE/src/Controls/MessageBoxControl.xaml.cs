namespace Nokia.FUE.Controls
   {
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Provides the message box control
    /// </summary>
    public partial class MessageBoxControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The XAML reaches these values through bindings, because the constructor sets DataContext
        /// to this control. Each defaults to an empty string.
        /// </summary>
        public static readonly DependencyProperty TitleTextProperty = DependencyProperty.Register("TitleText", typeof(string), typeof(Nokia.FUE.Controls.MessageBoxControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty BodyTextProperty = DependencyProperty.Register("BodyText", typeof(string), typeof(Nokia.FUE.Controls.MessageBoxControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Body2TextProperty = DependencyProperty.Register("Body2Text", typeof(string), typeof(Nokia.FUE.Controls.MessageBoxControl), new PropertyMetadata(string.Empty));
        
        public static readonly DependencyProperty Button1TextProperty = DependencyProperty.Register("Button1Text", typeof(string), typeof(Nokia.FUE.Controls.MessageBoxControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Button2TextProperty = DependencyProperty.Register("Button2Text", typeof(string), typeof(Nokia.FUE.Controls.MessageBoxControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Button1ClickProperty = DependencyProperty.Register("Button1Click", typeof(EventHandler), typeof(Nokia.FUE.Controls.MessageBoxControl), new PropertyMetadata(null));
        public static readonly DependencyProperty Button2ClickProperty = DependencyProperty.Register("Button2Click", typeof(EventHandler), typeof(Nokia.FUE.Controls.MessageBoxControl), new PropertyMetadata(null));
        
        
        /// <summary>
        /// The Event is raised when the property is changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies the property change date bindings
        /// </summary>
        /// <param name="propertyName">The property name</param>
        public void NotifyPropertyChanged(String propertyName)
        {
            // Raise the event
            if (PropertyChanged != null)
            {
                // The event is raised synchronously on the caller's thread.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The event used for button1 click
        /// </summary>
        public event EventHandler Button1Click;

        /// <summary>
        /// The event used for button2 click
        /// </summary>
        public event EventHandler Button2Click;

        /// <summary>
        /// Initializes a new instance of the MessageBoxControl class.
        /// </summary>
        public MessageBoxControl()
        {
            // This must run first, because the text blocks scaled below are created here.
            this.InitializeComponent();

            // read the physical screen resolution of the device
            object resolution;
            bool isPresent = Microsoft.Phone.Info.DeviceExtendedProperties.TryGetValue("PhysicalScreenResolution", out resolution);

            if (isPresent)
            {
                // The cast assumes the device reports a Size. Only an exact 1080x1920 match
                // shrinks the text, and other resolutions keep the XAML sizes.
                Size currentResolution = (Size)resolution;
                
                // on 1080p screens the texts are reduced
                if (currentResolution == new Size(1080, 1920))
                {
                    // update the texts to 80% of the font size     
                    this.MessageBoxTitleText.FontSize *= 0.8;
                    // The scaling runs once per instance and compounds if repeated, so a size of
                    // 30 becomes 24. The buttons are not scaled.
                    this.MessageBoxBodyText.FontSize *= 0.8;
                    this.MessageBoxBody2Text.FontSize *= 0.8;
                }   
            }

            //Initiaize the DataContext and DataBinding
            this.DataContext = this;                     
        }

        /// <summary>
        /// Property to show the Title Text in the MessageBox
        /// </summary>
        public string TitleText
        {
            get
            {
                return (string)GetValue(MessageBoxControl.TitleTextProperty);
            }

            set
            {
                // Assigning the current value raises nothing. PropertyChanged fires only through
                // this setter, never when the value is set by SetValue, a style or a binding.
                if (value != (string)GetValue(MessageBoxControl.TitleTextProperty))
                {
                    SetValue(MessageBoxControl.TitleTextProperty, value);

                    // Call OnPropertyChanged whenever the property is updated
                    this.NotifyPropertyChanged("TitleText");
                }
            }
        }

        /// <summary>
        /// Property to show the Body Text in the MessageBox
        /// </summary>
        public string BodyText
        {
            get
            {
                return (string)GetValue(MessageBoxControl.BodyTextProperty);
            }

            set
            {
                if (value != (string)GetValue(MessageBoxControl.BodyTextProperty))
                {
                    SetValue(MessageBoxControl.BodyTextProperty, value);

                    // Call OnPropertyChanged whenever the property is updated
                    this.NotifyPropertyChanged("BodyText");
                }
            }
        }

        /// <summary>
        /// Property to show the Body2 Text in the MessageBox
        /// </summary>
        public string Body2Text
        {
            get
            {
                return (string)GetValue(MessageBoxControl.Body2TextProperty);
            }

            set
            {
                if (value != (string)GetValue(MessageBoxControl.Body2TextProperty))
                {
                    SetValue(MessageBoxControl.Body2TextProperty, value);

                    // Call OnPropertyChanged whenever the property is updated
                    this.NotifyPropertyChanged("Body2Text");
                }
            }
        }

        /// <summary>
        /// Property that encapsulates the Button1 
        /// </summary>
        public Button Button1
        {
            get
            {
                // This exposes the inner button so callers can change it directly. Changes made
                // this way bypass the Button1Text binding only if Content is overwritten.
                return this.MessageBoxButton1;
            }
        }

        /// <summary>
        /// Property that encapsulates the Button2 
        /// </summary>
        public Button Button2
        {
            get
            {
                return this.MessageBoxButton2;
            }
        }

        /// <summary>
        /// Property to show the button1 text
        /// </summary>
        public string Button1Text
        {
            get
            {
                return (string)GetValue(Nokia.FUE.Controls.MessageBoxControl.Button1TextProperty);
            }

            set
            {
                if (value != (string)GetValue(Nokia.FUE.Controls.MessageBoxControl.Button1TextProperty))
                {
                    SetValue(Nokia.FUE.Controls.MessageBoxControl.Button1TextProperty, value);

                    // Call OnPropertyChanged whenever the property is updated
                    this.NotifyPropertyChanged("Button1Text");
                }
            }
        }

        /// <summary>
        /// Property to show the button2 text
        /// </summary>
        public string Button2Text
        {
            get
            {
                return (string)GetValue(Nokia.FUE.Controls.MessageBoxControl.Button2TextProperty);
            }

            set
            {
                if (value != (string)GetValue(Nokia.FUE.Controls.MessageBoxControl.Button2TextProperty))
                {
                    SetValue(Nokia.FUE.Controls.MessageBoxControl.Button2TextProperty, value);

                    // Call OnPropertyChanged whenever the property is updated
                    this.NotifyPropertyChanged("Button2Text");
                }
            }
        }

        /// <summary>
        /// The handler for the Button1 Click Event
        /// </summary>
        /// <param name="sender">The object that generate this event</param>
        /// <param name="e">Parameter that describe the event</param>
        private void MessageBoxButton1_Click(object sender, RoutedEventArgs e)
        {
            if (this.Button1Click != null)
            {
                // The sender is this control, not the inner button. The button's RoutedEventArgs
                // are passed on unchanged.
                this.Button1Click(this, e);
            }
        }

        /// <summary>
        /// The handler for the Button2 Click Event
        /// </summary>
        /// <param name="sender">The object that generate this event</param>
        /// <param name="e">Parameter that describe the event</param>
        private void MessageBoxButton2_Click(object sender, RoutedEventArgs e)
        {
            if (this.Button2Click != null)
            {
                this.Button2Click(this, e);
            }
        }

        /// <summary>
        /// Shows the message box.
        /// </summary>
        /// <param name="callback">The delegate callback to be called when animation is completed</param>
        public void ShowMessageBox(EventHandler callback = null)
        {             
            // If the named grid is not found, the method returns without animating and the
            // callback is never called.
            var messageBox = this.FindName("MessageBoxContent") as Grid;
            if (messageBox == null)
            {
                return;
            }

            // setting the inital opacity as zero
            messageBox.Opacity = 0;

            Storyboard sb = new Storyboard();
            // The callback runs when the flip ends, with the storyboard as sender. If no callback
            // is given, an empty handler is attached.
            sb.Completed += (callback != null) ? callback : (s, a) =>
            {
            };

            DoubleAnimation rotateAnimation = new DoubleAnimation();
            // The arguments are days, hours, minutes, seconds and milliseconds, so this is 90 ms.
            // Hide uses 80 ms.
            rotateAnimation.Duration = new System.TimeSpan(0, 0, 0, 0, 90);
            // Rotating from -90 to 0 brings the panel from edge-on to flat. Hide continues from 0
            // to 90 in the same direction, so the panel flips through rather than back.
            rotateAnimation.From = -90;
            rotateAnimation.To = 0;

            // The property path expects the grid's Projection to be a PlaneProjection, as the XAML
            // declares. Another projection type would break both animations.
            Storyboard.SetTarget(rotateAnimation, messageBox);
            //// Specify what we are animating
            Storyboard.SetTargetProperty(rotateAnimation, new PropertyPath("(UIElement.Projection).(PlaneProjection.RotationX)"));

            sb.Children.Add(rotateAnimation);

            // Begin is deferred to the dispatcher so the flip starts after the current work
            // finishes. Opacity goes to 1 only after Begin, so the panel is never seen flat before
            // it has been turned edge-on at -90.
            this.Dispatcher.BeginInvoke(
            () =>
            {
                // Begin the animation
                sb.Begin();

                messageBox.Opacity = 1;
            });
        }

        /// <summary>
        /// Hides the message box
        /// </summary>
        /// <param name="callback">The delegate callback to be called when animation is completed</param>
        public void HideMessageBox(EventHandler callback = null)
        {
            var messageBox = this.FindName("MessageBoxContent") as Grid;
            if (messageBox == null)
            {                
                return;
            }

            // A storyboard's default fill holds the end value. After hiding, the panel stays
            // edge-on at 90 with Opacity still 1, and Show resets both values.
            Storyboard sb = new Storyboard();
            sb.Completed += (callback != null) ? callback : (s, a) =>
                {
                };

            DoubleAnimation rotateAnimation = new DoubleAnimation();
            rotateAnimation.Duration = new System.TimeSpan(0, 0, 0, 0, 80);
            rotateAnimation.From = 0;
            rotateAnimation.To = 90;

            Storyboard.SetTarget(rotateAnimation, messageBox);
            Storyboard.SetTargetProperty(rotateAnimation, new System.Windows.PropertyPath("(UIElement.Projection).(PlaneProjection.RotationX)"));

            sb.Children.Add(rotateAnimation);

     
                // Begin the animation
                this.Dispatcher.BeginInvoke(() => sb.Begin());
            }
        }
    }
