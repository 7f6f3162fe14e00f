/*
 * Requests are queued under a lock and drained by HandlePending, which is posted to the main
 * thread once for each request. The _handling flag lets only one drain loop run at a time: posts
 * that arrive while a loop is busy return at once, and that loop picks up their requests. A show
 * action that throws is logged, and the loop moves on to the next request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;

namespace AppCore.Presentation
{
    /// <summary>
    /// Hands view-model requests to the presenter one at a time, on the main thread, in the order asked; a request
    /// made while another is handled waits, and one equal to a request still waiting is dropped.
    /// </summary>
    public class ViewModelRequestBroker
    {
        private readonly object _lock = new object();
        private readonly Queue<(MvxViewModelRequest Request, Action<MvxViewModelRequest> Show)> _pending = new Queue<(MvxViewModelRequest, Action<MvxViewModelRequest>)>();
        /// <summary>
        /// Set while a drain loop runs, and cleared in finally so that a failure cannot leave later
        /// posts returning without draining.
        /// </summary>
        private bool _handling;

        public void ShowViewModel(MvxViewModelRequest request, Action<MvxViewModelRequest> show)
        {
            if (request == null || show == null)
            {
                return;
            }

            lock (_lock)
            {
                // Only requests that are still waiting are compared; a request already shown, or
                // being shown, does not block an equal new one.
                if (_pending.Any(p => AreEqual(p.Request, request)))
                {
                    return;
                }

                _pending.Enqueue((request, show));
            }

            // Each request posts one drain; an extra post finds a loop already running, or an
            // empty queue, and returns.
            MvxMainThreadDispatcher.Current.RequestMainThreadAction(HandlePending);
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
                    (MvxViewModelRequest Request, Action<MvxViewModelRequest> Show) next;
                    lock (_lock)
                    {
                        if (_pending.Count == 0)
                        {
                            return;
                        }

                        // Dequeued under the lock but shown outside it, so other threads can queue
                        // requests while a screen is being shown, and this same loop handles them.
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

        /// <summary>
        /// Instance requests carry a ready view model, so they never count as equal and are never
        /// dropped as duplicates.
        /// </summary>
        private static bool AreEqual(MvxViewModelRequest a, MvxViewModelRequest b) => a.ViewModelType == b.ViewModelType
            && !(a is MvxViewModelInstanceRequest) && !(b is MvxViewModelInstanceRequest)
            && SameValues(a.ParameterValues, b.ParameterValues) && SameValues(a.PresentationValues, b.PresentationValues);

        private static bool SameValues(IDictionary<string, string> a, IDictionary<string, string> b)
        {
            a = a ?? new Dictionary<string, string>();
            b = b ?? new Dictionary<string, string>();
            // Equal when the counts match and every key in a has the same value in b; null and
            // empty compare equal, so null against an empty dictionary gives true.
            return a.Count == b.Count && a.All(kv => b.TryGetValue(kv.Key, out var value) && value == kv.Value);
        }
    }
}
