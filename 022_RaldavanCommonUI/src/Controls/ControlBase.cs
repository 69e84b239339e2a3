/*
 * Base control that ties a view model's change notifications to the control's loaded lifetime.
 * Subclasses attach and detach handlers in SetPropertyChangedEventHandlers, register reactions in
 * propertyChangedActions, and refresh their display in SetData. Unloaded detaches the handlers,
 * and the next Loaded reattaches them and calls SetData; a ViewModel assigned while unloaded has
 * its handlers attached only at that Loaded.
 */
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Raldavan.Common.UI.Controls
{
    public class ControlBase<VM> : Control where VM : class, INotifyPropertyChanged
    {
        private VM _viewModel; 
        private bool _handlersDetached;
        /// <summary>
        /// Keys have the form "prefix_PropertyName", as built in PropertyChanged; a change with no
        /// matching key is ignored.
        /// </summary>
        protected Dictionary<string, Action> propertyChangedActions = new Dictionary<string, Action>();

        public ControlBase()
        {
            this.Loaded += ControlBase_Loaded;
            this.Unloaded += ControlBase_Unloaded;
        }

        protected virtual void ControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            // _handlersDetached starts false, so the first Loaded returns here; handlers are
            // already attached by the ViewModel setter at that point.
            if (!_handlersDetached)
                return;
            _handlersDetached = false;
            SetPropertyChangedEventHandlers(null, ViewModel);
            SetData();
        }

        protected virtual void ControlBase_Unloaded(object sender, RoutedEventArgs e)
        {
            SetPropertyChangedEventHandlers(ViewModel, null);
            _handlersDetached = true;
        }

        public VM OldViewModel { get; set; }
        public VM ViewModel {
            get {
                return _viewModel;
            }
            set {
                if (_viewModel == value)
                    return;
                // The old model's handlers always come off; the new model's go on only while the
                // control is loaded, otherwise Loaded attaches them later.
                SetPropertyChangedEventHandlers(_viewModel, _handlersDetached ? null : value);
                OldViewModel = _viewModel;
                _viewModel = value;
                SetData();
            } 
        }

        protected virtual void SetPropertyChangedEventHandlers(VM oldViewModel, VM newViewModel)
        {
        }

        protected virtual void PropertyChanged(object sender, PropertyChangedEventArgs e, string prefix)
        {
            // For example, prefix "Item" and property "Name" give the key "Item_Name".
            var key = String.Format("{0}_{1}", prefix, e.PropertyName);
            if (!propertyChangedActions.ContainsKey(key))
                return;
            // On the dispatcher thread the action runs at once; from any other thread it is passed
            // to DispatcherHelper.RunAndWaitAsync.
            if (DispatcherHelper.Dispatcher.CheckAccess())
                propertyChangedActions[key]();
            else
                DispatcherHelper.RunAndWaitAsync(propertyChangedActions[key]);
        }
        
        protected virtual void SetData()
        {
        }
    }
}
