// Stands in for the phone's System.Windows.Media.Effects.Effect (Silverlight): a pixel effect, kept and not drawn.
// (The parts name the namespace in using directives.)
namespace System.Windows.Media.Effects
{
    public abstract class Effect : DependencyObject
    {
        protected Effect() { }
    }
}
