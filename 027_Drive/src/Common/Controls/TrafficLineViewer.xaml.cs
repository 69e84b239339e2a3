/*
 * Draws a horizontal traffic bar: each TrafficInfo in the bound sequence becomes one grid column
 * sized by its share of the length and filled with a colour picked from its level. Setting
 * TrafficGraph fires the change callback, which hands the new sequence to SetGraph. SetGraph wipes
 * the previous columns and canvases and then rebuilds them in sequence order. The four colour
 * properties are read only while the graph is being built.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections;
using Drive.Common.Entities;

namespace Drive.Common.Controls
{
    public partial class TrafficLineViewer : UserControl
    {
        public TrafficLineViewer()
        {
            InitializeComponent();
        }

        #region Public Properties

        /// <summary>
        /// The colour properties have no change callback, so changing one after TrafficGraph is set
        /// leaves the drawn segments in their old colours until the graph is set again.
        /// </summary>
        public static readonly DependencyProperty TrafficBlockedColorProperty =
            DependencyProperty.Register("TrafficBlockedColor", typeof(Color), typeof(TrafficLineViewer), null);

        public static readonly DependencyProperty TrafficRedColorProperty =
            DependencyProperty.Register("TrafficRedColor", typeof(Color), typeof(TrafficLineViewer), null);

        public static readonly DependencyProperty TrafficYellowColorProperty =
            DependencyProperty.Register("TrafficYellowColor", typeof(Color), typeof(TrafficLineViewer), null);

        public static readonly DependencyProperty TrafficNormalColorProperty =
            DependencyProperty.Register("TrafficNormalColor", typeof(Color), typeof(TrafficLineViewer), null);

        public static readonly DependencyProperty TrafficGraphProperty =
            DependencyProperty.Register("TrafficGraph", typeof(IEnumerable<TrafficInfo>), typeof(TrafficLineViewer),
            new PropertyMetadata(OnTrafficGraphChanged));


        public Color TrafficBlockedColor
        {
            get { return (Color)GetValue(TrafficBlockedColorProperty); }
            set { SetValue(TrafficBlockedColorProperty, value); }
        }

        public Color TrafficRedColor
        {
            get { return (Color)GetValue(TrafficRedColorProperty); }
            set { SetValue(TrafficRedColorProperty, value); }
        }

        public Color TrafficYellowColor
        {
            get { return (Color)GetValue(TrafficYellowColorProperty); }
            set { SetValue(TrafficYellowColorProperty, value); }
        }

        public Color TrafficNormalColor
        {
            get { return (Color)GetValue(TrafficNormalColorProperty); }
            set { SetValue(TrafficNormalColorProperty, value); }
        }

        public IEnumerable<TrafficInfo> TrafficGraph
        {
            get { return (IEnumerable<TrafficInfo>)GetValue(TrafficGraphProperty); }
            set { SetValue(TrafficGraphProperty, value); }
        }
        #endregion

        #region Called Methods
        /// <summary>
        /// Runs on every new TrafficGraph value, including null, which leaves the bar empty.
        /// </summary>
        private static void OnTrafficGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var elem = d as TrafficLineViewer;
            var trafficGraph = e.NewValue as IEnumerable<TrafficInfo>;

            elem.SetGraph(trafficGraph);
        }
        #endregion

        #region Logic Methods

        private void SetGraph(IEnumerable<TrafficInfo> graphItemsList)
        {
            var index = 0;
            // Clearing first means a null sequence still removes the old bar, and repeated sets
            // never stack columns.
            RemoveCurrentGraph();

            if (graphItemsList == null)
            {
                return;
            }

            foreach (var item in graphItemsList)
            {
                // Star widths are relative: items of 30 and 70 percent give 0.3* and 0.7*, so the
                // bar splits 30:70 across the width, and the percents need not add up to 100 for
                // the columns to fill it.
                RootGrid.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(item.PercentLength / 100.0, GridUnitType.Star)
                });

                var color = GetColorForTrafficLevel(item.Level);

                var rec = new Canvas()
                {
                    Background = new SolidColorBrush(color),
                };

                // The column index follows enumeration order, so the first item is drawn in column
                // 0.
                rec.SetValue(Grid.ColumnProperty, index++);

                RootGrid.Children.Add(rec);
            }
        }

        private Color GetColorForTrafficLevel(uint trafficLevel)
        {
            // Levels 3, 2 and 1 map to blocked, red and yellow; 0 and any larger value fall back
            // to the normal colour.
            switch (trafficLevel)
            {
                case 3:
                    return TrafficBlockedColor;

                case 2:
                    return TrafficRedColor;

                case 1:
                    return TrafficYellowColor;

                case 0:
                default:
                    return TrafficNormalColor;
            }
        }

        private void RemoveCurrentGraph()
        {
            // Both collections are cleared together, so no canvas is left pointing at a column
            // that no longer exists.
            RootGrid.ColumnDefinitions.Clear();
            RootGrid.Children.Clear();
        }
        #endregion

    }
}
