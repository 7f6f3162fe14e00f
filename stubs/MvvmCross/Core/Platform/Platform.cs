// Stand-in for MvvmCross 5's MvvmCross.Platform.Platform: trace output (warnings and errors to standard error).
using System;
using System.Globalization;

namespace MvvmCross.Platform.Platform
{
    public enum MvxTraceLevel
    {
        Diagnostic,
        Warning,
        Error
    }

    public interface IMvxTrace
    {
        void Trace(MvxTraceLevel level, string tag, string message);
    }

    public static class MvxTrace
    {
        public static MvxTraceLevel MinimumLevel { get; set; } = Environment.GetEnvironmentVariable("MVX_TRACE") == "1" ? MvxTraceLevel.Diagnostic : MvxTraceLevel.Warning;

        public static IMvxTrace Sink { get; set; }

        public static void Trace(MvxTraceLevel level, string tag, string message, params object[] args)
        {
            if (level < MinimumLevel)
            {
                return;
            }

            var text = message ?? string.Empty;
            try
            {
                text = args == null || args.Length == 0 ? text : string.Format(CultureInfo.InvariantCulture, text, args);
            }
            catch (FormatException)
            {
            }

            if (Sink != null)
            {
                Sink.Trace(level, tag, text);
            }
            else
            {
                Console.Error.WriteLine($"mvx {level}{(tag == null ? string.Empty : " [" + tag + "]")}: {text}");
            }
        }
    }
}
