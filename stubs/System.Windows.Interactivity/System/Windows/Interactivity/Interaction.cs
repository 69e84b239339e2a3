// Replaces Blend's System.Windows.Interactivity.Interaction: the attached Behaviors and Triggers collections of an element.
using System.Runtime.CompilerServices;

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        private static readonly ConditionalWeakTable<DependencyObject, BehaviorCollection> Behaviors = new ConditionalWeakTable<DependencyObject, BehaviorCollection>();
        private static readonly ConditionalWeakTable<DependencyObject, TriggerCollection> Triggers = new ConditionalWeakTable<DependencyObject, TriggerCollection>();

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            return Behaviors.GetValue(obj, o => new BehaviorCollection(o));
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            return Triggers.GetValue(obj, o => new TriggerCollection(o));
        }
    }
}
