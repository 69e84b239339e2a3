// Stand-in for the phone's Windows.System.Display.DisplayRequest (Windows Runtime): keeps count of the
// requests to keep the screen on; releasing more than were made fails as on the phone.
namespace Windows.System.Display
{
    public sealed class DisplayRequest
    {
        private int active;

        public void RequestActive()
        {
            active++;
        }

        public void RequestRelease()
        {
            if (active == 0) throw new global::System.ArithmeticException("No display request is active.");
            active--;
        }
    }
}
