namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Which builds the program updates to.
    /// </summary>
    public enum AutoUpdateType
    {
        Release,
        WithPrerelease,
        WithPrereleaseAndDev
    }
}
