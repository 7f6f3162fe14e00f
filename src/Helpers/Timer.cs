/*
 * Wraps a System.Threading.Timer. Start first disposes any running timer, so at most one runs per
 * instance. The callback fires after one interval when waitFirst is set, otherwise at once. It
 * then repeats every interval only when repeat is set, and runs on a thread-pool thread.
 */
using System;

namespace AppCoreUI.Droid.Helpers
{
    /// <summary>
    /// Runs a callback after an interval, once or repeatedly, until stopped.
    /// </summary>
    public class Timer
    {
        private readonly int _milliseconds;
        private readonly Action _callback;
        private readonly bool _repeat;
        private readonly bool _waitFirst;
        private System.Threading.Timer _timer;

        public Timer(int milliseconds, Action callback, bool repeat, bool waitFirst)
        {
            _milliseconds = milliseconds;
            _callback = callback;
            _repeat = repeat;
            _waitFirst = waitFirst;
        }

        public bool IsRunning => _timer != null;

        public void Start()
        {
            Stop();
            _timer = new System.Threading.Timer(_ =>
            {
                // A one-shot timer stops itself before the callback runs. Inside the callback
                // IsRunning is already false, and the callback can call Start again.
                if (!_repeat)
                {
                    Stop();
                }
                _callback();
            }, null, _waitFirst ? _milliseconds : 0, _repeat ? _milliseconds : System.Threading.Timeout.Infinite);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
