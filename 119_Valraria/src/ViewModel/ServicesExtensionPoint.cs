/*
 * Wraps a view model so that services can be reached through it. Each service property asks the
 * wrapped model's service locator for an instance on every read. The explicit IExtensionPoint
 * members report ViewModelBase as the extended type and return the wrapped model as the value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GalaSoft.MvvmLight;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using Valraria.Business.Contracts;
using IExtensionPoint = velneNex.Umbrella.Presentation.Light.IExtensionPoint;

namespace Valraria.ViewModel
{
    [SuppressMessage(
        "Microsoft.Design",
        "CA1063:ImplementIDisposableCorrectly",
        Justification = "Completely inappropriate use of IDisposable."
        )]
    public sealed class ServicesExtensionPoint : velneNex.Umbrella.Presentation.Light.IExtensionPoint<ViewModelBase>
    {
        #region Valraria

        public IValrariaOfferService ValrariaOfferService
        {
            // Nothing is cached here. Each read resolves the service again through the locator, so
            // the result is whatever the locator returns at that moment.
            get { return ExtendedValue.ServiceLocator().GetInstance<IValrariaOfferService>(); }
        }

        #endregion

        public ISchedulers Schedulers
        {
            get { return ExtendedValue.ServiceLocator().GetInstance<ISchedulers>(); }
        }

        public ViewModelBase ExtendedValue { get; private set; }

        Type IExtensionPoint.ExtendedType
        {
            get { return typeof (ViewModelBase); }
        }

        object IExtensionPoint.ExtendedValue
        {
            get { return ExtendedValue; }
        }

        public ServicesExtensionPoint(ViewModelBase source)
        {
            source.Validation().NotNull("source");

            ExtendedValue = source;
        }
    }
}
