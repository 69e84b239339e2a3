/*
 * Abstract base for page viewmodels that gives them empty virtual hooks for navigation, back-key
 * and obscured events, to override as needed. IsBusy is overridden but only forwards to VMBase.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Ioc;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.Resources;
using System.ComponentModel;

namespace Telnezo.Common.ViewModels.Base
{
    public abstract class VMBasePage : VMBase
    {
        private INavigationService navService;

        protected VMBasePage() : base()
        {
        }

        public override bool IsBusy
        {
            get
            {
                return base.IsBusy;
            }
            set
            {
                base.IsBusy = value;
            }
        }

        /// <summary>
        /// Receives the navigation arguments plus a string dictionary of parameters. The base does
        /// nothing, so overrides need not call it.
        /// </summary>
        public virtual void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
        }

        public virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        public virtual void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        public virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }

        public virtual void Obscured(object sender, ObscuredEventArgs e) { }

        public virtual void Unobscured(object sender, System.EventArgs e) { }
    }
}
