/*
 * Lets a view model end its dialog: Complete and Cancel push onto subjects that ShowAsync maps to
 * Ok and Cancel. Subjects don't replay, so calls made before ShowAsync subscribes are lost.
 */
using System.Reactive;
using System.Reactive.Subjects;
using velneNex.Umbrella.Services.Messaging;

namespace velneNex.Umbrella.Views.Messaging
{
    public class MessagingController : IMessagingController
    {
        internal readonly Subject<Unit> CompleteSubject = new Subject<Unit>();

        public void Complete()
        {
            CompleteSubject.OnNext(Unit.Default);
        }

        internal readonly Subject<Unit> CancelSubject = new Subject<Unit>();
        public void Cancel()
        {
            CancelSubject.OnNext(Unit.Default);
        }
    }
}
