// Stands in for the phone's System.Windows.Input.ManipulationVelocities (Silverlight).
namespace System.Windows.Input
{
    public sealed class ManipulationVelocities
    {
        public ManipulationVelocities() { }

        public ManipulationVelocities(Point linearVelocity, Point expansionVelocity)
        {
            LinearVelocity = linearVelocity;
            ExpansionVelocity = expansionVelocity;
        }

        public Point LinearVelocity { get; private set; }
        public Point ExpansionVelocity { get; private set; }
    }
}
