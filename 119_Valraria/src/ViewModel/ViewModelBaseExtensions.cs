/*
 * Adds two extension methods to ViewModelBase: Services wraps the given view model in a new
 * ServicesExtensionPoint on each call, while ServiceLocator ignores its argument and returns the
 * global ServiceLocator.Current.
 */
using System.Diagnostics.CodeAnalysis;
using GalaSoft.MvvmLight;
using Microsoft.Practices.ServiceLocation;

namespace Valraria.ViewModel
{
    public static class ViewModelBaseExtensions
    {
        public static ServicesExtensionPoint Services(this ViewModelBase viewModel)
        {
            return new ServicesExtensionPoint(viewModel);
        }

        [SuppressMessage("velnenex.Usage", "NV0012:DoNotUseServiceLocatorCurrent", Justification = "Legacy code")]
        public static IServiceLocator ServiceLocator(this ViewModelBase viewModel)
        {
            return Microsoft.Practices.ServiceLocation.ServiceLocator.Current;
        }
    }
}
