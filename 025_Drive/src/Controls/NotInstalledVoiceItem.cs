namespace Drive.Controls
{
    public class NotInstalledVoiceItem
    {
    }
}
