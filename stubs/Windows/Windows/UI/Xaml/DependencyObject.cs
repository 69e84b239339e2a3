// Stand-in for the phone's Windows.UI.Xaml.DependencyObject (Windows Runtime XAML): stores property values
// and calls the change callbacks; knows the dispatcher of the thread it was made on.
using System.Collections.Generic;
using Windows.UI.Core;

namespace Windows.UI.Xaml
{
    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        private readonly CoreDispatcher dispatcher;

        public DependencyObject()
        {
            dispatcher = CoreWindow.GetForCurrentThread().Dispatcher;
        }

        public CoreDispatcher Dispatcher
        {
            get { return dispatcher; }
        }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            if (values.TryGetValue(dp, out value)) return value;
            return dp.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            values[dp] = value;
            if (!Equals(old, value) && dp.Metadata != null && dp.Metadata.PropertyChangedCallback != null)
            {
                dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(dp, old, value));
            }
        }

        public void ClearValue(DependencyProperty dp)
        {
            if (values.ContainsKey(dp)) SetValue(dp, dp.DefaultValue);
            values.Remove(dp);
        }
    }
}
