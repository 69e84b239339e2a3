/*
 * Receives data context changes typed to the sender type T.
 */
using System.Windows;
using System.Windows.Controls;

namespace velneNex.Umbrella.Views
{
    public interface IDataContextChanged<T>
    {
        void DataContextChanged(T sender, DependencyPropertyChangedEventArgs e);
    }
}
