using System;
using System.ComponentModel;
using System.Windows.Input;
using velneNex.Umbrella.Client.Commands;

namespace velneNex.Umbrella.Presentation.Commands
{
	/// <summary>
	/// A command that runs the inner one, then the executed action, then the completed action once
	/// the inner command, if it works asynchronously, has finished.
	/// </summary>
	public class CommandDecorator : ICommand
	{
		private readonly ICommand _inner;
		private readonly Action<object> _onExecuted;
		private readonly Action<object> _onCompleted;

		public CommandDecorator(ICommand inner, Action<object> onExecuted, Action<object> onCompleted)
		{
			_inner = inner;
			_onExecuted = onExecuted;
			_onCompleted = onCompleted;
		}

		public event EventHandler CanExecuteChanged
		{
			add { _inner.CanExecuteChanged += value; }
			remove { _inner.CanExecuteChanged -= value; }
		}

		public bool CanExecute(object parameter)
		{
			return _inner.CanExecute(parameter);
		}

		public void Execute(object parameter)
		{
			_inner.Execute(parameter);
			_onExecuted(parameter);

			var asyncCommand = _inner as IAsyncCommand2;
			if (asyncCommand == null || !asyncCommand.IsExecuting)
			{
				_onCompleted(parameter);
				return;
			}

			PropertyChangedEventHandler handler = null;
			handler = (s, e) =>
			{
				if (e.PropertyName == "IsExecuting" && !asyncCommand.IsExecuting)
				{
					asyncCommand.PropertyChanged -= handler;
					_onCompleted(parameter);
				}
			};
			asyncCommand.PropertyChanged += handler;
		}
	}
}
