// Stands in for the phone's System.Windows.Input.PinchContactPoints: the two fingers of a pinch.
namespace System.Windows.Input
{
    public class PinchContactPoints
    {
        public PinchContactPoints() { }

        public PinchContactPoints(Point primaryContact, Point secondaryContact)
        {
            PrimaryContact = primaryContact;
            SecondaryContact = secondaryContact;
        }

        public Point PrimaryContact { get; set; }
        public Point SecondaryContact { get; set; }
    }
}
