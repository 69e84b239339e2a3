/*
 * Wraps a slider so that moving the mouse over it sets the value from the pointer's horizontal
 * position, and reports the final value with its range through CustomEvents.OnChangePosition when
 * a manipulation completes. The tracking flag is set from manipulation start to completion, and
 * while it is set the Value and Position setters ignore outside updates, so they don't override
 * the user's drag. MinValue and MaxValue pass straight through to the inner slider.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace dorledex.CustomControls
{
    public partial class ElranexCustomSlider : CustomBase
    {
        #region Constructors

        public ElranexCustomSlider()
        {
            InitializeComponent();

            // With both step sizes at zero, track clicks and step input leave the value unchanged,
            // so the value changes only through mouse movement, dragging or the property setters.
            this.slider.LargeChange = 0;
            this.slider.SmallChange = 0;
            this.slider.ManipulationStarted += new EventHandler<ManipulationStartedEventArgs>( slider_ManipulationStarted );
            this.slider.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>( slider_ManipulationCompleted );
            this.slider.MouseEnter += new MouseEventHandler( slider_MouseEnter );
            this.slider.MouseMove += new MouseEventHandler( slider_MouseMove );
            this.slider.MouseLeave += new MouseEventHandler( slider_MouseLeave );
        }

        private void slider_MouseLeave( object sender, MouseEventArgs e )
        {
            this.LayoutRoot.IsHitTestVisible = true;
        }

        private void slider_MouseEnter( object sender, MouseEventArgs e )
        {
            // LayoutRoot stops hit testing while the pointer is over the slider, and
            // slider_MouseLeave turns it back on.
            this.LayoutRoot.IsHitTestVisible = false;
        }

        private void slider_MouseMove( object sender, MouseEventArgs e )
        {
            // The pointer's fraction of the slider width is scaled by the range; for example, X =
            // 50 on a width of 200 with range 0 to 10 gives 0.25 * 10 = 2.5.
            this.slider.Value = ( e.GetPosition( slider ).X / this.slider.Width ) * ( this.slider.Maximum - this.slider.Minimum );
        }

        private void slider_ManipulationStarted( object sender, ManipulationStartedEventArgs e )
        {
            this.tracking = true;
        }

        private void slider_ManipulationCompleted( object sender, ManipulationCompletedEventArgs e )
        {
            this.tracking = false;
            // Runs after tracking is cleared, so listeners get the settled value, minimum and
            // maximum once per completed manipulation.
            CustomEvents.OnChangePosition( this, this.slider.Value, this.slider.Minimum, this.slider.Maximum );
        }
        #endregion

        #region Properties

        public double Value
        {
            get
            {
                return this.slider.Value;
            }
            set
            {
                // Drops the new value while the user is dragging.
                if ( !tracking ) 
                {
                    this.slider.Value = value;
                }
            }
        }

        public override double Position
        {
            set
            {
                if ( !tracking )
                {
                    this.slider.Value = value;
                }
            }
            get
            {
                return this.slider.Value;
            }
        }

        public override double MinValue
        {
            set
            {
                this.slider.Minimum = value;
            }
            get
            {
                return this.slider.Minimum;
            }
        }

        public override double MaxValue
        {
            set
            {
                this.slider.Maximum = value;
            }
            get
            {
                return this.slider.Maximum;
            }
        }

        private bool tracking;

        #endregion
    }
}
