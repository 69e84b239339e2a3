/*
 * Builds a grid of radio buttons from an EditData, with one button per source clip at that clip's
 * grid cell. Pressing a button raises AddNewCutPointEvent with the clip's SourceDatum.
 * CreateControl must run first: it stores the EditData, sizes the LayoutRoot rows and columns, and
 * fills the radioButtons array that the other methods index by [Y][X].
 * SetCurrentTimeVidGridConfiguration enables only the buttons whose clip spans a given time.
 * SetCurrent checks the current cut point's button, or unchecks and disables every button when
 * there is none or it is the end marker.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Telnezo.Api.Model;
using GalaSoft.MvvmLight.Command;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Common.Model;
using Telnezo.Model;

namespace Telnezo.Controls
{
    public partial class SelectorDynamicGridUserControl : UserControl
    {
        /// <summary>
        /// Source id of the end cut point, which has no grid cell.
        /// </summary>
        private const string ENDTAG = "END";
        /// <summary>
        /// Static, so the buttons of every instance of this control share one radio group, and
        /// checking any one unchecks the rest.
        /// </summary>
        private static readonly string GROUPNAME = "RemixPageRadioButtonVideoSelectorGroup";

        /// <summary>
        /// Raised with the SourceDatum bound to a button when that button's command runs.
        /// </summary>
        public event EventHandler<SourceDatum> AddNewCutPointEvent;

        /// <summary>
        /// Jagged array indexed [row][column], that is [Y][X]; null until CreateControl runs.
        /// </summary>
        private RadioButton[][] radioButtons;
        private VideoGridColors videoGridColors = new VideoGridColors();
        /// <summary>
        /// One command shared by all buttons; each button passes its own SourceDatum as
        /// CommandParameter.
        /// </summary>
        private DelegateCommand<SourceDatum> SelectCommand;
        private EditCutPointProportionalPosition currentEditCutPoint;
        private EditData editData;

        public SelectorDynamicGridUserControl()
        {
            InitializeComponent();
            this.SelectCommand = new DelegateCommand<SourceDatum>(SelectCommandExecute);
            this.ControlStateManager.Action = true;
        }

        void SelectCommandExecute(SourceDatum datum)
        {
            if (AddNewCutPointEvent != null)
            {
                this.AddNewCutPointEvent(this, datum);
            }
        }


        public void SetCurrent(EditCutPointProportionalPosition ecp)
        {
            this.currentEditCutPoint = ecp;
            // A null cut point and the END marker are both treated as no current clip.
            if (ecp != null && ecp.OriginalEditCutPoint.SourceId != ENDTAG)
            {
                // For example, VidgridPosition X=1, Y=0 selects row 0, column 1. CreateControl
                // must have run and the position must lie inside the grid, or the index throws.
                RadioButton radioButton = this.radioButtons[ecp.OriginalEditCutPoint.VidgridPosition.Y][ecp.OriginalEditCutPoint.VidgridPosition.X];
                if (radioButton.IsChecked == false)
                {
                    radioButton.IsChecked = true;
                }
            }
            else
            {
                // Covers every cell of the grid, including cells with no clip that were never
                // added to LayoutRoot.
                foreach (var item in this.radioButtons)
                {
                    foreach (RadioButton radioButton in item)
                    {
                        if (radioButton.IsChecked == true)
                        {
                            radioButton.IsChecked = false;
                        }
                        radioButton.IsEnabled = false;
                    }
                }
            }
        }


        /// <summary>
        /// Touches only cells that have a datum. For example, with Offset 2 and Duration 3 the
        /// button is enabled for times strictly between 2 and 5, and disabled at exactly 2 or 5.
        /// </summary>
        public void SetCurrentTimeVidGridConfiguration(double currentTime)
        {
            foreach (SourceDatum datum in this.editData.Datum)
            {
                RadioButton r = this.radioButtons[datum.VidgridPosition.Y][datum.VidgridPosition.X];
                if (currentTime > datum.Offset && currentTime < datum.Offset + datum.Duration)
                {
                    if (r.IsEnabled == false)
                    {
                        r.IsEnabled = true;
                    }
                }
                else if (r.IsEnabled == true)
                {
                    r.IsEnabled = false;
                }
            }
        }



        /// <summary>
        /// Here x is the row count and y the column count, because CreateControl passes Height then
        /// Width. Button [i][j] is placed at Grid row i, column j.
        /// </summary>
        void CreateRadioButtons(int x, int y)
        {
            radioButtons = new RadioButton[x][];

            for (int i = 0; i < x; i++)
            {
                radioButtons[i] = new RadioButton[y];

                for (int j = 0; j < y; j++)
                {
                    RadioButton radioButton = new RadioButton();
                    radioButton.GroupName = GROUPNAME;
                    radioButton.SetValue(Grid.RowProperty, i);
                    radioButton.SetValue(Grid.ColumnProperty, j);

                    // Looked up in this control's resources for each button; if the key is missing
                    // or is not a Style, the default look remains.
                    var style = base.Resources["RadioButtonStyle1"] as Style;
                    if (style != null)
                    {
                        radioButton.Style = style;
                    }

                    // The colour is chosen from the cell position by VideoGridColors.
                    radioButton.Foreground = this.videoGridColors.GetColor(i, j);
                    radioButtons[i][j] = radioButton;
                }
            }
        }


        /// <summary>
        /// Every row and column gets a star size of 1, so cells share the space evenly. For
        /// example, Height 2 and Width 3 give two half-height rows and three one-third-width
        /// columns.
        /// </summary>
        public void CreateControl(EditData editData)
        {
            this.editData = editData;
            LayoutRoot.ColumnDefinitions.Clear();
            LayoutRoot.RowDefinitions.Clear();

            for (int i = 0; i < this.editData.VidgridSize.Height; i++)
            {
                LayoutRoot.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            }

            for (int i = 0; i < this.editData.VidgridSize.Width; i++)
            {
                LayoutRoot.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            }
            // Height becomes the first array dimension, matching the [Y][X] indexing below.
            this.CreateRadioButtons(this.editData.VidgridSize.Height, this.editData.VidgridSize.Width);
            // Removes buttons left from an earlier call; only cells that have a datum are added
            // back, and the other buttons stay off screen.
            LayoutRoot.Children.Clear();
            foreach (var item in this.editData.Datum)
            {
                this.radioButtons[item.VidgridPosition.Y][item.VidgridPosition.X].Command = this.SelectCommand;
                this.radioButtons[item.VidgridPosition.Y][item.VidgridPosition.X].CommandParameter = item;
                LayoutRoot.Children.Add(this.radioButtons[item.VidgridPosition.Y][item.VidgridPosition.X]);
            }
            // Set back to false once the grid is built, reversing the true value set in the
            // constructor.
            this.ControlStateManager.Action = false;
        }
    }
}
