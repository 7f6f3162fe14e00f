using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ApiServer;
using AppCore.Presentation;
using Device;
using Firebase.Analytics;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Harness
{
    /// <summary>
    /// The API server stand-in on a free loopback port and the app on the device stand-in, in this
    /// process, with a fresh files folder. Run types one device command and returns the screen.
    /// </summary>
    public sealed class App : IDisposable
    {
        private readonly string _files;
        private readonly string _previousUrl;
        private readonly SynchronizationContext _context;
        private bool _stopped;

        private App(string[] deviceArgs, string files)
        {
            _context = SynchronizationContext.Current;
            // Off the test thread: once the app runs, this thread carries its main-thread context.
            Server = Task.Run(() => ServerHost.Start("http://127.0.0.1:0", null)).GetAwaiter().GetResult();
            _previousUrl = Environment.GetEnvironmentVariable("OLO_API_URL");
            Environment.SetEnvironmentVariable("OLO_API_URL", Server.Address);
            _files = files ?? Path.Combine(Path.GetTempPath(), "dalvedex-tests", Guid.NewGuid().ToString("N"));
            Phone = new Phone(AppContext.BaseDirectory);
            FirebaseAnalytics.Logged.Clear();
            // The app's own timers off the main queue (focus, loading-indicator binding) wait up to 750 ms: the settle outlasts them.
            Screen = Phone.Start(deviceArgs.Concat(new[] { "--files", _files, "--settle", "1000" }).ToArray());
            Assert.DoesNotMatch("(?m)^! ", Screen);
        }

        public ServerHost Server { get; }

        public Phone Phone { get; }

        /// <summary>
        /// The screen printed after the last command.
        /// </summary>
        public string Screen { get; private set; }

        /// <summary>
        /// The files folder, to start the app again on the same one.
        /// </summary>
        public string Files => _files;

        public static App Start(params string[] deviceArgs) => new App(deviceArgs, null);

        public static App StartOn(string files, params string[] deviceArgs) => new App(deviceArgs, files);

        /// <summary>
        /// Runs the commands in turn, failing on any device note (a tap on nothing, an error); returns the last screen.
        /// </summary>
        public string Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                Screen = Phone.Run(command);
                Assert.DoesNotMatch("(?m)^! ", Screen);
            }
            return Screen;
        }

        /// <summary>
        /// Asks the app's presenter for the view model's screen (with a presentation key) and lets it settle.
        /// </summary>
        public void Show(Type viewModel, string presentationKey = null)
        {
            var presentation = presentationKey == null ? null : new MvxBundle(new Dictionary<string, string> { { presentationKey, "true" } });
            Mvx.Resolve<IPresenter>().Show(new MvxViewModelRequest(viewModel, null, presentation));
            Run("screen");
        }

        /// <summary>
        /// The toolbar title of the screen shown.
        /// </summary>
        public string Title => Regex.Match(Screen, "^Title: \"(.*)\"$", RegexOptions.Multiline).Groups[1].Value;

        /// <summary>
        /// Asserts the screen shows each text (a text, id or flag as printed).
        /// </summary>
        public void Shows(params string[] texts)
        {
            foreach (var text in texts)
            {
                Assert.True(Screen.Contains(text), "The screen lacks " + text + ":\n" + Screen);
            }
        }

        public void Lacks(params string[] texts)
        {
            foreach (var text in texts)
            {
                Assert.False(Screen.Contains(text), "The screen shows " + text + ":\n" + Screen);
            }
        }

        public void Dispose() => Stop(true);

        /// <summary>
        /// Ends the app and the server; deleteFiles false keeps the files folder for a second start.
        /// </summary>
        public void Stop(bool deleteFiles)
        {
            if (_stopped)
            {
                return;
            }
            _stopped = true;
            Phone.Dispose();
            // The server's graceful stop waits for the app's kept-alive connections; each test has its own port.
            Task.Run(() => Server.Dispose()).Wait(TimeSpan.FromSeconds(1));
            SynchronizationContext.SetSynchronizationContext(_context);
            Environment.SetEnvironmentVariable("OLO_API_URL", _previousUrl);
            if (deleteFiles && Directory.Exists(_files))
            {
                Directory.Delete(_files, true);
            }
        }
    }
}
