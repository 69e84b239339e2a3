// 021 with 022: a page's element animated as the libraries' callers do it. Once the page is loaded (022's
// WaitForloadedAsync), its named element is found (FindControlByType), clipped to its size (CreateClip) and given a
// composite transform (GetOrCreateCompositeTransform); then 021 animates one property of it on the phone's loop until
// the animation completes, and the element's state is printed before and after.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Raldavan.Animation;
using Raldavan.Animation.Interpolator;
using Raldavan.Common.UI;

namespace LibrariesExample
{
    internal static class Animate
    {
        public static int Run(string[] args)
        {
            var property = (EnumAnimationProperties)Enum.Parse(typeof(EnumAnimationProperties), args[0]);
            double to = double.Parse(args[1], CultureInfo.InvariantCulture);
            double duration = args.Length > 2 ? double.Parse(args[2], CultureInfo.InvariantCulture) : 0.5;

            DispatcherLoop.Current.AttachToCurrentThread();
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            var root = new Grid { Name = "LayoutRoot" };
            root.Children.Add(new StackPanel { Children = { new Border { Name = "Tile", Width = 200, Height = 100 } } });
            Task shown = Show(root, property, to, duration);
            new Application { RootVisual = root };
            while (!shown.IsCompleted)
            {
                DispatcherLoop.Current.Pump();
                Thread.Sleep(10);
            }
            try
            {
                shown.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }

        private static async Task Show(Grid root, EnumAnimationProperties property, double to, double duration)
        {
            await root.WaitForloadedAsync();
            Border tile = FrameworkElementExtensions.FindControlByType<Border>(root, "Tile");
            tile.CreateClip(new Rect(0, 0, tile.Width, tile.Height));
            CompositeTransform transform = tile.GetOrCreateCompositeTransform();
            Print("loaded", tile, transform);
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} to {1} in {2} s", property, to, duration));
            await AnimationLibrary.RunAnimationAsync(tile, property, to, InterpolatorFactory.GetPowerEaseOutInterpolator(2), 0, duration,
                () => Console.WriteLine("completed"));
            Print("end", tile, transform);
        }

        private static void Print(string when, Border tile, CompositeTransform t)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                "{0}: {1} Opacity={2} TranslateX={3} TranslateY={4} Rotation={5} ScaleX={6} ScaleY={7} Clip={8}",
                when, tile.Name, tile.Opacity, t.TranslateX, t.TranslateY, t.Rotation, t.ScaleX, t.ScaleY, ((RectangleGeometry)tile.Clip).Rect));
        }
    }
}
