/*
 * Resolves a printer address from a MAC and normalizes MAC strings.
 */
namespace Com.HP.App.Device.Discovery
{
    public interface IDeviceDiscovery
    {
        string GetIPAddress(string macAddress);
        string IsValidMAC(string macAddress);
    }
}
