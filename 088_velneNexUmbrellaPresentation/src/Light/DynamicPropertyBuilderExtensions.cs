/*
 * Fluent setters for a single dynamic property: its name, its KeepAlive flag and its value source.
 * Observe and Value both reduce to Subject. Subject stores a function that receives the property's
 * subject and returns the disposable that stops feeding it. Each source call overwrites
 * SubjectBuilder, so the last one wins.
 */
using System;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Presentation.Light.Extensions.DynamicProperties;

namespace velneNex.Umbrella.Presentation.Light
{
   public static class DynamicPropertyBuilderExtensions
   {
      public static IDynamicPropertyBuilder Name(this IDynamicPropertyBuilder builder, string name)
      {
         builder.PropertyName = name;

         return builder;
      }

      public static IDynamicPropertyBuilder Name(this IDynamicPropertyBuilder builder, IDynamicProperty property)
      {
         builder.PropertyName = property.Name;

         return builder;
      }

      /// <summary>
      /// Clears only the KeepAlive bit and leaves the other behavior flags as they were.
      /// </summary>
      public static IDynamicPropertyBuilder ReleaseSubscription(this IDynamicPropertyBuilder builder)
      {
         builder.PropertyBehavior &= ~DynamicPropertyBehavior.KeepAlive;

         return builder;
      }

      public static IDynamicPropertyBuilder KeepSubscriptionAlive(this IDynamicPropertyBuilder builder)
      {
         builder.PropertyBehavior |= DynamicPropertyBehavior.KeepAlive;

         return builder;
      }

      public static IDynamicPropertyBuilder Subject(this IDynamicPropertyBuilder builder, Func<ISubject<PropertyChangedMessage>, IDisposable> subject)
      {
         builder.SubjectBuilder = subject;

         return builder;
      }

      public static IDynamicPropertyBuilder Observe<T>(this IDynamicPropertyBuilder builder, Func<IObservable<T>> propertyBuilder)
      {
         // The factory runs every time the subject builder is invoked, so each subscription gets a
         // fresh observable; values are wrapped with this builder as sender, and disposing stops
         // forwarding.
         return Subject(builder, s => propertyBuilder()
            .Select(v => new PropertyChangedMessage(builder, v))
            .Subscribe(s));
      }

      public static IDynamicPropertyBuilder Value<T>(this IDynamicPropertyBuilder builder, Func<T> propertyBuilder)
      {
         // Pushes one value, computed at subscription time, and returns a no-op disposable because
         // nothing keeps running.
         return Subject(builder, s =>
         {
            s.OnNext(new PropertyChangedMessage(builder, propertyBuilder()));
            return Actions.Null.ToDisposable();
         });
      }
   }
}
