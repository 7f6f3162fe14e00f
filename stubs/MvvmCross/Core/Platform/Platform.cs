// Stand-in for MvvmCross 5's MvvmCross.Platform.Platform and .Exceptions namespaces: trace output and the framework's exceptions.
using System;
using System.Globalization;
using System.IO;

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

    /// <summary>
    /// Writes warnings and errors to standard error; diagnostics only when <see cref="MinimumLevel"/> lets them through.
    /// </summary>
    public static class MvxTrace
    {
        public static MvxTraceLevel MinimumLevel { get; set; } =
            Environment.GetEnvironmentVariable("MVX_TRACE") == "1" ? MvxTraceLevel.Diagnostic : MvxTraceLevel.Warning;

        public static TextWriter Writer { get; set; }

        public static IMvxTrace Sink { get; set; }

        public static void Trace(MvxTraceLevel level, string tag, string message, params object[] args)
        {
            if (level < MinimumLevel)
            {
                return;
            }

            var text = message ?? string.Empty;
            if (args != null && args.Length > 0)
            {
                try
                {
                    text = string.Format(CultureInfo.InvariantCulture, text, args);
                }
                catch (FormatException)
                {
                }
            }

            if (Sink != null)
            {
                Sink.Trace(level, tag, text);
                return;
            }

            var writer = Writer ?? Console.Error;
            lock (writer)
            {
                writer.WriteLine("mvx {0}{1}: {2}", level, tag == null ? string.Empty : " [" + tag + "]", text);
            }
        }
    }
}

namespace MvvmCross.Platform.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException()
        {
        }

        public MvxException(string message)
            : base(message)
        {
        }

        public MvxException(string messageFormat, params object[] args)
            : base(args == null || args.Length == 0 ? messageFormat : string.Format(CultureInfo.InvariantCulture, messageFormat, args))
        {
        }

        public MvxException(Exception innerException, string messageFormat, params object[] args)
            : base(args == null || args.Length == 0 ? messageFormat : string.Format(CultureInfo.InvariantCulture, messageFormat, args), innerException)
        {
        }
    }

    public class MvxIoCResolveException : MvxException
    {
        public MvxIoCResolveException(string messageFormat, params object[] args)
            : base(messageFormat, args)
        {
        }

        public MvxIoCResolveException(Exception innerException, string messageFormat, params object[] args)
            : base(innerException, messageFormat, args)
        {
        }
    }
}
