using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace dorledex.CustomControls
{
    /// <summary>
    /// Wrap a Image control with a custom default image control for image load errors.
    /// </summary>
    /// <remarks>This control is intended to wrap a System Image control that loads without
    /// error exceptions. If an exception occurs while attempting to load the image from its
    /// Image.source property, it will attempt to load the default image based upon the passed-in
    /// definition.</remarks>
    public partial class ElranexCustomImage : CustomBase
    {

        #region Constructors

        /// <summary>
        /// Shows an image and, when loading fails, replaces it with the image at DefaultImage.
        /// </summary>
        public ElranexCustomImage()
        {
            InitializeComponent();

            // wireup the exception event handler
            this.Loaded += new RoutedEventHandler( ElranexCustomImage_Loaded );
        }

        void ElranexCustomImage_Loaded( object sender, RoutedEventArgs e )
        {
            // The inner Image's failure handler is attached only once the control has loaded.
            this.image.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>( image_ImageFailed );
        }

        #endregion

        #region Properties

        BitmapImage source;

        /// <summary>
        /// Set or Get a System Image source object
        /// </summary>
        /// <remarks>The Source property is a dependency property allowing for data binding of a
        /// System Image source object.</remarks>
        public ImageSource Source
        {
            get
            {
                return (ImageSource)GetValue( SourceProperty );
            }

            set
            {
                SetValue( SourceProperty, value );
                // The inner Image shows the value as stored in the dependency property, so both
                // stay in step.
                this.image.Source = (ImageSource)GetValue( SourceProperty );
                this.source = value as BitmapImage;
                if ( this.source != null )
                {
                    // A BitmapImage raises its own ImageFailed, so each assigned bitmap gets its
                    // own subscription. Sources of other ImageSource types only rely on the inner
                    // Image's event.
                    this.source.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>( source_ImageFailed );
                }
            }
        }

        /// <summary>
        /// Source dependency property to allow for data binding of a System Image source object.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register( "Source", typeof( System.Windows.Media.ImageSource ),
            typeof( ElranexCustomImage ), null );

        /// <summary>
        /// Relative path to the fallback image, used whenever the inner image or its bitmap fails
        /// to load.
        /// </summary>
        string _defaultImage = "/Images/priroVel_Logo-173X173.png";

        /// <summary>
        /// Default image to load for an image load error within the System Source control.
        /// </summary>
        /// <remarks>The default image to attempt to load if the Source image load failed.</remarks>
        public string DefaultImage
        {
            get
            {
                return _defaultImage;
            }
            set
            {
                _defaultImage = value;
            }
        }

        #endregion

        #region Methods

        private void image_ImageFailed( object sender, ExceptionRoutedEventArgs e )
        {
            // The path is taken as a relative Uri, so DefaultImage must be a relative path, not an
            // absolute one.
            BitmapImage dflt_image = new BitmapImage( new Uri( _defaultImage , UriKind.Relative ) );
            // attempt load default image
            this.Source = dflt_image;
        }

        /// <summary>
        /// Same fallback as image_ImageFailed, but raised by the BitmapImage itself rather than by
        /// the inner Image.
        /// </summary>
        private void source_ImageFailed( object sender, ExceptionRoutedEventArgs e )
        {
            // Going through the Source setter keeps the dependency property, the inner Image and
            // the tracked bitmap in agreement.
            BitmapImage dflt_image = new BitmapImage( new Uri( _defaultImage, UriKind.Relative ) );
            // attempt load default image
            this.Source = dflt_image;
        }

        #endregion
    }
}
