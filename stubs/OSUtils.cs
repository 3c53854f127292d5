// Stand-in for the toolkit's OS helpers (Com.HP.App.HPTools.OSUtils): the browser is started with
// xdg-open.
using System.Diagnostics;

namespace Com.HP.App.HPTools
{
    public static class OSUtils
    {
        public static void LaunchDefaultBrowser(string url)
        {
            Process.Start(new ProcessStartInfo("xdg-open", url) { UseShellExecute = false });
        }
    }
}
