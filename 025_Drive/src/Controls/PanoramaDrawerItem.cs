/*
 * Provides the drawer's content pane, loaded from XAML, with a scroll viewer, a translate
 * transform and a content control whose template is set from outside. The drawer uses these parts
 * to enable or reset scrolling and to apply its item template. The explicit interface members
 * forward Tap, DataContext and Width to the inherited control members.
 */
namespace Drive.Controls
{
    using Drive.Controls.Interfaces;
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public class PanoramaDrawerItem : UserControl, IPanoramaDrawerItem
    {
        internal TranslateTransform ControlTranslate;
        internal ScrollViewer scrollViewer;
        /// <summary>
        /// This field hides the inherited UserControl.Content, so inside this class Content refers
        /// to the named ContentControl from the XAML.
        /// </summary>
        internal ContentControl Content;
        private bool _contentLoaded;

        event EventHandler<GestureEventArgs> Drive.Controls.Interfaces.IPanoramaDrawerItem.Tap
        {
            add
            {
                base.Tap += value;
            }
            remove
            {
                base.Tap -= value;
            }
        }
        
        /// <summary>
        /// Forwards to the inherited DataContext, so setting it through the interface reaches the
        /// bindings in the loaded XAML.
        /// </summary>
        object Drive.Controls.Interfaces.IPanoramaDrawerItem.DataContext
        {
            get
            {
                return base.DataContext;
            }
            set
            {
                base.DataContext = value;
            }
        }
        
        double Drive.Controls.Interfaces.IPanoramaDrawerItem.Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
            }
        }

        /// <summary>
        /// Null until InitializeComponent has run; the constructor runs it, so any constructed
        /// instance has it set.
        /// </summary>
        public ScrollViewer ScrollViewer
        {
            get
            {
                return this.scrollViewer;
            }
        }

        public TranslateTransform Translate
        {
            get
            {
                return this.ControlTranslate;
            }
        }

        /// <summary>
        /// Write-only; it replaces the template of the inner content control, which is how
        /// PanoramaDrawer.ItemsTemplate reaches the displayed items.
        /// </summary>
        public ControlTemplate ItemTemplate
        {
            set
            {
                this.Content.Template = value;
            }
        }

        public PanoramaDrawerItem()
        {
            this.InitializeComponent();
        }

        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/Drive;component/Controls/PanoramaDrawerItem.xaml", UriKind.Relative));
            this.ControlTranslate = (TranslateTransform)base.FindName("ControlTranslate");
            this.scrollViewer = (ScrollViewer)base.FindName("scrollViewer");
            this.Content = (ContentControl)base.FindName("Content");
        }

    }
}
