// Stand-in for the toolkit's debug output (Com.HP.App.HPTools.HPDebug): writes every line through
// System.Diagnostics.Trace; Mono shows it with MONO_TRACE_LISTENER=Console.Error.
using System.Diagnostics;

namespace Com.HP.App.HPTools.HPDebug
{
    public enum TraceLevel
    {
        Trace1 = 1,
        Trace3 = 3
    }

    public static class Levels
    {
        public enum Outputs
        {
            EXCEPTION = 1,
            WEBSERVICES = 3
        }
    }

    public static class DebugOutput
    {
        public const int LowVerbosity = 1;
        public const int MediumVerbosity = 2;
        public const int HighVerbosity = 3;

        public static void WriteLine(string format, int level, params object[] args)
        {
            string text = args.Length > 0 ? string.Format(format, args) : format;
            Trace.WriteLine("[" + level + "] " + text);
        }
    }
}
