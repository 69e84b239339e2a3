// Stands in for the phone's System.Windows.Automation.Peers.AutomationPeer (Silverlight): what accessibility tools see
// of an element; here only its name. (The parts name the namespace in using directives.)
namespace System.Windows.Automation.Peers
{
    public abstract class AutomationPeer : DependencyObject
    {
        protected AutomationPeer() { }

        public string GetName() { return GetNameCore(); }

        protected virtual string GetNameCore() { return string.Empty; }
    }
}
