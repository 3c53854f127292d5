using System.Windows.Forms;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("Tests.Display", "Tests")]

namespace Tests
{
    /// <summary>
    /// xunit's own framework, which opens the display before any test runs: under Mono a form's
    /// first XOpenDisplay can fail once asynchronous sockets have come and gone in the process.
    /// </summary>
    public class Display : XunitTestFramework
    {
        public Display(IMessageSink messageSink)
            : base(messageSink)
        {
            new Control().Dispose();
        }
    }
}
