using GalaSoft.MvvmLight;

namespace Telnezo.Common.ViewModels.Base
{
    /// <summary>
    /// The base of the app's view models: change notification (MVVM Light's ViewModelBase) and the busy flag that the
    /// pages show as progress.
    /// </summary>
    public abstract class VMBase : ViewModelBase
    {
        private bool isBusy;

        public virtual bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }
    }
}
