// Stand-in for MvvmCross 5's MvvmCross.Binding.BindingContext: binding contexts holding bindings with a shared DataContext, and their owner extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Bindings;
using MvvmCross.Platform;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxDataConsumer
    {
        object DataContext { get; set; }
    }

    public interface IMvxBindingContext : IMvxDataConsumer
    {
        event EventHandler DataContextChanged;

        void DelayBind(Action action);

        void RegisterBinding(object target, IMvxUpdateableBinding binding);

        void RegisterBindingsWithClearKey(object clearKey, IEnumerable<KeyValuePair<object, IMvxUpdateableBinding>> bindings);

        void RegisterBindingWithClearKey(object clearKey, IMvxUpdateableBinding binding);

        void ClearBindings(object clearKey);

        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    /// <summary>
    /// Holds bindings keyed by a clear key (usually their target); setting DataContext passes it to every binding.
    /// DelayBind runs its action at once when there is a DataContext, else when the first one is set.
    /// </summary>
    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<KeyValuePair<object, IMvxUpdateableBinding>> _bindings = new List<KeyValuePair<object, IMvxUpdateableBinding>>();
        private readonly List<Action> _delayedActions = new List<Action>();
        private object _dataContext;

        public MvxBindingContext()
        {
        }

        public MvxBindingContext(object dataContext)
        {
            _dataContext = dataContext;
        }

        public event EventHandler DataContextChanged;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                if (ReferenceEquals(_dataContext, value))
                {
                    return;
                }

                _dataContext = value;
                OnDataContextChange();
                DataContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public IEnumerable<IMvxUpdateableBinding> Bindings
        {
            get
            {
                lock (_bindings)
                {
                    return _bindings.Select(b => b.Value).ToList();
                }
            }
        }

        protected virtual void OnDataContextChange()
        {
            List<KeyValuePair<object, IMvxUpdateableBinding>> bindings;
            lock (_bindings)
            {
                bindings = _bindings.ToList();
            }

            foreach (var binding in bindings)
            {
                binding.Value.DataContext = _dataContext;
            }

            if (_dataContext != null && _delayedActions.Count > 0)
            {
                var actions = _delayedActions.ToList();
                _delayedActions.Clear();
                foreach (var action in actions)
                {
                    action();
                }
            }
        }

        public virtual void DelayBind(Action action)
        {
            if (_dataContext != null)
            {
                action();
            }
            else
            {
                _delayedActions.Add(action);
            }
        }

        public virtual void RegisterBinding(object target, IMvxUpdateableBinding binding) => RegisterBindingWithClearKey(target, binding);

        public virtual void RegisterBindingsWithClearKey(object clearKey, IEnumerable<KeyValuePair<object, IMvxUpdateableBinding>> bindings)
        {
            foreach (var binding in bindings)
            {
                RegisterBindingWithClearKey(clearKey, binding.Value);
            }
        }

        public virtual void RegisterBindingWithClearKey(object clearKey, IMvxUpdateableBinding binding)
        {
            if (binding == null)
            {
                return;
            }

            lock (_bindings)
            {
                _bindings.Add(new KeyValuePair<object, IMvxUpdateableBinding>(clearKey, binding));
            }
        }

        public virtual void ClearBindings(object clearKey)
        {
            List<IMvxUpdateableBinding> toClear;
            lock (_bindings)
            {
                toClear = _bindings.Where(b => Equals(b.Key, clearKey)).Select(b => b.Value).ToList();
                _bindings.RemoveAll(b => Equals(b.Key, clearKey));
            }

            foreach (var binding in toClear)
            {
                binding.Dispose();
            }
        }

        public virtual void ClearAllBindings()
        {
            List<IMvxUpdateableBinding> toClear;
            lock (_bindings)
            {
                toClear = _bindings.Select(b => b.Value).ToList();
                _bindings.Clear();
            }

            foreach (var binding in toClear)
            {
                binding.Dispose();
            }

            _delayedActions.Clear();
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget self)
            where TOwningTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(self);

        public static MvxFluentBindingDescription<TTarget> CreateBinding<TTarget>(this TTarget self)
            where TTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescription<TTarget>(self, self);

        public static MvxFluentBindingDescription<TTarget> CreateBinding<TTarget>(this IMvxBindingContextOwner self, TTarget target)
            where TTarget : class
            => new MvxFluentBindingDescription<TTarget>(self, target);

        public static void DelayBind(this IMvxBindingContextOwner owner, Action action) => owner.BindingContext.DelayBind(action);

        public static void ClearAllBindings(this IMvxBindingContextOwner owner) => owner.BindingContext?.ClearAllBindings();

        public static void ClearBindings(this IMvxBindingContextOwner owner, object clearKey) => owner.BindingContext?.ClearBindings(clearKey);

        public static void AddBinding(this IMvxBindingContextOwner owner, object target, IMvxUpdateableBinding binding)
            => owner.BindingContext.RegisterBinding(target, binding);

        public static void AddBindings(this IMvxBindingContextOwner owner, object target, IEnumerable<IMvxUpdateableBinding> bindings)
        {
            foreach (var binding in bindings)
            {
                owner.BindingContext.RegisterBinding(target, binding);
            }
        }

        /// <summary>
        /// Binds the target from MvxBind-style text against the owner's DataContext and registers the bindings.
        /// </summary>
        public static void AddBindings(this IMvxBindingContextOwner owner, object target, string bindingText)
        {
            var binder = Mvx.TryResolve<IMvxBinder>(out var registered) ? registered : new MvxFromTextBinder();
            owner.AddBindings(target, binder.Bind(owner.BindingContext.DataContext, target, bindingText));
        }

        public static void AddLangBindings(this IMvxBindingContextOwner owner, object target, string bindingText)
        {
            var binder = Mvx.TryResolve<IMvxBinder>(out var registered) ? registered : new MvxFromTextBinder();
            owner.AddBindings(target, binder.LanguageBind(owner.BindingContext.DataContext, target, bindingText));
        }
    }
}
