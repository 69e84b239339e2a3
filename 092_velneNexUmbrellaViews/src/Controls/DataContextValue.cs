/*
 * Holds a bound value with its parent, an error and a presenter as four untyped dependency
 * properties. This lets the whole object serve as a DataContext while each part stays bindable.
 * AutoLoadMoreBehavior reads Data from it to find a paging view.
 */
using System.Windows;
namespace velneNex.Umbrella.Views.Controls
{
    public class DataContextValue : DependencyObject
    {
        #region DP

        /// <summary>
        /// Each of the four properties defaults to null and has no change callback.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(object), typeof(DataContextValue), new PropertyMetadata(null));

        public static readonly DependencyProperty ParentProperty = DependencyProperty.Register("Parent", typeof(object), typeof(DataContextValue), new PropertyMetadata(null));

        public static readonly DependencyProperty ErrorProperty = DependencyProperty.Register("Error", typeof(object), typeof(DataContextValue), new PropertyMetadata(null));

        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register("Presenter", typeof(object), typeof(DataContextValue), new PropertyMetadata(null));

        #endregion DP

        public object Data
        {
            get { return (object)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public object Parent
        {
            get { return (object)GetValue(ParentProperty); }
            set { SetValue(ParentProperty, value); }
        }

        public object Error
        {
            get { return (object)GetValue(ErrorProperty); }
            set { SetValue(ErrorProperty, value); }
        }

        public object Presenter
        {
            get { return (object)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        /// <summary>
        /// Returns Data's own text, so anything displaying the wrapper shows the wrapped value.
        /// When Data is null, it returns an empty string.
        /// </summary>
        public override string ToString()
        {
            if (Data != null)
            {
                return Data.ToString();
            }
            return string.Empty;
        }
    }
}
