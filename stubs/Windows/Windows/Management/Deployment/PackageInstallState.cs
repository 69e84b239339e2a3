// Stand-in for the phone's Windows.Management.Deployment.PackageInstallState (Windows Runtime).
namespace Windows.Management.Deployment
{
    public enum PackageInstallState
    {
        NotInstalled = 0,
        Staged = 1,
        Installed = 2,
        Paused = 6,
    }
}
