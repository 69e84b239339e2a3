using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace velneNex.Umbrella.Binding
{
	/// <summary>
	/// A base for objects whose properties raise PropertyChanged, named by a property expression.
	/// </summary>
	public abstract class Bindable : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Stores the value and raises PropertyChanged when it differs from the stored one.
		/// </summary>
		protected bool SetValue<T>(Expression<Func<T>> property, ref T field, T value)
		{
			if (Equals(field, value))
			{
				return false;
			}

			field = value;
			OnPropertyChanged(property);
			return true;
		}

		protected void OnPropertyChanged<T>(Expression<Func<T>> property)
		{
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
			}
		}
	}
}
