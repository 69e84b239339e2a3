/*
 * Base for objects that push a localized string into one property of a target. Init stores target,
 * property name, prefix and resource name, then lets the subclass accept or reject them through
 * InnerInit; SetValue forwards to InnerSetValue.
 */
using System;
using System.Windows;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Views.Localization
{
	internal abstract class LocalizationValueDesciptor
	{
		public string Prefix { get; private set; }
		public string ResourceName { get; private set; }
		public string PropertyName { get; private set; }
		public DependencyObject Target { get; private set; }

		internal abstract bool InnerInit();
		internal abstract void InnerSetValue( string value );

		internal virtual bool Init( DependencyObject target, string propertyName, string prefix, string resourceName )
		{
			Target = target;
			PropertyName = propertyName;
			Prefix = prefix;
			ResourceName = resourceName;

			return InnerInit();
		}

		public virtual void SetValue( string value )
		{
			InnerSetValue( value );
		}

		[Obsolete( "Only use in DEBUG mode" )]
		public abstract string GetValue();

		public override string ToString()
		{
			// Renders as prefix/property:resource, formatted with invariant culture.
			return "{0}/{1}:{2}".InvariantCultureFormat( Prefix, PropertyName, ResourceName );
		}
	}
}
