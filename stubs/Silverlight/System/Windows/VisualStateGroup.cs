// Stands in for the phone's System.Windows.VisualStateGroup (Silverlight).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;

namespace System.Windows
{
    public sealed class VisualStateGroup : DependencyObject
    {
        private readonly List<VisualState> states = new List<VisualState>();
        private readonly List<VisualTransition> transitions = new List<VisualTransition>();

        public VisualStateGroup() { }

        public string Name { get; set; }
        public IList States { get { return states; } }
        public IList Transitions { get { return transitions; } }
        public VisualState CurrentState { get; internal set; }

        public event EventHandler<VisualStateChangedEventArgs> CurrentStateChanging;
        public event EventHandler<VisualStateChangedEventArgs> CurrentStateChanged;

        internal void RaiseCurrentStateChanging(VisualState oldState, VisualState newState, Control control)
        {
            EventHandler<VisualStateChangedEventArgs> h = CurrentStateChanging;
            if (h != null) h(this, new VisualStateChangedEventArgs(oldState, newState, control));
        }

        internal void RaiseCurrentStateChanged(VisualState oldState, VisualState newState, Control control)
        {
            EventHandler<VisualStateChangedEventArgs> h = CurrentStateChanged;
            if (h != null) h(this, new VisualStateChangedEventArgs(oldState, newState, control));
        }
    }
}
