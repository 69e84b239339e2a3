/*
 * Opens and closes popup display strategies, each call returning an IAsyncValue<Unit> that
 * completes without a payload.
 */
using System.Windows.Controls.Primitives;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive;
using System.Reactive.Disposables;
using System.Windows;

namespace velneNex.Umbrella.Views.Messaging.DisplayStrategies
{
	public interface IPopupManager
	{
		IAsyncValue<Unit> Open(PopupDisplayStrategy popup);

		IAsyncValue<Unit> Close(PopupDisplayStrategy popup);
	}
}
