/*
 * Command contract with change notification and a read-only execution flag.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace velneNex.Umbrella.Client.Commands
{
	public interface IAsyncCommand2 : ICommand, INotifyPropertyChanged
	{
		bool IsExecuting { get; }
	}
}
