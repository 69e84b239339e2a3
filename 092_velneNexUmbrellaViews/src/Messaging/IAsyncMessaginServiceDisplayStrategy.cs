/*
 * Display strategy that shows a message and gives an async value for its exit.
 */
using System.Reactive;

namespace velneNex.Umbrella.Views.Messaging
{
    public interface IAsyncMessaginServiceDisplayStrategy
    {
        IAsyncValue<Unit> ShowAndWaitForExit();
    }
}
