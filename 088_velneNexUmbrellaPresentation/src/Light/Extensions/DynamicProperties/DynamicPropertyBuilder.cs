/*
 * Builds one dynamic property: it registers PropertyName on the owner and feeds the registration's
 * subject through SubjectBuilder. Under the default SubscribeOnViewLoaded flag, the source is
 * subscribed on each view load and, without KeepAlive, disposed on unload. Otherwise it is
 * subscribed at once and disposed with the owner's Subscriptions. PropertyName, PropertyBehavior
 * and SubjectBuilder must be set before Build. Work is observed on the parent's scheduler or,
 * failing that, the owner's thread pool.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using Actions = velneNex.Umbrella.Actions;

namespace velneNex.Umbrella.Presentation.Light.Extensions.DynamicProperties
{
   internal class DynamicPropertyBuilder : IDynamicPropertyBuilder
   {
      public DynamicPropertyBuilder(IDynamicPropertiesViewModelBuilder parent)
      {
         _parentBuilder = parent;

         // Only SubscribeOnViewLoaded is set, so KeepAlive and ReSubscribeOnCompleted stay off
         // until a caller adds them.
         PropertyBehavior = DynamicPropertyBehavior.SubscribeOnViewLoaded;
      }

      private IDynamicPropertiesViewModelBuilder _parentBuilder;

      private IDynamicProperty _registration;

      public Func<ISubject<PropertyChangedMessage>, IDisposable> SubjectBuilder { get; set; }

      public string PropertyName { get; set; }
      public DynamicPropertyBehavior PropertyBehavior { get; set; }

      public void Build()
      {
         var viewModelBase = _parentBuilder.ParentBuilder.Owner;
         var owner = (IViewModelExtensionSource)viewModelBase;

         // The registration's Value is the subject handed to SubjectBuilder.
         _registration = owner.DynamicProperties.Register(PropertyName);

         if (IsSubscribeOnLoaded())
         {
            var view = owner.ObserveView().ObserveOn(SubscriptionScheduler);
            // The SerialDisposable holds the current chain, and assigning a new chain on
            // resubscribe disposes the old one; it is itself disposed with the owner's
            // Subscriptions.
            var propertySubscription = new SerialDisposable().DisposeWith(viewModelBase.Subscriptions);

            // Declared first as null so the lambda can call itself when resubscribing.
            Action subscribe = null;
            // Each view emission maps to that view's load events, and each load subscribes the
            // source; the resulting Unit stream emits nothing and ends only on unload, or never
            // with KeepAlive.
            subscribe = () => propertySubscription.Disposable = view
               .SelectMany(_ => GetViewLoaded(viewModelBase))
               .SelectMany(l => SubscribeToSource(viewModelBase))
               .SubscribeOn(SubscriptionScheduler)
               .Subscribe(_ =>
               {
                  // Resubscribing assigns a new chain to the SerialDisposable, which tears down
                  // the completed one.
                  if (IsResubscribeOnCompleted())
                  {
                     if (this.Log().IsDebugEnabled)
                     {
                        this.Log().DebugFormat("Subscription completed on {0} for {1}, resubscribing.", PropertyName, viewModelBase.GetType());
                     }
                     subscribe();
                     return;
                  }

                  if (this.Log().IsDebugEnabled)
                  {
                     this.Log().DebugFormat("Subscription completed on {0} for {1}.", PropertyName, viewModelBase.GetType());
                  }
               }
               , e =>
               {
                  // An error ends the chain, and this handler only logs it.
                  this.Log().Error("Subscription failed on {0} for {1}, resubscribing.".InvariantCultureFormat(PropertyName, viewModelBase.GetType()), e);
               });

            subscribe();
         }
         else
         {
            Subscribe();
         }
      }

      /// <summary>
      /// Subscribes the source immediately, and Finally disposes it once the returned stream ends
      /// or is disposed.
      /// </summary>
      private IObservable<Unit> SubscribeToSource(ViewModelBase owner)
      {
         if (this.Log().IsDebugEnabled)
         {
            this.Log().DebugFormat("Subscribe to dynamic property {0} for {1}", PropertyName, owner.GetType());
         }

         var subscription = SubjectBuilder(_registration.Value);

         return GetKeepAliveObservable(owner)(Observable.Never<Unit>())
            .Finally(() =>
            {
               if (this.Log().IsDebugEnabled)
               {
                  this.Log().DebugFormat("Disposing {0} for {1}", PropertyName, owner.GetType());
               }
               subscription.Dispose();
            });
      }

      /// <summary>
      /// With KeepAlive the stream passes through unchanged and never ends; otherwise it completes
      /// when the view unloads.
      /// </summary>
      private Func<IObservable<Unit>, IObservable<Unit>> GetKeepAliveObservable(ViewModelBase owner)
      {
         Func<IObservable<Unit>, IObservable<Unit>> observer = s => s;

         if (!IsKeepAlive())
         {
            observer = o => o.TakeUntil(GetViewUnloaded(owner));
         }
         return observer;
      }

      /// <summary>
      /// The parent builder's scheduler wins when set; a null value falls back to the owner's
      /// ThreadPoolScheduler.
      /// </summary>
      private IScheduler SubscriptionScheduler { get { return _parentBuilder.PropertyBuilderScheduler ?? _parentBuilder.ParentBuilder.Owner.ThreadPoolScheduler; } }

      /// <summary>
      /// A named owner listens to the unload of its named element; an unnamed owner uses the whole
      /// view's Unloaded.
      /// </summary>
      private IObservable<Unit> GetViewUnloaded(ViewModelBase owner)
      {
         if (owner.Name.HasValue())
         {
            return owner.View.GetUnLoadedForElementName(owner.Name).ObserveOn(SubscriptionScheduler);
         }
         return owner.View.Unloaded.ObserveOn(SubscriptionScheduler);
      }

      /// <summary>
      /// The load source is chosen in order: ViewLoadedProvider, then the named element, then the
      /// view's Loaded.
      /// </summary>
      private IObservable<Unit> GetViewLoaded(ViewModelBase owner)
      {
         IObservable<Unit> loaded;

         if (_parentBuilder.ViewLoadedProvider != null)
         {
            loaded = _parentBuilder.ViewLoadedProvider(owner.Name);
         }
         else if (owner.Name.HasValue())
         {
            loaded = owner.View.GetLoadedForElementName(owner.Name);
         }
         else
         {
            loaded = owner.View.Loaded;
         }

         // With KeepAlive only the first load counts, so the source is subscribed once and kept
         // across unloads.
         if (IsKeepAlive())
         {
            loaded = loaded.Take(1);
         }

         return loaded.ObserveOn(SubscriptionScheduler);
      }

      /// <summary>
      /// Each flag is tested with a bitwise AND, and a nonzero result means the flag is set.
      /// </summary>
      private bool IsResubscribeOnCompleted()
      {
         return (PropertyBehavior & DynamicPropertyBehavior.ReSubscribeOnCompleted) > 0;
      }

      private bool IsKeepAlive()
      {
         return (PropertyBehavior & DynamicPropertyBehavior.KeepAlive) > 0;
      }

      private bool IsSubscribeOnLoaded()
      {
         return (PropertyBehavior & DynamicPropertyBehavior.SubscribeOnViewLoaded) > 0;
      }

      /// <summary>
      /// Used when SubscribeOnViewLoaded is cleared: it subscribes without waiting for any view,
      /// and the teardown lives in the owner's Subscriptions.
      /// </summary>
      private void Subscribe()
      {
         var viewModel = _parentBuilder.ParentBuilder.Owner;
         var subscription = SubjectBuilder(_registration.Value);

         if (this.Log().IsDebugEnabled)
         {
            this.Log().Debug("Subscribe to dynamic property " + PropertyName);
         }

         Actions.ToDisposable(() =>
         {
            if (this.Log().IsDebugEnabled)
            {
               this.Log().Debug("Disposing " + PropertyName);
            }

            subscription.Dispose();
         })
      .DisposeWith(viewModel.Subscriptions);
      }
   }
}
