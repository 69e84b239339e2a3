/*
 * Displays nothing. The subject never emits, so the dialog ends only through the controller, and
 * the subject is disposed once the sequence ends or is unsubscribed.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Views.Messaging.DisplayStrategies
{
    public class NullDisplayStrategy : IAsyncMessaginServiceDisplayStrategy
    {
        public IAsyncValue<Unit> ShowAndWaitForExit()
        {
            var subject = new Subject<Unit>();
            return subject.Finally(() => subject.Dispose()).AsAsyncValue();
        }
    }
}
