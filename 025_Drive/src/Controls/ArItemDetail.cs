/*
 * Builds, in code, a black panel with a wrapped white title and a grey, right-aligned distance,
 * sized to a fixed width and to the map icon height.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xna.Framework.GamerServices;

namespace Drive.Controls
{
    internal class ArItemDetail : UserControl
    {
        public const int DetailsMinWidth = 240;
        public const int DetailsMaxWidth = 240;

        private TextBlock titleBlock;
        private TextBlock distanceBlock;

        public ArItemDetail()
        {
            Content = InitializeComponent();
        }

        public String Title
        {
            get { return titleBlock.Text; }
            set { titleBlock.Text = value; }
        }

        public String Distance
        {
            get { return distanceBlock.Text; }
            set { distanceBlock.Text = value; }
        }

        private UIElement InitializeComponent()
        {
            var grid = new Grid()
            {
                Background = new SolidColorBrush(System.Windows.Media.Colors.Black) ,
            };

            this.titleBlock = new TextBlock
            {
                FontSize = 30,
                FontWeight = FontWeights.SemiBold,
                TextWrapping = TextWrapping.Wrap,
                Foreground = new SolidColorBrush(System.Windows.Media.Colors.White),
                HorizontalAlignment = HorizontalAlignment.Left,
                Padding = new Thickness(12, 7, 0, 5)
            };
            Grid.SetRow(this.titleBlock, 0);

            this.distanceBlock = new TextBlock
            {
                FontSize = 26,
                Foreground = new SolidColorBrush(Color.FromArgb(255, 153, 153, 153)), // This is final color, don't localize
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness(12, 0, 10, 12)
            };
            Grid.SetRow(this.distanceBlock, 1);

            grid.Children.Add(titleBlock);
            grid.Children.Add(distanceBlock);

            // constraint size
            this.MinHeight = Nokia.Maps.OneWorld.Texture.IconHeight;
            this.MaxHeight = Nokia.Maps.OneWorld.Texture.IconHeight;
            this.MinWidth = ArItemDetail.DetailsMinWidth;
            this.MaxWidth = ArItemDetail.DetailsMaxWidth;

            return grid;
        }
    }
}
