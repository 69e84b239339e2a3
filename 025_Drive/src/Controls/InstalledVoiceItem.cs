namespace Drive.Controls
{
    public class InstalledVoiceItem
    {
    }
}
