using System.Reflection;

namespace velneNex.Umbrella.Extensions
{
	/// <summary>
	/// Reads and writes an object's public properties by name.
	/// </summary>
	public class ReflectionPoint
	{
		private readonly object _target;

		public ReflectionPoint(object target)
		{
			_target = target;
		}

		public object Get(string propertyName)
		{
			return Property(propertyName).GetValue(_target, null);
		}

		public void Set(string propertyName, object value)
		{
			Property(propertyName).SetValue(_target, value, null);
		}

		private PropertyInfo Property(string propertyName)
		{
			return _target.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
		}
	}
}
