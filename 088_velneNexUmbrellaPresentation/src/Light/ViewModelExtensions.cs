/*
 * Shortcuts on ViewModelBase that wrap builder code: each Declare method runs Build with
 * Properties and delegates to Command or Attach. GetProperty returns the registration by name. Its
 * typed form caches one DynamicProperty<T> wrapper per name in the volatile store. The
 * DeclareProperty overloads differ in the value source: a plain factory, an async value, an
 * observable, or default(T) when only a property is given.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using velneNex.Umbrella.Client.Commands;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Presentation.Light.Extensions.DynamicProperties;
using velneNex.Umbrella.Services.Contract.Settings;

namespace velneNex.Umbrella.Presentation.Light
{
   public static class ViewModelExtensions
   {
      /// <summary>
      /// These overloads differ only in their types; the shorter ones fix the parameter to object
      /// and then also the result to Unit.
      /// </summary>
      public static void DeclareCommand<TParam, TResult>(this ViewModelBase vm, string name, Func<IAsyncCommandBuilder2<TParam, TResult>, IAsyncCommandBuilder2<TParam, TResult>> build)
      {
         vm.Build(vmb => vmb.Properties(pb => pb.Command(name, build)));
      }

      public static void DeclareCommand<TResult>(this ViewModelBase vm, string name, Func<IAsyncCommandBuilder2<object, TResult>, IAsyncCommandBuilder2<object, TResult>> build)
      {
         vm.Build(vmb => vmb.Properties(pb => pb.Command(name, build)));
      }

      public static void DeclareCommand(this ViewModelBase vm, string name, Func<IAsyncCommandBuilder2<object, Unit>, IAsyncCommandBuilder2<object, Unit>> build)
      {
         vm.Build(vmb => vmb.Properties(pb => pb.Command(name, build)));
      }

      /// <summary>
      /// Calls Register on every call, so callers reuse a name to reach the same property.
      /// </summary>
      public static IDynamicProperty GetProperty(this ViewModelBase model, string name)
      {
         var owner = (IViewModelExtensionSource)model;
         return owner.DynamicProperties.Register(name);
      }

      /// <summary>
      /// Called from a getter, the name defaults to that member, for example Title gives the key
      /// "TypedProperty_Title".
      /// </summary>
      public static IDynamicProperty<T> GetProperty<T>(this ViewModelBase model, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
      {
         var owner = (IViewModelExtensionSource)model;
         return (IDynamicProperty<T>)owner.VolatileStore.FindOrCreate("TypedProperty_" + propertyName, () => new DynamicProperty<T>(model, model.GetProperty(propertyName)));
      }

      public static void DeclareProperty<T>(this ViewModelBase model, string propertyName, Func<T> factory)
      {
         model.Build(vmb => vmb.Properties(pb => pb.Attach(propertyName, factory)));
      }

      public static void DeclareProperty<T>(this ViewModelBase model, string propertyName, Func<IAsyncValue<T>> factory)
      {
         model.Build(vmb => vmb.Properties(pb => pb.Attach(propertyName, factory)));
      }

      public static void DeclareProperty<T>(this ViewModelBase model, string propertyName, Func<IObservable<T>> factory)
      {
         model.Build(vmb => vmb.Properties(pb => pb.Attach(propertyName, factory)));
      }

      /// <summary>
      /// The property function is invoked inside the Build callback rather than at declaration; its
      /// value is default(T), for example 0 for int and null for reference types.
      /// </summary>
      public static void DeclareProperty<T>(this ViewModelBase model, Func<IDynamicProperty> property)
      {
         model.Build(vmb => vmb.Properties(pb => pb.Attach(property(), () => default(T))));
      }

      public static void DeclareProperty<T>(this ViewModelBase vm, Func<IDynamicProperty<T>> property)
      {
         vm.Build(vmb => vmb.Properties(pb => pb.Attach(property(), () => default(T))));
      }

      /// <summary>
      /// The target is an existing registration instead of a name string.
      /// </summary>
      public static void DeclareProperty<T>(this ViewModelBase vm, Func<IDynamicProperty> property, Func<T> factory)
      {
         vm.Build(vmb => vmb.Properties(pb => pb.Attach(property(), factory)));
      }

      public static void DeclareProperty<T>(this ViewModelBase vm, Func<IDynamicProperty> property, Func<IAsyncValue<T>> factory)
      {
         vm.Build(vmb => vmb.Properties(pb => pb.Attach(property(), factory)));
      }

      public static void DeclareProperty<T>(this ViewModelBase vm, Func<IDynamicProperty> property, Func<IObservable<T>> factory)
      {
         vm.Build(vmb => vmb.Properties(pb => pb.Attach(property(), factory)));
      }
   }
}
