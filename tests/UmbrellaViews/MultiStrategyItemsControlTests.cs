using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using velneNex.Umbrella.Views.Controls;
using Xunit;

namespace Tests.UmbrellaViews
{
    [Collection("PhoneHost")]
    public class MultiStrategyItemsControlTests
    {
        private static void PumpUntil(Func<bool> condition)
        {
            for (var end = DateTime.UtcNow.AddSeconds(10); !condition(); Thread.Sleep(10))
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("The condition never held.");
                DispatcherLoop.Current.Pump();
            }
        }

        [Fact]
        public void AnItemInsertedAtTheTop_GetsTheFirstCell()
        {
            UmbrellaApp.Start();
            var videos = new ObservableCollection<string> { "Lake", "Harbour" };
            var list = new MultiStrategyItemsControl { ItemTemplate = new DataTemplate { ContentFactory = () => new TextBlock() }, ItemsSource = videos };
            list.RaiseLoaded();
            var cells = ((Panel)VisualTreeHelper.GetChild(list, 0)).Children;
            PumpUntil(() => cells.Count == 2);

            videos.Insert(0, "Skaters");
            PumpUntil(() => cells.Count == 3);

            Assert.Equal(videos, cells.Cast<FrameworkElement>().Select(c => (string)c.DataContext));
        }

        [Fact]
        public void ObservableBinding_WithoutResubscribeOnLoad_DoesNotRunAFinishedSourceAgainWhenTheElementReloads()
        {
            UmbrellaApp.Start();
            var runs = 0;
            var title = new TextBlock();
            title.RaiseLoaded();
            ObservableBinding.SetOptions(title, ObservableBindingOptions.None);
            ObservableBinding.SetName(title, "Text");
            ObservableBinding.SetValue(title, Observable.Defer(() => Observable.Return("Lake " + ++runs)));
            PumpUntil(() => title.Text != null);
            PumpFor(TimeSpan.FromMilliseconds(200));
            var runsBefore = runs;

            title.RaiseUnloaded();
            title.RaiseLoaded();
            PumpFor(TimeSpan.FromMilliseconds(200));

            Assert.Equal(runsBefore, runs);
        }

        private static void PumpFor(TimeSpan time)
        {
            for (var end = DateTime.UtcNow + time; DateTime.UtcNow < end; Thread.Sleep(10))
            {
                DispatcherLoop.Current.Pump();
            }
        }
    }
}
