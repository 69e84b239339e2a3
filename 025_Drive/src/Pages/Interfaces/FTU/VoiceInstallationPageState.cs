namespace Drive.Pages.Interfaces.FTU
{
    public enum VoiceInstallationPageState
    {
        Initial,
        Download,
        Completed,
        Skipped
    }
}
