namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a VMware session opens its machine.
    /// </summary>
    public enum VMWareConsoleType
    {
        VMRC,
        VMId,
        RemoteConsole,
        VMWarePlayer,
        NATSubNetwork,
        BridgeSubNetwork,
        PrivateSubNetwork
    }
}
