using System.Collections.Generic;
using System.Windows;
using Xunit;

namespace Tests.Silverlight
{
    public class DependencyPropertyTests
    {
        private sealed class Gauge : DependencyObject
        {
            public static readonly List<string> Changes = new List<string>();

            public static readonly DependencyProperty LevelProperty = DependencyProperty.Register("Level", typeof(int), typeof(Gauge),
                new PropertyMetadata(5, (d, e) => Changes.Add(e.OldValue + ">" + e.NewValue)));
        }

        [Fact]
        public void ChangeCallbackRunsOnlyWhenTheValueChanges()
        {
            Gauge gauge = new Gauge();
            Gauge.Changes.Clear();
            Assert.Equal(5, gauge.GetValue(Gauge.LevelProperty));

            gauge.SetValue(Gauge.LevelProperty, 7);
            gauge.SetValue(Gauge.LevelProperty, 7);
            gauge.ClearValue(Gauge.LevelProperty);

            Assert.Equal(new[] { "5>7", "7>5" }, Gauge.Changes);
            Assert.Equal(DependencyProperty.UnsetValue, gauge.ReadLocalValue(Gauge.LevelProperty));
        }
    }
}
