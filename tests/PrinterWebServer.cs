/*
 * Starts a Python script as a child process on a loopback port picked by briefly binding a
 * listener to port 0, then polls that port until it accepts a TCP connection or about ten seconds
 * pass. Dispose kills the process and waits for it to end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// The printer's web-server stand-in (stubs/printer/printer.py), started on 127.0.0.1 at a
    /// free port.
    /// </summary>
    internal sealed class PrinterWebServer : IDisposable
    {
        private readonly Process _process;

        public PrinterWebServer(string password = "")
        {
            // Port 0 lets the operating system choose a free port; the listener is stopped right
            // away so the script can bind it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "printer", "printer.py");
            _process = Process.Start(new ProcessStartInfo("python3", script + " 127.0.0.1 " + Port + " " + password) { UseShellExecute = false });
            // Up to 100 tries, 100 ms apart, gives about 10 seconds; the constructor returns even
            // if the script never answers.
            for (int wait = 0; wait < 100 && !Answers(); wait++)
            {
                Thread.Sleep(100);
            }
        }

        public int Port { get; private set; }

        public string Address
        {
            get { return "127.0.0.1:" + Port; }
        }

        /// <summary>
        /// A connection that opens counts as ready; a refused one throws SocketException and counts
        /// as not ready.
        /// </summary>
        private bool Answers()
        {
            try
            {
                using (new TcpClient("127.0.0.1", Port))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            // WaitForExit makes sure the process has ended before Dispose returns.
            _process.Kill();
            _process.WaitForExit();
        }
    }
}
