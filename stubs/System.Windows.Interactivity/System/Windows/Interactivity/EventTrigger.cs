// Replaces Blend's System.Windows.Interactivity.EventTrigger: invokes its actions when the element raises the named
// event (default Loaded), subscribed by reflection; the event's arguments are the actions' parameter.
using System;
using System.Reflection;

namespace System.Windows.Interactivity
{
    public class EventTrigger : TriggerBase
    {
        private EventInfo _event;
        private Delegate _handler;

        public EventTrigger()
            : this("Loaded")
        {
        }

        public EventTrigger(string eventName)
        {
            EventName = eventName;
        }

        public string EventName { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject == null || string.IsNullOrEmpty(EventName))
            {
                return;
            }
            _event = AssociatedObject.GetType().GetEvent(EventName);
            if (_event == null)
            {
                throw new ArgumentException("Cannot find an event named " + EventName + " on type " + AssociatedObject.GetType().Name + ".");
            }
            var method = typeof(EventTrigger).GetMethod("OnEvent", BindingFlags.Instance | BindingFlags.NonPublic);
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, method);
            _event.AddEventHandler(AssociatedObject, _handler);
        }

        protected override void OnDetaching()
        {
            if (_event != null)
            {
                _event.RemoveEventHandler(AssociatedObject, _handler);
                _event = null;
                _handler = null;
            }
            base.OnDetaching();
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }
    }
}
