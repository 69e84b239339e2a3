/*
 * Presents an async command as a progress source, reporting PartialProgress while it executes and
 * Complete otherwise. Its error stream is always empty.
 */
using System;
using System.Reactive.Linq;

using velneNex.Umbrella.Client.Commands;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Phone.Utilities.Status
{
    public class CommandProgressSourceDecorator : IProgressSource
    {
        private readonly IAsyncCommand2 command;

        public CommandProgressSourceDecorator(IAsyncCommand2 command)
        {
            this.command = command;
        }

        public IObservable<ProgressState> StateChanged
        {
            get
            {
                // The current IsExecuting value is emitted first. After that, the flag is read
                // again on each IsExecuting change notification, so every value is the flag as it
                // stood at that moment.
                return command.ObserveProperty("IsExecuting").Select(_ => command.IsExecuting).StartWith(command.IsExecuting).Select(value => value ? ProgressState.PartialProgress : ProgressState.Complete);
            }
        }

        public IObservable<Exception> Errors
        {
            get { return Observable.Empty<Exception>(); }
        }
    }
}
