// Stands in for the phone's System.Windows.VisualStateManager (Silverlight): GoToState finds the named state in the
// groups of the control's template root (or its content) and begins its storyboard, which ends at once.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;

namespace System.Windows
{
    public class VisualStateManager : DependencyObject
    {
        public static readonly DependencyProperty VisualStateGroupsProperty = DependencyProperty.RegisterAttached("VisualStateGroups", typeof(IList), typeof(VisualStateManager), new PropertyMetadata(null));
        public static readonly DependencyProperty CustomVisualStateManagerProperty = DependencyProperty.RegisterAttached("CustomVisualStateManager", typeof(VisualStateManager), typeof(VisualStateManager), new PropertyMetadata(null));

        public VisualStateManager() { }

        public static IList GetVisualStateGroups(FrameworkElement obj)
        {
            IList groups = (IList)obj.GetValue(VisualStateGroupsProperty);
            if (groups == null)
            {
                groups = new List<VisualStateGroup>();
                obj.SetValue(VisualStateGroupsProperty, groups);
            }
            return groups;
        }

        public static VisualStateManager GetCustomVisualStateManager(FrameworkElement obj) { return (VisualStateManager)obj.GetValue(CustomVisualStateManagerProperty); }
        public static void SetCustomVisualStateManager(FrameworkElement obj, VisualStateManager value) { obj.SetValue(CustomVisualStateManagerProperty, value); }

        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            if (control == null) throw new System.ArgumentNullException("control");
            if (stateName == null) throw new System.ArgumentNullException("stateName");
            FrameworkElement root = control.TemplateRoot;
            if (root == null)
            {
                UserControl user = control as UserControl;
                root = user != null ? user.Content as FrameworkElement : null;
            }
            if (root == null) return false;
            IList groups = (IList)root.GetValue(VisualStateGroupsProperty);
            if (groups == null) return false;
            VisualStateManager custom = GetCustomVisualStateManager(root);
            foreach (VisualStateGroup group in groups)
            {
                foreach (VisualState state in group.States)
                {
                    if (state.Name != stateName) continue;
                    if (custom != null) return custom.GoToStateCore(control, root, stateName, group, state, useTransitions);
                    return new VisualStateManager().GoToStateCore(control, root, stateName, group, state, useTransitions);
                }
            }
            return false;
        }

        protected virtual bool GoToStateCore(Control control, FrameworkElement templateRoot, string stateName, VisualStateGroup group, VisualState state, bool useTransitions)
        {
            VisualState old = group.CurrentState;
            if (old == state) return true;
            group.RaiseCurrentStateChanging(old, state, control);
            if (old != null && old.Storyboard != null) old.Storyboard.Stop();
            group.CurrentState = state;
            if (state.Storyboard != null)
            {
                if (state.Storyboard.Owner == null) state.Storyboard.Owner = templateRoot;
                state.Storyboard.Begin();
            }
            group.RaiseCurrentStateChanged(old, state, control);
            return true;
        }
    }
}
