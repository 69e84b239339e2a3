// Stand-in for the phone's Windows.UI.Xaml.Media.Animation.Storyboard (Windows Runtime XAML). Nothing is
// drawn, so a started storyboard runs to its end at the dispatcher's next turn: it holds its end
// (Filling) and raises Completed, unless it was stopped or begun again first.
using System.Collections.Generic;
using Windows.UI.Core;

namespace Windows.UI.Xaml.Media.Animation
{
    public sealed class Storyboard : Timeline
    {
        private readonly List<Timeline> children = new List<Timeline>();
        private ClockState state = ClockState.Stopped;
        private int run;

        public IList<Timeline> Children
        {
            get { return children; }
        }

        public void Begin()
        {
            state = ClockState.Active;
            int mine = ++run;
            Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                if (mine != run || state != ClockState.Active) return;
                state = ClockState.Filling;
                foreach (Timeline child in children) child.RaiseCompleted();
                RaiseCompleted();
            });
        }

        public void Stop()
        {
            run++;
            state = ClockState.Stopped;
        }

        public ClockState GetCurrentState()
        {
            return state;
        }
    }
}
