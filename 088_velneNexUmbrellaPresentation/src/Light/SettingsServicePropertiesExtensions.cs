/*
 * Binds a dynamic property to a settings entry. The getter reads the setting through the settings
 * service with an optional default selector. The setter writes values back to that same setting.
 * The overloads differ only in whether the default is a plain value or an IAsyncValue.
 */
using System;
using velneNex.Umbrella.Presentation.Light.Extensions.DynamicProperties;
using velneNex.Umbrella.Services.Contract.Settings;

namespace velneNex.Umbrella.Presentation.Light
{
   public static class SettingsServicePropertiesExtensions
   {
      /// <summary>
      /// A null defaultSelector is passed to GetValue as is; both lambdas capture the same service
      /// and key.
      /// </summary>
      public static IDynamicPropertiesViewModelBuilder AttachSetting<TKey, TValue>(this IDynamicPropertiesViewModelBuilder builder, string propertyName, ISettingsService<TKey> settingsService, TKey setting, Func<TValue> defaultSelector = null)
      {
         return builder.Attach(propertyName, () => settingsService.GetValue(setting, defaultSelector), value => settingsService.SetValue(setting, value));
      }

      public static IDynamicPropertiesViewModelBuilder AttachSetting<TKey, TValue>(this IDynamicPropertiesViewModelBuilder builder, string propertyName, ISettingsService<TKey> settingsService, TKey setting, Func<IAsyncValue<TValue>> defaultSelector)
      {
         return builder.Attach(propertyName, () => settingsService.GetValue(setting, defaultSelector), value => settingsService.SetValue(setting, value));
      }
   }
}
