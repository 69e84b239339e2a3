/*
 * Adapts an async value view model into a progress source. A waiting state maps to the chosen
 * fetching state and any other state maps to Complete, while errors pass straight through from the
 * view model.
 */
using System;
using System.Reactive.Linq;
using velneNex.Umbrella.Presentation.Light.Extensions;

namespace velneNex.Umbrella.Phone.Utilities.Status
{
    public class AsyncValueViewModelProgressSourceDecorator : IProgressSource
    {
        private readonly IAsyncValueViewModel _avvm;
        private readonly ProgressState _fetchingState;

        public AsyncValueViewModelProgressSourceDecorator(IAsyncValueViewModel avvm,
            ProgressState fetchingState = ProgressState.PartialProgress)
        {
            if (avvm == null)
            {
                throw new ArgumentNullException("avvm");
            }

            _avvm = avvm;
            _fetchingState = fetchingState;
        }

        public IObservable<ProgressState> StateChanged
        {
            get
            {
                // Complete is emitted first, so subscribers have a state before the view model
                // reports one. The fetching state defaults to PartialProgress.
                return _avvm.State.Select(x => x.IsWaiting() ? _fetchingState : ProgressState.Complete).StartWith(ProgressState.Complete);
            }
        }

        public IObservable<Exception> Errors
        {
            get { return _avvm.Error; }
        }
    }
}
