/*
 * Contract for a view that holds connection, file, URL and error state, and can save a file from a
 * URI and close its UI.
 */
using Com.HP.App.HPToolkit;
using Com.HP.App.HPToolkit.HPDevice;
namespace Com.HP.EVRARIA.ToolboxProxyLib
{
    public interface IToolboxProxyDataView
    {
        bool _connected { get; set; }
        string _file { get; set; }
        string _url { get; set; }
        CErrorData _showError { get; set; }
        string SaveFile(string uri, string filename);
        bool CloseUI();
    }
}
