// Stands in for the phone's System.Windows.DependencyObject (Silverlight): stores property values
// (local over style over inherited over default), calls change callbacks and keeps the bindings set on it.
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Threading;

namespace System.Windows
{
    public abstract class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> localValues = new Dictionary<DependencyProperty, object>();
        private Dictionary<DependencyProperty, object> styleValues;
        private Dictionary<DependencyProperty, BindingExpression> bindings;

        protected DependencyObject() { }

        /// <summary>Raised after any property's value changed (bindings whose source is this object listen).</summary>
        internal event Action<DependencyObject, DependencyProperty> PropertyValueChanged;

        public Dispatcher Dispatcher { get { return Dispatcher.Main; } }

        public bool CheckAccess() { return Dispatcher.CheckAccess(); }

        public object GetValue(DependencyProperty dp)
        {
            if (dp == null) throw new ArgumentNullException("dp");
            object value;
            if (localValues.TryGetValue(dp, out value)) return value;
            if (styleValues != null && styleValues.TryGetValue(dp, out value)) return value;
            if (dp.Inherits)
            {
                DependencyObject parent = InheritanceParent;
                if (parent != null) return parent.GetValue(dp);
            }
            return dp.GetDefaultValue();
        }

        public object ReadLocalValue(DependencyProperty dp)
        {
            object value;
            if (localValues.TryGetValue(dp, out value)) return value;
            BindingExpression expression;
            if (bindings != null && bindings.TryGetValue(dp, out expression)) return expression;
            return DependencyProperty.UnsetValue;
        }

        public object GetAnimationBaseValue(DependencyProperty dp) { return GetValue(dp); }

        public void SetValue(DependencyProperty dp, object value)
        {
            SetValueCore(dp, value);
            BindingExpression expression;
            if (bindings != null && bindings.TryGetValue(dp, out expression) && !expression.IsUpdatingTarget)
            {
                expression.OnTargetChanged(value);
            }
        }

        internal void SetValueFromBinding(DependencyProperty dp, object value)
        {
            SetValueCore(dp, value);
        }

        private void SetValueCore(DependencyProperty dp, object value)
        {
            if (dp == null) throw new ArgumentNullException("dp");
            if (value == DependencyProperty.UnsetValue) { ClearValue(dp); return; }
            object oldValue = GetValue(dp);
            localValues[dp] = value;
            if (!Equals(oldValue, value)) OnValueChanged(dp, oldValue, value);
        }

        public void ClearValue(DependencyProperty dp)
        {
            if (!localValues.ContainsKey(dp)) return;
            object oldValue = GetValue(dp);
            localValues.Remove(dp);
            object newValue = GetValue(dp);
            if (!Equals(oldValue, newValue)) OnValueChanged(dp, oldValue, newValue);
        }

        internal bool HasLocalValue(DependencyProperty dp) { return localValues.ContainsKey(dp); }

        /// <summary>Style layer: a value under any local value.</summary>
        internal void SetStyleValue(DependencyProperty dp, object value)
        {
            object oldValue = GetValue(dp);
            if (styleValues == null) styleValues = new Dictionary<DependencyProperty, object>();
            if (value == DependencyProperty.UnsetValue) styleValues.Remove(dp); else styleValues[dp] = value;
            object newValue = GetValue(dp);
            if (!Equals(oldValue, newValue)) OnValueChanged(dp, oldValue, newValue);
        }

        internal void ClearStyleValues()
        {
            if (styleValues == null) return;
            List<DependencyProperty> keys = new List<DependencyProperty>(styleValues.Keys);
            foreach (DependencyProperty dp in keys) SetStyleValue(dp, DependencyProperty.UnsetValue);
        }

        private void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            DependencyPropertyChangedEventArgs e = new DependencyPropertyChangedEventArgs(dp, oldValue, newValue);
            PropertyChangedCallback callback = dp.GetMetadata(GetType()).PropertyChangedCallback;
            if (callback != null) callback(this, e);
            OnPropertyChangedInternal(e);
            Action<DependencyObject, DependencyProperty> changed = PropertyValueChanged;
            if (changed != null) changed(this, dp);
            if (dp.Inherits)
            {
                foreach (DependencyObject child in new List<DependencyObject>(InheritanceChildren)) child.OnInheritedValueChanged(dp, oldValue);
            }
        }

        /// <summary>Called when the parent's value of an inherited property may have changed.</summary>
        internal void OnInheritedValueChanged(DependencyProperty dp, object oldValue)
        {
            if (localValues.ContainsKey(dp) || (styleValues != null && styleValues.ContainsKey(dp)))
            {
                RefreshInheritedBinding(dp);
                return;
            }
            object newValue = GetValue(dp);
            if (!Equals(oldValue, newValue)) OnValueChanged(dp, oldValue, newValue);
        }

        /// <summary>Called when this object moved in the tree: inherited values may differ now.</summary>
        internal void OnInheritanceParentChanged(DependencyObject oldParent)
        {
            foreach (DependencyProperty dp in InheritedPropertiesInUse())
            {
                if (localValues.ContainsKey(dp) || (styleValues != null && styleValues.ContainsKey(dp)))
                {
                    RefreshInheritedBinding(dp);
                    continue;
                }
                object oldValue = oldParent != null ? oldParent.GetValue(dp) : dp.GetDefaultValue();
                object newValue = GetValue(dp);
                if (!Equals(oldValue, newValue)) OnValueChanged(dp, oldValue, newValue);
            }
        }

        private static IEnumerable<DependencyProperty> InheritedPropertiesInUse() { return DependencyProperty.InheritedProperties; }

        /// <summary>A property bound to the parent's DataContext (DataContext="{Binding X}") reads it again when that changes.</summary>
        private void RefreshInheritedBinding(DependencyProperty dp)
        {
            BindingExpression expression;
            if (bindings != null && bindings.TryGetValue(dp, out expression) && expression.UsesDataContext) expression.Refresh();
        }

        internal virtual void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            if (bindings != null && e.Property == FrameworkElement.DataContextProperty)
            {
                foreach (BindingExpression expression in new List<BindingExpression>(bindings.Values))
                {
                    if (expression.UsesDataContext) expression.Refresh();
                }
            }
        }

        internal virtual DependencyObject InheritanceParent { get { return null; } }

        internal virtual IEnumerable<DependencyObject> InheritanceChildren { get { yield break; } }

        internal void SetBindingExpression(DependencyProperty dp, BindingExpression expression)
        {
            if (bindings == null) bindings = new Dictionary<DependencyProperty, BindingExpression>();
            BindingExpression old;
            if (bindings.TryGetValue(dp, out old)) old.Detach();
            if (expression == null) bindings.Remove(dp); else bindings[dp] = expression;
        }

        internal BindingExpression GetBindingExpressionCore(DependencyProperty dp)
        {
            BindingExpression expression;
            if (bindings != null && bindings.TryGetValue(dp, out expression)) return expression;
            return null;
        }
    }
}
