using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;

namespace AppCore.Presentation
{
    /// <summary>
    /// Decides when the presenter handles a view-model request: one at a time, on the main thread,
    /// in the order asked. A request made while another is being handled (e.g. by a view model that
    /// navigates on creation) waits until that one is done, and a request equal to one still
    /// waiting is dropped.
    /// </summary>
    public class ViewModelRequestBroker
    {
        private readonly object _lock = new object();
        private readonly Queue<PendingRequest> _pending = new Queue<PendingRequest>();
        private bool _handling;

        public void ShowViewModel(MvxViewModelRequest request, Action<MvxViewModelRequest> show)
        {
            if (request == null || show == null)
            {
                return;
            }

            lock (_lock)
            {
                if (_pending.Any(p => AreEqual(p.Request, request)))
                {
                    return;
                }

                _pending.Enqueue(new PendingRequest(request, show));
            }

            MvxMainThreadDispatcher.Current.RequestMainThreadAction(HandlePending);
        }

        /// <summary>
        /// Whether requests are waiting to be shown.
        /// </summary>
        public bool HasPendingRequests
        {
            get
            {
                lock (_lock)
                {
                    return _pending.Count > 0;
                }
            }
        }

        private void HandlePending()
        {
            lock (_lock)
            {
                if (_handling)
                {
                    return;
                }

                _handling = true;
            }

            try
            {
                while (true)
                {
                    PendingRequest next;
                    lock (_lock)
                    {
                        if (_pending.Count == 0)
                        {
                            return;
                        }

                        next = _pending.Dequeue();
                    }

                    try
                    {
                        next.Show(next.Request);
                    }
                    catch (Exception ex)
                    {
                        Mvx.Error("Showing {0} failed: {1}", next.Request.ViewModelType?.Name, ex);
                    }
                }
            }
            finally
            {
                lock (_lock)
                {
                    _handling = false;
                }
            }
        }

        private static bool AreEqual(MvxViewModelRequest a, MvxViewModelRequest b)
        {
            return a.ViewModelType == b.ViewModelType
                && (a is MvxViewModelInstanceRequest) == (b is MvxViewModelInstanceRequest)
                && !(a is MvxViewModelInstanceRequest)
                && SameValues(a.ParameterValues, b.ParameterValues)
                && SameValues(a.PresentationValues, b.PresentationValues);
        }

        private static bool SameValues(IDictionary<string, string> a, IDictionary<string, string> b)
        {
            var left = a ?? new Dictionary<string, string>();
            var right = b ?? new Dictionary<string, string>();
            return left.Count == right.Count && left.All(kv => right.TryGetValue(kv.Key, out var value) && value == kv.Value);
        }

        private sealed class PendingRequest
        {
            public PendingRequest(MvxViewModelRequest request, Action<MvxViewModelRequest> show)
            {
                Request = request;
                Show = show;
            }

            public MvxViewModelRequest Request { get; }
            public Action<MvxViewModelRequest> Show { get; }
        }
    }
}
