/*
 * Localization descriptor that writes a string into an attached property chosen by the
 * descriptor's property name; only the "@Tooltip" key, mapped to the tooltip property, is
 * registered.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Views.Localization
{
	internal class AttachedPropertyLocalizationDescriptor : LocalizationValueDesciptor
	{
		private Dictionary<string, DependencyProperty> knownPropertyRegistry;

		public AttachedPropertyLocalizationDescriptor()
		{
			knownPropertyRegistry = new Dictionary<string, DependencyProperty>() 
			{
				{ "@Tooltip", ToolTipService.ToolTipProperty }
			};
		}

		internal override bool InnerInit()
		{
			// Any other name fails Init here, while InnerSetValue and GetValue index the
			// dictionary directly and would throw for it.
			return knownPropertyRegistry.ContainsKey( PropertyName );
		}

		internal override void InnerSetValue( string value )
		{
			Target.SetValue( knownPropertyRegistry[PropertyName], value );
		}

		[Obsolete]
		public override string GetValue()
		{
			return Target.GetValue( knownPropertyRegistry[PropertyName] ).SelectOrDefault( value => value.ToString() );
		}
	}
}
