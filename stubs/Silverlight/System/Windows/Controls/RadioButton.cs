// Stands in for the phone's System.Windows.Controls.RadioButton (Silverlight): checking one unchecks the others of
// its GroupName (or, without a group, those under the same parent); a tap writes the button's binding back first.
using System.Collections.Generic;

namespace System.Windows.Controls
{
    public class RadioButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(RadioButton), new PropertyMetadata(null));

        private bool writingBack;

        public RadioButton() { }

        public string GroupName { get { return (string)GetValue(GroupNameProperty); } set { SetValue(GroupNameProperty, value); } }

        protected internal override void OnToggle()
        {
            if (IsChecked == true) return;
            // The tapped button's two-way binding writes its value back first (the others of its group follow the
            // source), then the rest of its group is unchecked.
            System.Windows.Data.BindingExpression binding = GetBindingExpressionCore(IsCheckedProperty);
            writingBack = true;
            try { if (binding != null) binding.OnTargetChanged(true); }
            finally { writingBack = false; }
            if (IsChecked != true) IsChecked = true;
            else UncheckOthers();
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            if (!writingBack) UncheckOthers();
            base.OnChecked(e);
        }

        private void UncheckOthers()
        {
            string group = GroupName;
            UIElement scope;
            if (string.IsNullOrEmpty(group)) scope = TreeParent;
            else
            {
                scope = this;
                while (scope.TreeParent != null) scope = scope.TreeParent;
            }
            if (scope == null) return;
            foreach (RadioButton other in Find(scope, string.IsNullOrEmpty(group)))
            {
                if (other != this && other.GroupName == group && other.IsChecked == true) other.IsChecked = false;
            }
        }

        private static IEnumerable<RadioButton> Find(UIElement scope, bool directOnly)
        {
            foreach (UIElement child in scope.TreeChildren)
            {
                RadioButton radio = child as RadioButton;
                if (radio != null) yield return radio;
                if (!directOnly) foreach (RadioButton inner in Find(child, false)) yield return inner;
            }
        }
    }
}
