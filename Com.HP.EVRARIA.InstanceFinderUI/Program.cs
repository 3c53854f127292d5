using System;
using System.Windows.Forms;

namespace Com.HP.EVRARIA.InstanceFinderUI
{
    static class Program
    {
        /// <summary>
        /// InstanceFinderUI.exe caller.exe /prod "driver" [/port port] [/getPrfn] [/getPort]
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new MainUI(args));
        }
    }
}
