using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using Xunit;

namespace Tests.Silverlight
{
    public class BindingTests
    {
        private sealed class Person : INotifyPropertyChanged
        {
            private string name;

            public event PropertyChangedEventHandler PropertyChanged;

            public string Name
            {
                get { return name; }
                set { name = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Name")); }
            }
        }

        [Fact]
        public void BindingFollowsInheritedDataContextAndPropertyChanged()
        {
            Grid root = new Grid();
            StackPanel panel = new StackPanel();
            TextBlock label = new TextBlock();
            TextBox box = new TextBox();
            label.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            box.SetBinding(TextBox.TextProperty, new Binding("Name") { Mode = BindingMode.TwoWay });
            panel.Children.Add(label);
            panel.Children.Add(box);
            Person first = new Person { Name = "Ann" };
            root.DataContext = first;
            root.Children.Add(panel);

            Assert.Same(first, label.DataContext);
            Assert.Equal("Ann", label.Text);

            first.Name = "Bea";
            Assert.Equal("Bea", label.Text);

            box.Text = "Cid";
            Assert.Equal("Cid", first.Name);
            Assert.Equal("Cid", label.Text);

            Person second = new Person { Name = "Dan" };
            root.DataContext = second;
            Assert.Equal("Dan", label.Text);
            Assert.Equal("Dan", box.Text);

            panel.DataContext = first;
            Assert.Equal("Cid", label.Text);
            root.Children.Remove(panel);
            Assert.Same(first, label.DataContext);
        }
    }
}
