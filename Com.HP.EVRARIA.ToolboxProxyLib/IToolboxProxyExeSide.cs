/*
 * Contract to set up an object manager from a device and service, return a web page as a string by
 * URL, and set user data.
 */
using System.Diagnostics.PerformanceData;
using Com.HP.App.HPToolkit;
using Com.HP.App.HPToolkit.HPDevice;

namespace Com.HP.EVRARIA.ToolboxProxyLib
{
    public interface IToolboxProxyExeSide
    {
        bool InitializeObjectManager(ClientDevice device, IHPLaserJetService hsc);
        string GetWebPageFromUrl(string url, string data, bool forceRefresh);
        void SetUserData(string data);
    }
}
