// Stand-in for the toolkit's OS helpers (Com.HP.App.HPTools.OSUtils): the browser is started with
// xdg-open, and "full access for everyone" is the Unix grant of read and write to every user (on
// the path with its Windows separators made Unix ones, as MONO_IOMAP=all reads it).
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Com.HP.App.HPTools
{
    public static class OSUtils
    {
        [DllImport("libc", SetLastError = true)]
        private static extern int chmod(string path, uint mode);

        public static void LaunchDefaultBrowser(string url)
        {
            Process.Start(new ProcessStartInfo("xdg-open", url) { UseShellExecute = false });
        }

        public static void SetEveryoneFullAccessFileSecurity(string path)
        {
            chmod(path.Replace('\\', '/'), 0x1B6); // rw-rw-rw-
        }

        public static void SetEveryoneFullAccessDirectorySecurity(string path)
        {
            chmod(path.Replace('\\', '/'), 0x1FF); // rwxrwxrwx: read, write and enter
        }
    }
}
