using System;

namespace velneNex.Umbrella.Threading
{
	/// <summary>
	/// Guards an object: readers and writers get it one at a time, and a thread that holds it may
	/// take it again.
	/// </summary>
	public class Lock<T>
	{
		private readonly T _value;

		public Lock(T value)
		{
			_value = value;
		}

		public void Read(Action<T> action)
		{
			lock (_value)
			{
				action(_value);
			}
		}

		public TResult Read<TResult>(Func<T, TResult> function)
		{
			lock (_value)
			{
				return function(_value);
			}
		}

		public void Write(Action<T> action)
		{
			Read(action);
		}

		public TResult Write<TResult>(Func<T, TResult> function)
		{
			return Read(function);
		}

		/// <summary>
		/// Runs the action, under the same hold, only when the check finds it is not already done;
		/// gives the check's result.
		/// </summary>
		public bool Write(Func<T, bool> isDone, Action<T> action)
		{
			lock (_value)
			{
				if (isDone(_value))
				{
					return true;
				}
				action(_value);
				return false;
			}
		}
	}
}
