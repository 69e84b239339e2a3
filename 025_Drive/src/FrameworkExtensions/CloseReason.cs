namespace Drive.FrameworkExtensions
{
    public enum CloseReason
    {
        FirstButton,
        SecondButton,
        BackKey,
        Closed
    }
}
