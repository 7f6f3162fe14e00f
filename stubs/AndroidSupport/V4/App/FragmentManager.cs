// Stand-in for the support library's android.support.v4.app.FragmentManager and FragmentTransaction: real add/replace/remove, back stack and lifecycle, no animation.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Transitions;
using Android.Views;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;
    using Transitions = List<KeyValuePair<Android.Views.ViewGroup, Java.Lang.Object>>;

    public class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;
        private readonly FragmentActivity _activity;
        private readonly Fragment _parent;
        private readonly List<Fragment> _added = new List<Fragment>();
        private readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();
        private readonly List<FragmentTransaction> _pending = new List<FragmentTransaction>();
        private readonly List<KeyValuePair<FragmentLifecycleCallbacks, bool>> _callbacks = new List<KeyValuePair<FragmentLifecycleCallbacks, bool>>();
        private int _hostState, _nextBackStackId;
        private bool _executePosted;

        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            _activity = activity;
            _parent = parent;
        }

        public event EventHandler BackStackChanged;

        internal FragmentActivity HostActivity => _activity ?? _parent?.Activity;
        public int BackStackEntryCount => _backStack.Count;
        public IList<Fragment> Fragments => _added.ToList();
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public IBackStackEntry GetBackStackEntryAt(int index) => _backStack[index];
        public Fragment FindFragmentById(int id) => Find(f => f.Id == id);
        public Fragment FindFragmentByTag(string tag) => tag == null ? null : Find(f => f.Tag == tag);
        public void RegisterFragmentLifecycleCallbacks(FragmentLifecycleCallbacks cb, bool recursive) => _callbacks.Add(new KeyValuePair<FragmentLifecycleCallbacks, bool>(cb, recursive));
        public void UnregisterFragmentLifecycleCallbacks(FragmentLifecycleCallbacks cb) => _callbacks.RemoveAll(pair => pair.Key == cb);

        public bool ExecutePendingTransactions()
        {
            bool didSomething = false;
            while (_pending.Count > 0)
            {
                var record = _pending[0];
                _pending.RemoveAt(0);
                Execute(record);
                didSomething = true;
            }
            return didSomething;
        }

        public bool PopBackStackImmediate() => PopBackStackImmediate(null, 0);

        public bool PopBackStackImmediate(string name, int flags)
        {
            ExecutePendingTransactions();
            return PopBackStackState(name, -1, flags);
        }

        internal void PopBackStack(int id, int flags) => Enqueue(new FragmentTransaction(this) { Action = () => PopBackStackState(null, id, flags) });
        internal int AllocateBackStackId() => _nextBackStackId++;

        internal void Enqueue(FragmentTransaction record)
        {
            _pending.Add(record);
            if (!_executePosted)
            {
                _executePosted = true;
                AndroidHost.Post(() =>
                {
                    _executePosted = false;
                    // Once DispatchDestroy has set _hostState to -1, queued records are left unrun
                    // here; the support library's Commit throws IllegalStateException when the
                    // activity has been destroyed.
                    if (_hostState >= 0)
                    {
                        ExecutePendingTransactions();
                    }
                });
            }
        }

        private Fragment Find(Func<Fragment, bool> match)
        {
            var found = _added.LastOrDefault(match);
            for (int i = _backStack.Count - 1; i >= 0 && found == null; i--)
            {
                found = _backStack[i].Ops.SelectMany(op => op.Removed.Prepend(op.Fragment)).FirstOrDefault(f => f._manager == this && match(f));
            }
            return found;
        }

        private void Execute(FragmentTransaction record)
        {
            if (record.Action != null)
            {
                record.Action();
                return;
            }
            var transitions = new Transitions();
            bool toBackStack = record.AddedToBackStack;
            if (toBackStack && record.BackStackId < 0)
            {
                record.BackStackId = AllocateBackStackId();
            }
            if (toBackStack)
            {
                _backStack.Add(record);
            }
            foreach (var op in record.Ops)
            {
                op.Fragment._backStackNesting += toBackStack ? 1 : 0;
                if (op.Remove)
                {
                    RemoveFragment(op.Fragment, toBackStack, transitions, false);
                    continue;
                }
                op.Removed.Clear();
                if (op.Replace)
                {
                    foreach (var old in _added.Where(f => f.Id == op.ContainerId && f != op.Fragment).ToList())
                    {
                        op.Removed.Add(old);
                        old._backStackNesting += toBackStack ? 1 : 0;
                        RemoveFragment(old, toBackStack, transitions, false);
                    }
                }
                AddFragment(op.Fragment, op.ContainerId, op.Tag, false);
            }
            StartTransitions(transitions);
            if (toBackStack)
            {
                BackStackChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private bool PopBackStackState(string name, int id, int flags)
        {
            bool inclusive = (flags & PopBackStackInclusive) != 0;
            Func<int, bool> matches = i => (name != null && _backStack[i].Name == name) || (id >= 0 && _backStack[i].BackStackId == id);
            int index = _backStack.Count - 1;
            if (name == null && id < 0)
            {
                index = inclusive ? 0 : index;
            }
            else
            {
                while (index >= 0 && !matches(index))
                {
                    index--;
                }
                if (index < 0)
                {
                    return false;
                }
                while (inclusive && index > 0 && matches(index - 1))
                {
                    index--;
                }
                index += inclusive ? 0 : 1;
            }
            if (index < 0 || index >= _backStack.Count)
            {
                return false;
            }
            var transitions = new Transitions();
            while (_backStack.Count > index)
            {
                var record = _backStack[_backStack.Count - 1];
                _backStack.RemoveAt(_backStack.Count - 1);
                foreach (var op in record.Ops.AsEnumerable().Reverse())
                {
                    op.Fragment._backStackNesting--;
                    if (op.Remove)
                    {
                        AddFragment(op.Fragment, op.Fragment._containerId, op.Fragment.Tag, true, false);
                        continue;
                    }
                    RemoveFragment(op.Fragment, false, transitions, true);
                    foreach (var old in op.Removed)
                    {
                        old._backStackNesting--;
                        AddFragment(old, old._containerId, old.Tag, true, false);
                    }
                }
            }
            // As on Android, states move once all records are popped: fragments of the middle records never come back to life.
            _added.ToList().ForEach(f => MoveToState(f, _hostState));
            StartTransitions(transitions);
            BackStackChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        private void AddFragment(Fragment fragment, int containerId, string tag, bool isPop, bool move = true)
        {
            if (_added.Contains(fragment))
            {
                return;
            }
            fragment._manager = this;
            fragment.Tag = tag ?? fragment.Tag;
            fragment.Id = fragment._containerId = containerId;
            fragment._added = fragment._pendingEnter = true;
            fragment._pendingEnterTransition = isPop ? fragment.ExitTransition : fragment.EnterTransition;
            _added.Add(fragment);
            if (move)
            {
                MoveToState(fragment, _hostState);
            }
        }

        private void RemoveFragment(Fragment fragment, bool keepForBackStack, Transitions transitions, bool isPop)
        {
            if (!_added.Remove(fragment))
            {
                return;
            }
            fragment._added = fragment._pendingEnter = false;
            var transition = isPop ? (fragment.ReturnTransition ?? fragment.EnterTransition) : fragment.ExitTransition;
            if (fragment.View != null && fragment._container != null)
            {
                if (transition != null)
                {
                    transitions.Add(new KeyValuePair<ViewGroup, Java.Lang.Object>(fragment._container, transition));
                }
                StartAnimation(fragment, false);
            }
            MoveToState(fragment, keepForBackStack || fragment._backStackNesting > 0 ? Fragment.StateCreated : Fragment.StateInitializing);
        }

        private static void StartAnimation(Fragment fragment, bool enter)
        {
            // OnCreateAnimation always gets 0 for transit and nextAnim here, as this stub has no
            // SetCustomAnimations or SetTransition; the support library passes the transaction's
            // transit and custom animation resource.
            var animation = fragment.OnCreateAnimation(0, enter, 0);
            if (animation != null)
            {
                fragment.View.StartAnimation(animation);
            }
        }

        private readonly Transitions _queuedTransitions = new Transitions();

        // A turn's fragment transitions start together on the next turn, merged per container as Android runs one set per container.
        private void StartTransitions(Transitions transitions)
        {
            if (_queuedTransitions.Count == 0)
            {
                AndroidHost.Post(() =>
                {
                    var queued = _queuedTransitions.ToList();
                    _queuedTransitions.Clear();
                    foreach (var group in queued.GroupBy(p => p.Key))
                    {
                        var set = new TransitionSet();
                        group.ToList().ForEach(p => set.AddTransition((Transition)p.Value));
                        TransitionManager.BeginDelayedTransition(group.Key, group.Count() == 1 ? (Transition)group.First().Value : set);
                    }
                });
            }
            _queuedTransitions.AddRange(transitions.Where(p => p.Value is Transition));
        }

        internal void MoveHostState(int state)
        {
            _hostState = state;
            foreach (var fragment in _added.ToList())
            {
                MoveToState(fragment, state);
            }
        }

        internal void DispatchDestroy()
        {
            ExecutePendingTransactions();
            MoveHostState(Fragment.StateInitializing);
            foreach (var f in _backStack.SelectMany(r => r.Ops).SelectMany(op => op.Removed.Prepend(op.Fragment)))
            {
                if (f._manager == this && !f._added)
                {
                    MoveToState(f, Fragment.StateInitializing);
                }
            }
            _hostState = -1;
        }

        private void MoveToState(Fragment f, int newState)
        {
            newState = f._added ? newState : Math.Min(newState, Fragment.StateCreated);
            while (f._state < newState)
            {
                switch (f._state)
                {
                    case Fragment.StateInitializing:
                        f._manager = this;
                        f.OnCreate(null);
                        f._state = Fragment.StateCreated;
                        f._childManager?.MoveHostState(Fragment.StateCreated);
                        DispatchCallbacks(cb => cb.OnFragmentCreated(this, f, null), false);
                        break;
                    case Fragment.StateCreated:
                        CreateView(f);
                        f.OnActivityCreated(null);
                        f._state = Fragment.StateActivityCreated;
                        f._childManager?.MoveHostState(Fragment.StateActivityCreated);
                        break;
                    case Fragment.StateActivityCreated:
                        f.OnStart();
                        f._state = Fragment.StateStarted;
                        f._childManager?.MoveHostState(Fragment.StateStarted);
                        break;
                    case Fragment.StateStarted:
                        f.OnResume();
                        f._state = Fragment.StateResumed;
                        f._childManager?.MoveHostState(Fragment.StateResumed);
                        break;
                }
            }
            while (f._state > newState)
            {
                f._childManager?.MoveHostState(f._state - 1);
                switch (f._state)
                {
                    case Fragment.StateResumed:
                        f.OnPause();
                        break;
                    case Fragment.StateStarted:
                        f.OnStop();
                        break;
                    case Fragment.StateActivityCreated:
                        f.OnDestroyView();
                        (f.View?.Parent as ViewGroup)?.RemoveView(f.View);
                        f.View = null;
                        f._container = null;
                        break;
                    case Fragment.StateCreated:
                        f._childManager?.DispatchDestroy();
                        f._childManager = null;
                        f.OnDestroy();
                        DispatchCallbacks(cb => cb.OnFragmentDestroyed(this, f), false);
                        f._manager = f._added ? f._manager : null;
                        break;
                }
                f._state--;
            }
        }

        private void CreateView(Fragment f)
        {
            ViewGroup container = null;
            if (f._containerId != 0)
            {
                container = (_parent != null ? _parent.View?.FindViewById(f._containerId) : _activity?.FindViewById(f._containerId)) as ViewGroup;
                if (container == null)
                {
                    // A missing container is only logged here, and the view is created with no
                    // parent; the support library throws IllegalArgumentException naming the
                    // missing view id.
                    Console.Error.WriteLine("FragmentManager: no view found for id " + AndroidHost.GetResourceName(f._containerId) + " for fragment " + f.GetType().Name);
                }
            }
            f._container = container;
            var view = f.View = f.OnCreateView(f.GetLayoutInflater(), container, null);
            if (view == null)
            {
                return;
            }
            if (container != null)
            {
                (view.Parent as ViewGroup)?.RemoveView(view);
                container.AddView(view);
            }
            f.OnViewCreated(view, null);
            if (f._pendingEnter && container != null)
            {
                f._pendingEnter = false;
                if (f._pendingEnterTransition != null)
                {
                    StartTransitions(new Transitions { new KeyValuePair<ViewGroup, Java.Lang.Object>(container, f._pendingEnterTransition) });
                }
                StartAnimation(f, true);
            }
        }

        private void DispatchCallbacks(Action<FragmentLifecycleCallbacks> call, bool onlyRecursive)
        {
            _parent?._manager?.DispatchCallbacks(call, true);
            foreach (var pair in _callbacks.Where(p => !onlyRecursive || p.Value).ToList())
            {
                call(pair.Key);
            }
        }

        internal bool DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater) => _added.ToList().Aggregate(false, (show, f) => f.DispatchCreateOptionsMenu(menu, inflater) | show);
        internal bool DispatchOptionsItemSelected(IMenuItem item) => _added.ToList().Any(f => f.DispatchOptionsItemSelected(item));

        public interface IBackStackEntry : IJavaObject
        {
            string Name { get; }
        }

        /// <summary>
        /// Only the created and destroyed callbacks exist and are dispatched in this stub; the
        /// support library also reports attach, activity and view creation, start, resume, pause,
        /// stop, state saving, view destruction and detach.
        /// </summary>
        public abstract class FragmentLifecycleCallbacks : Java.Lang.Object
        {
            public virtual void OnFragmentCreated(FragmentManager fm, Fragment f, Bundle savedInstanceState) { }
            public virtual void OnFragmentDestroyed(FragmentManager fm, Fragment f) { }
        }

        internal sealed class Op
        {
            public bool Replace, Remove;
            public Fragment Fragment;
            public int ContainerId;
            public string Tag;
            public readonly List<Fragment> Removed = new List<Fragment>();
        }
    }

    /// <summary>
    /// A batch of fragment operations; Commit runs it on the main queue (ExecutePendingTransactions runs it at once).
    /// </summary>
    public class FragmentTransaction : Java.Lang.Object, FragmentManager.IBackStackEntry
    {
        private readonly FragmentManager _manager;
        internal readonly List<FragmentManager.Op> Ops = new List<FragmentManager.Op>();

        internal FragmentTransaction(FragmentManager manager) => _manager = manager;

        internal Action Action { get; set; }
        internal bool AddedToBackStack { get; private set; }
        internal int BackStackId { get; set; } = -1;
        public string Name { get; private set; }

        private FragmentTransaction AddOp(Fragment fragment, int containerId, string tag, bool replace = false, bool remove = false)
        {
            Ops.Add(new FragmentManager.Op { Fragment = fragment ?? throw new ArgumentNullException(nameof(fragment)), ContainerId = containerId, Tag = tag, Replace = replace, Remove = remove });
            return this;
        }

        public FragmentTransaction Add(Fragment fragment, string tag) => AddOp(fragment, 0, tag);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag = null) => AddOp(fragment, containerViewId, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag = null) => AddOp(fragment, containerViewId, tag, replace: true);
        public FragmentTransaction Remove(Fragment fragment) => AddOp(fragment, 0, null, remove: true);
        /// <summary>
        /// CommitAllowingStateLoss is plain Commit, and neither checks saved state; the support
        /// library's Commit throws IllegalStateException after the host's state is saved.
        /// </summary>
        public int CommitAllowingStateLoss() => Commit();

        public FragmentTransaction AddToBackStack(string name)
        {
            AddedToBackStack = true;
            Name = name;
            return this;
        }

        /// <summary>
        /// A second Commit of the same transaction enqueues it again here; the support library
        /// throws IllegalStateException when commit is called twice.
        /// </summary>
        public int Commit()
        {
            if (AddedToBackStack)
            {
                BackStackId = _manager.AllocateBackStackId();
            }
            _manager.Enqueue(this);
            return BackStackId;
        }
    }
}
