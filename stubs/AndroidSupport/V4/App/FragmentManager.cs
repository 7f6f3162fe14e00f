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

    /// <summary>
    /// Keeps the fragments of an activity (or of a parent fragment), runs transactions, keeps the back
    /// stack and moves the fragments through their lifecycle as the host moves.
    /// </summary>
    public class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;

        private readonly FragmentActivity _activity;
        private readonly Fragment _parent;
        private readonly List<Fragment> _added = new List<Fragment>();
        private readonly List<BackStackRecord> _backStack = new List<BackStackRecord>();
        private readonly List<BackStackRecord> _pending = new List<BackStackRecord>();
        private readonly List<IOnBackStackChangedListener> _backStackListeners = new List<IOnBackStackChangedListener>();
        private readonly List<KeyValuePair<FragmentLifecycleCallbacks, bool>> _lifecycleCallbacks = new List<KeyValuePair<FragmentLifecycleCallbacks, bool>>();
        private int _hostState;
        private bool _executePosted;
        private int _nextBackStackId;

        internal FragmentManager(FragmentActivity activity)
        {
            _activity = activity;
        }

        internal FragmentManager(Fragment parent)
        {
            _parent = parent;
        }

        public event EventHandler BackStackChanged;

        internal FragmentActivity HostActivity => _activity ?? _parent?.Activity;

        internal Fragment ParentFragment => _parent;

        internal int HostState => _hostState;

        public IList<Fragment> Fragments => _added.ToList();

        public int BackStackEntryCount => _backStack.Count;

        public bool IsDestroyed => _hostState < 0;

        public bool IsStateSaved => false;

        public FragmentTransaction BeginTransaction()
        {
            return new BackStackRecord(this);
        }

        public IBackStackEntry GetBackStackEntryAt(int index)
        {
            return _backStack[index];
        }

        public Fragment FindFragmentById(int id)
        {
            for (int i = _added.Count - 1; i >= 0; i--)
            {
                if (_added[i].Id == id)
                {
                    return _added[i];
                }
            }
            return FindInBackStack(f => f.Id == id);
        }

        public Fragment FindFragmentByTag(string tag)
        {
            if (tag == null)
            {
                return null;
            }
            for (int i = _added.Count - 1; i >= 0; i--)
            {
                if (_added[i].Tag == tag)
                {
                    return _added[i];
                }
            }
            return FindInBackStack(f => f.Tag == tag);
        }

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

        public void PopBackStack()
        {
            Enqueue(() => PopBackStackState(null, -1, 0));
        }

        public void PopBackStack(string name, int flags)
        {
            Enqueue(() => PopBackStackState(name, -1, flags));
        }

        public void PopBackStack(int id, int flags)
        {
            Enqueue(() => PopBackStackState(null, id, flags));
        }

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            return PopBackStackState(null, -1, 0);
        }

        public bool PopBackStackImmediate(string name, int flags)
        {
            ExecutePendingTransactions();
            return PopBackStackState(name, -1, flags);
        }

        public bool PopBackStackImmediate(int id, int flags)
        {
            ExecutePendingTransactions();
            return PopBackStackState(null, id, flags);
        }

        public void AddOnBackStackChangedListener(IOnBackStackChangedListener listener)
        {
            _backStackListeners.Add(listener);
        }

        public void RemoveOnBackStackChangedListener(IOnBackStackChangedListener listener)
        {
            _backStackListeners.Remove(listener);
        }

        public void RegisterFragmentLifecycleCallbacks(FragmentLifecycleCallbacks cb, bool recursive)
        {
            _lifecycleCallbacks.Add(new KeyValuePair<FragmentLifecycleCallbacks, bool>(cb, recursive));
        }

        public void UnregisterFragmentLifecycleCallbacks(FragmentLifecycleCallbacks cb)
        {
            _lifecycleCallbacks.RemoveAll(pair => pair.Key == cb);
        }

        internal int AllocateBackStackId()
        {
            return _nextBackStackId++;
        }

        internal void Enqueue(BackStackRecord record)
        {
            _pending.Add(record);
            SchedulePending();
        }

        private void Enqueue(Action action)
        {
            _pending.Add(new BackStackRecord(this, action));
            SchedulePending();
        }

        private void SchedulePending()
        {
            if (_executePosted)
            {
                return;
            }
            _executePosted = true;
            AndroidHost.Post(() =>
            {
                _executePosted = false;
                if (_hostState >= 0)
                {
                    ExecutePendingTransactions();
                }
            });
        }

        internal void ExecuteNow(BackStackRecord record)
        {
            _pending.Remove(record);
            Execute(record);
        }

        private void Execute(BackStackRecord record)
        {
            if (record.Action != null)
            {
                record.Action();
                return;
            }
            var transitions = new List<KeyValuePair<ViewGroup, Java.Lang.Object>>();
            if (record.AddedToBackStack)
            {
                if (record.BackStackId < 0)
                {
                    record.BackStackId = AllocateBackStackId();
                }
                foreach (var op in record.Ops)
                {
                    op.Fragment._backStackNesting++;
                }
            }
            foreach (var op in record.Ops)
            {
                RunOp(op, record.AddedToBackStack, transitions);
            }
            if (record.AddedToBackStack)
            {
                _backStack.Add(record);
            }
            StartTransitions(transitions);
            if (record.AddedToBackStack)
            {
                ReportBackStackChanged();
            }
        }

        private void RunOp(Op op, bool toBackStack, List<KeyValuePair<ViewGroup, Java.Lang.Object>> transitions)
        {
            var fragment = op.Fragment;
            switch (op.Command)
            {
                case OpCommand.Add:
                    AddFragment(fragment, op.ContainerId, op.Tag, transitions, false);
                    break;
                case OpCommand.Replace:
                    op.Removed.Clear();
                    foreach (var old in _added.Where(f => f.Id == op.ContainerId && op.ContainerId != 0 && f != fragment).ToList())
                    {
                        op.Removed.Add(old);
                        if (toBackStack)
                        {
                            old._backStackNesting++;
                        }
                        RemoveFragment(old, toBackStack, transitions, false);
                    }
                    AddFragment(fragment, op.ContainerId, op.Tag, transitions, false);
                    break;
                case OpCommand.Remove:
                    RemoveFragment(fragment, toBackStack, transitions, false);
                    break;
                case OpCommand.Show:
                    SetHidden(fragment, false);
                    break;
                case OpCommand.Hide:
                    SetHidden(fragment, true);
                    break;
                case OpCommand.Detach:
                    RemoveFragment(fragment, true, transitions, false);
                    break;
                case OpCommand.Attach:
                    AddFragment(fragment, fragment._containerId, fragment.Tag, transitions, false);
                    break;
            }
        }

        private void UndoOp(Op op, List<KeyValuePair<ViewGroup, Java.Lang.Object>> transitions)
        {
            var fragment = op.Fragment;
            switch (op.Command)
            {
                case OpCommand.Add:
                case OpCommand.Attach:
                    RemoveFragment(fragment, false, transitions, true);
                    break;
                case OpCommand.Replace:
                    RemoveFragment(fragment, false, transitions, true);
                    foreach (var old in op.Removed)
                    {
                        old._backStackNesting--;
                        AddFragment(old, old._containerId, old.Tag, transitions, true);
                    }
                    break;
                case OpCommand.Remove:
                case OpCommand.Detach:
                    AddFragment(fragment, fragment._containerId, fragment.Tag, transitions, true);
                    break;
                case OpCommand.Show:
                    SetHidden(fragment, true);
                    break;
                case OpCommand.Hide:
                    SetHidden(fragment, false);
                    break;
            }
        }

        private bool PopBackStackState(string name, int id, int flags)
        {
            if (_backStack.Count == 0)
            {
                return false;
            }
            int index;
            if (name == null && id < 0)
            {
                index = (flags & PopBackStackInclusive) != 0 ? 0 : _backStack.Count - 1;
            }
            else
            {
                index = _backStack.Count - 1;
                while (index >= 0 && !((name != null && _backStack[index].Name == name) || (id >= 0 && _backStack[index].BackStackId == id)))
                {
                    index--;
                }
                if (index < 0)
                {
                    return false;
                }
                if ((flags & PopBackStackInclusive) != 0)
                {
                    while (index > 0 && ((name != null && _backStack[index - 1].Name == name) || (id >= 0 && _backStack[index - 1].BackStackId == id)))
                    {
                        index--;
                    }
                }
                else
                {
                    index++;
                }
            }
            if (index >= _backStack.Count)
            {
                return false;
            }
            var transitions = new List<KeyValuePair<ViewGroup, Java.Lang.Object>>();
            while (_backStack.Count > index)
            {
                var record = _backStack[_backStack.Count - 1];
                _backStack.RemoveAt(_backStack.Count - 1);
                foreach (var op in record.Ops)
                {
                    op.Fragment._backStackNesting--;
                }
                for (int j = record.Ops.Count - 1; j >= 0; j--)
                {
                    UndoOp(record.Ops[j], transitions);
                }
            }
            StartTransitions(transitions);
            ReportBackStackChanged();
            return true;
        }

        private void ReportBackStackChanged()
        {
            foreach (var listener in _backStackListeners.ToList())
            {
                listener.OnBackStackChanged();
            }
            BackStackChanged?.Invoke(this, EventArgs.Empty);
        }

        private void AddFragment(Fragment fragment, int containerId, string tag, List<KeyValuePair<ViewGroup, Java.Lang.Object>> transitions, bool isPop)
        {
            if (fragment._manager != null && fragment._manager != this)
            {
                throw new Java.Lang.IllegalStateException("Fragment already added to another FragmentManager: " + fragment);
            }
            if (_added.Contains(fragment))
            {
                return;
            }
            fragment._manager = this;
            if (tag != null)
            {
                fragment.Tag = tag;
            }
            fragment._containerId = containerId;
            fragment.Id = containerId;
            fragment._added = true;
            fragment._removing = false;
            fragment._inBackStackLimbo = false;
            _added.Add(fragment);
            fragment._pendingEnter = true;
            fragment._pendingEnterTransition = isPop ? (fragment.ReenterTransition ?? fragment.ExitTransition) : fragment.EnterTransition;
            if (fragment.View != null)
            {
                RunPendingEnter(fragment, transitions);
            }
            MoveToState(fragment, _hostState);
        }

        /// <summary>Once an added fragment's view is in its container, its enter animation and transition run (and end at once).</summary>
        private static void RunPendingEnter(Fragment fragment, List<KeyValuePair<ViewGroup, Java.Lang.Object>> transitions)
        {
            if (!fragment._pendingEnter)
            {
                return;
            }
            fragment._pendingEnter = false;
            var transition = fragment._pendingEnterTransition;
            fragment._pendingEnterTransition = null;
            if (fragment.View == null || fragment._container == null)
            {
                return;
            }
            if (transition != null)
            {
                if (transitions != null)
                {
                    transitions.Add(new KeyValuePair<ViewGroup, Java.Lang.Object>(fragment._container, transition));
                }
                else
                {
                    StartTransitions(new List<KeyValuePair<ViewGroup, Java.Lang.Object>> { new KeyValuePair<ViewGroup, Java.Lang.Object>(fragment._container, transition) });
                }
            }
            StartAnimation(fragment, true);
        }

        private void RemoveFragment(Fragment fragment, bool keepForBackStack, List<KeyValuePair<ViewGroup, Java.Lang.Object>> transitions, bool isPop)
        {
            if (!_added.Remove(fragment))
            {
                return;
            }
            fragment._added = false;
            fragment._removing = true;
            fragment._pendingEnter = false;
            fragment._pendingEnterTransition = null;
            if (fragment.View != null && fragment._container != null)
            {
                var transition = isPop ? (fragment.ReturnTransition ?? fragment.EnterTransition) : fragment.ExitTransition;
                if (transition != null)
                {
                    transitions.Add(new KeyValuePair<ViewGroup, Java.Lang.Object>(fragment._container, transition));
                }
                StartAnimation(fragment, false);
            }
            bool keep = keepForBackStack || fragment._backStackNesting > 0;
            MoveToState(fragment, keep ? Fragment.StateCreated : Fragment.StateInitializing);
            fragment._inBackStackLimbo = keep;
            fragment._removing = false;
        }

        private void SetHidden(Fragment fragment, bool hidden)
        {
            if (fragment._hidden == hidden)
            {
                return;
            }
            fragment._hidden = hidden;
            if (fragment.View != null)
            {
                fragment.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            }
            fragment.OnHiddenChanged(hidden);
            if (fragment.HasOptionsMenu)
            {
                HostActivity?.InvalidateOptionsMenu();
            }
        }

        private static void StartAnimation(Fragment fragment, bool enter)
        {
            var animation = fragment.OnCreateAnimation(0, enter, 0);
            if (animation != null)
            {
                fragment.View.StartAnimation(animation);
            }
        }

        private static void StartTransitions(List<KeyValuePair<ViewGroup, Java.Lang.Object>> transitions)
        {
            foreach (var pair in transitions)
            {
                if (pair.Value is Transition transition)
                {
                    var container = pair.Key;
                    AndroidHost.Post(() => TransitionManager.BeginDelayedTransition(container, transition));
                }
            }
        }

        private Fragment FindInBackStack(Func<Fragment, bool> match)
        {
            for (int i = _backStack.Count - 1; i >= 0; i--)
            {
                foreach (var op in _backStack[i].Ops)
                {
                    if (op.Fragment._manager == this && match(op.Fragment))
                    {
                        return op.Fragment;
                    }
                    var removed = op.Removed.FirstOrDefault(f => f._manager == this && match(f));
                    if (removed != null)
                    {
                        return removed;
                    }
                }
            }
            return null;
        }

        internal Fragment FindFragmentInTree(Fragment fragment)
        {
            foreach (var f in _added)
            {
                if (f == fragment)
                {
                    return f;
                }
                var found = f.FindFragmentByWho(fragment);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal int IndexOfActive(Fragment fragment)
        {
            return _added.IndexOf(fragment);
        }

        /// <summary>Moves the host (activity or parent fragment) to a state, and its fragments with it.</summary>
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
            ExecutePendingSafely();
            MoveHostState(Fragment.StateInitializing);
            foreach (var record in _backStack.ToList())
            {
                foreach (var op in record.Ops)
                {
                    DestroyLimbo(op.Fragment);
                    foreach (var removed in op.Removed)
                    {
                        DestroyLimbo(removed);
                    }
                }
            }
            _hostState = -1;
        }

        private void DestroyLimbo(Fragment fragment)
        {
            if (fragment._manager == this && !fragment._added && fragment._state > Fragment.StateInitializing)
            {
                MoveToState(fragment, Fragment.StateInitializing);
            }
        }

        internal void ExecutePendingSafely()
        {
            ExecutePendingTransactions();
        }

        private void MoveToState(Fragment f, int newState)
        {
            if (!f._added && newState > Fragment.StateCreated)
            {
                newState = Fragment.StateCreated;
            }
            while (f._state < newState)
            {
                switch (f._state)
                {
                    case Fragment.StateInitializing:
                        f._manager = this;
                        DispatchCallbacks(cb => cb.OnFragmentPreAttached(this, f, HostActivity));
                        f.OnAttach((Android.Content.Context)HostActivity);
                        DispatchCallbacks(cb => cb.OnFragmentAttached(this, f, HostActivity));
                        DispatchCallbacks(cb => cb.OnFragmentPreCreated(this, f, null));
                        f.OnCreate(null);
                        f._state = Fragment.StateCreated;
                        f._childManager?.MoveHostState(Fragment.StateCreated);
                        DispatchCallbacks(cb => cb.OnFragmentCreated(this, f, null));
                        break;
                    case Fragment.StateCreated:
                        CreateView(f);
                        f.OnActivityCreated(null);
                        f._state = Fragment.StateActivityCreated;
                        f._childManager?.MoveHostState(Fragment.StateActivityCreated);
                        DispatchCallbacks(cb => cb.OnFragmentActivityCreated(this, f, null));
                        if (f.View != null)
                        {
                            f.OnViewStateRestored(null);
                        }
                        break;
                    case Fragment.StateActivityCreated:
                        f.OnStart();
                        f._state = Fragment.StateStarted;
                        f._childManager?.MoveHostState(Fragment.StateStarted);
                        DispatchCallbacks(cb => cb.OnFragmentStarted(this, f));
                        break;
                    case Fragment.StateStarted:
                        f.OnResume();
                        f._state = Fragment.StateResumed;
                        f._childManager?.MoveHostState(Fragment.StateResumed);
                        DispatchCallbacks(cb => cb.OnFragmentResumed(this, f));
                        break;
                }
            }
            while (f._state > newState)
            {
                switch (f._state)
                {
                    case Fragment.StateResumed:
                        f._childManager?.MoveHostState(Fragment.StateStarted);
                        f.OnPause();
                        f._state = Fragment.StateStarted;
                        DispatchCallbacks(cb => cb.OnFragmentPaused(this, f));
                        break;
                    case Fragment.StateStarted:
                        f._childManager?.MoveHostState(Fragment.StateActivityCreated);
                        f.OnStop();
                        f._state = Fragment.StateActivityCreated;
                        DispatchCallbacks(cb => cb.OnFragmentStopped(this, f));
                        break;
                    case Fragment.StateActivityCreated:
                        f._childManager?.MoveHostState(Fragment.StateCreated);
                        f.OnDestroyView();
                        DispatchCallbacks(cb => cb.OnFragmentViewDestroyed(this, f));
                        if (f.View != null && f.View.Parent is ViewGroup parent)
                        {
                            parent.RemoveView(f.View);
                        }
                        f.View = null;
                        f._container = null;
                        f._state = Fragment.StateCreated;
                        break;
                    case Fragment.StateCreated:
                        if (f._childManager != null)
                        {
                            f._childManager.DispatchDestroy();
                            f._childManager = null;
                        }
                        f.OnDestroy();
                        DispatchCallbacks(cb => cb.OnFragmentDestroyed(this, f));
                        f.OnDetach();
                        f._state = Fragment.StateInitializing;
                        DispatchCallbacks(cb => cb.OnFragmentDetached(this, f));
                        if (!f._added)
                        {
                            f._manager = null;
                        }
                        break;
                }
            }
        }

        private void CreateView(Fragment f)
        {
            ViewGroup container = null;
            if (f._containerId != 0)
            {
                container = FindContainer(f._containerId);
                if (container == null)
                {
                    Console.Error.WriteLine("FragmentManager: no view found for id 0x" + f._containerId.ToString("x") + " (" + AndroidHost.GetResourceName(f._containerId) + ") for fragment " + f);
                }
            }
            f._container = container;
            var inflater = f.OnGetLayoutInflater(null);
            var view = f.OnCreateView(inflater, container, null);
            f.View = view;
            if (view != null)
            {
                if (container != null)
                {
                    if (view.Parent is ViewGroup oldParent)
                    {
                        oldParent.RemoveView(view);
                    }
                    container.AddView(view);
                }
                if (f._hidden)
                {
                    view.Visibility = ViewStates.Gone;
                }
                f.OnViewCreated(view, null);
                DispatchCallbacks(cb => cb.OnFragmentViewCreated(this, f, view, null));
                RunPendingEnter(f, null);
            }
        }

        private ViewGroup FindContainer(int id)
        {
            if (_parent != null)
            {
                return _parent.View?.FindViewById(id) as ViewGroup;
            }
            return _activity?.FindViewById(id) as ViewGroup;
        }

        private void DispatchCallbacks(Action<FragmentLifecycleCallbacks> call)
        {
            DispatchCallbacks(call, false);
        }

        private void DispatchCallbacks(Action<FragmentLifecycleCallbacks> call, bool onlyRecursive)
        {
            var parentManager = _parent?._manager;
            if (parentManager != null)
            {
                parentManager.DispatchCallbacks(call, true);
            }
            foreach (var pair in _lifecycleCallbacks.ToList())
            {
                if (!onlyRecursive || pair.Value)
                {
                    call(pair.Key);
                }
            }
        }

        internal bool DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            bool show = false;
            foreach (var f in _added.ToList())
            {
                show |= f.DispatchCreateOptionsMenu(menu, inflater);
            }
            return show;
        }

        internal void DispatchPrepareOptionsMenu(IMenu menu)
        {
            foreach (var f in _added.ToList())
            {
                f.DispatchPrepareOptionsMenu(menu);
            }
        }

        internal bool DispatchOptionsItemSelected(IMenuItem item)
        {
            foreach (var f in _added.ToList())
            {
                if (f.DispatchOptionsItemSelected(item))
                {
                    return true;
                }
            }
            return false;
        }

        public interface IBackStackEntry : IJavaObject
        {
            int Id { get; }

            string Name { get; }
        }

        public interface IOnBackStackChangedListener : IJavaObject
        {
            void OnBackStackChanged();
        }

        /// <summary>Receives the lifecycle steps of the fragments of a manager (and of its children when registered recursively).</summary>
        public abstract class FragmentLifecycleCallbacks : Java.Lang.Object
        {
            public virtual void OnFragmentPreAttached(FragmentManager fm, Fragment f, Android.Content.Context context) { }
            public virtual void OnFragmentAttached(FragmentManager fm, Fragment f, Android.Content.Context context) { }
            public virtual void OnFragmentPreCreated(FragmentManager fm, Fragment f, Bundle savedInstanceState) { }
            public virtual void OnFragmentCreated(FragmentManager fm, Fragment f, Bundle savedInstanceState) { }
            public virtual void OnFragmentActivityCreated(FragmentManager fm, Fragment f, Bundle savedInstanceState) { }
            public virtual void OnFragmentViewCreated(FragmentManager fm, Fragment f, View v, Bundle savedInstanceState) { }
            public virtual void OnFragmentStarted(FragmentManager fm, Fragment f) { }
            public virtual void OnFragmentResumed(FragmentManager fm, Fragment f) { }
            public virtual void OnFragmentPaused(FragmentManager fm, Fragment f) { }
            public virtual void OnFragmentStopped(FragmentManager fm, Fragment f) { }
            public virtual void OnFragmentSaveInstanceState(FragmentManager fm, Fragment f, Bundle outState) { }
            public virtual void OnFragmentViewDestroyed(FragmentManager fm, Fragment f) { }
            public virtual void OnFragmentDestroyed(FragmentManager fm, Fragment f) { }
            public virtual void OnFragmentDetached(FragmentManager fm, Fragment f) { }
        }

        internal enum OpCommand
        {
            Add,
            Replace,
            Remove,
            Show,
            Hide,
            Attach,
            Detach,
        }

        internal sealed class Op
        {
            public OpCommand Command;
            public Fragment Fragment;
            public int ContainerId;
            public string Tag;
            public readonly List<Fragment> Removed = new List<Fragment>();
        }
    }

    /// <summary>A batch of fragment operations, run on commit.</summary>
    public abstract class FragmentTransaction : Java.Lang.Object
    {
        public const int TransitNone = 0;
        public const int TransitFragmentOpen = 4097;
        public const int TransitFragmentClose = 8194;
        public const int TransitFragmentFade = 4099;

        public abstract FragmentTransaction Add(Fragment fragment, string tag);
        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment);
        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment, string tag);
        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment);
        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag);
        public abstract FragmentTransaction Remove(Fragment fragment);
        public abstract FragmentTransaction Show(Fragment fragment);
        public abstract FragmentTransaction Hide(Fragment fragment);
        public abstract FragmentTransaction Attach(Fragment fragment);
        public abstract FragmentTransaction Detach(Fragment fragment);
        public abstract FragmentTransaction AddToBackStack(string name);
        public abstract FragmentTransaction DisallowAddToBackStack();
        public abstract FragmentTransaction SetCustomAnimations(int enter, int exit);
        public abstract FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit);
        public abstract FragmentTransaction SetTransition(int transit);
        public abstract FragmentTransaction SetTransitionStyle(int styleRes);
        public abstract FragmentTransaction AddSharedElement(View sharedElement, string name);
        public abstract FragmentTransaction SetReorderingAllowed(bool reorderingAllowed);
        public abstract bool IsEmpty { get; }
        public abstract int Commit();
        public abstract int CommitAllowingStateLoss();
        public abstract void CommitNow();
        public abstract void CommitNowAllowingStateLoss();
    }

    internal sealed class BackStackRecord : FragmentTransaction, FragmentManager.IBackStackEntry
    {
        private readonly FragmentManager _manager;
        private bool _committed;

        public BackStackRecord(FragmentManager manager)
        {
            _manager = manager;
        }

        public BackStackRecord(FragmentManager manager, Action action)
        {
            _manager = manager;
            Action = action;
        }

        public readonly List<FragmentManager.Op> Ops = new List<FragmentManager.Op>();

        public Action Action { get; }

        public bool AddedToBackStack { get; private set; }

        public int BackStackId { get; set; } = -1;

        public int Id => BackStackId;

        public string Name { get; private set; }

        public override bool IsEmpty => Ops.Count == 0;

        private FragmentTransaction AddOp(FragmentManager.OpCommand command, Fragment fragment, int containerId = 0, string tag = null)
        {
            if (fragment == null)
            {
                throw new ArgumentNullException(nameof(fragment));
            }
            Ops.Add(new FragmentManager.Op { Command = command, Fragment = fragment, ContainerId = containerId, Tag = tag });
            return this;
        }

        public override FragmentTransaction Add(Fragment fragment, string tag) => AddOp(FragmentManager.OpCommand.Add, fragment, 0, tag);
        public override FragmentTransaction Add(int containerViewId, Fragment fragment) => AddOp(FragmentManager.OpCommand.Add, fragment, containerViewId);
        public override FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => AddOp(FragmentManager.OpCommand.Add, fragment, containerViewId, tag);
        public override FragmentTransaction Replace(int containerViewId, Fragment fragment) => AddOp(FragmentManager.OpCommand.Replace, fragment, containerViewId);
        public override FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => AddOp(FragmentManager.OpCommand.Replace, fragment, containerViewId, tag);
        public override FragmentTransaction Remove(Fragment fragment) => AddOp(FragmentManager.OpCommand.Remove, fragment);
        public override FragmentTransaction Show(Fragment fragment) => AddOp(FragmentManager.OpCommand.Show, fragment);
        public override FragmentTransaction Hide(Fragment fragment) => AddOp(FragmentManager.OpCommand.Hide, fragment);
        public override FragmentTransaction Attach(Fragment fragment) => AddOp(FragmentManager.OpCommand.Attach, fragment);
        public override FragmentTransaction Detach(Fragment fragment) => AddOp(FragmentManager.OpCommand.Detach, fragment);

        public override FragmentTransaction AddToBackStack(string name)
        {
            AddedToBackStack = true;
            Name = name;
            return this;
        }

        public override FragmentTransaction DisallowAddToBackStack() => this;
        public override FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public override FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
        public override FragmentTransaction SetTransition(int transit) => this;
        public override FragmentTransaction SetTransitionStyle(int styleRes) => this;
        public override FragmentTransaction AddSharedElement(View sharedElement, string name) => this;
        public override FragmentTransaction SetReorderingAllowed(bool reorderingAllowed) => this;

        public override int Commit()
        {
            MarkCommitted();
            if (AddedToBackStack)
            {
                BackStackId = _manager.AllocateBackStackId();
            }
            _manager.Enqueue(this);
            return BackStackId;
        }

        public override int CommitAllowingStateLoss() => Commit();

        public override void CommitNow()
        {
            MarkCommitted();
            _manager.ExecuteNow(this);
        }

        public override void CommitNowAllowingStateLoss() => CommitNow();

        private void MarkCommitted()
        {
            if (_committed)
            {
                throw new Java.Lang.IllegalStateException("commit already called");
            }
            _committed = true;
        }
    }
}
