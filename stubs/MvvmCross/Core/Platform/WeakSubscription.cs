// Stand-in for MvvmCross 5's MvvmCross.Platform.WeakSubscription (MvvmCross.Platform): event subscriptions that do not keep the subscriber alive.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;

namespace MvvmCross.Platform.WeakSubscription
{
    /// <summary>
    /// Subscribes to an event through a weak reference to the handler's target; the subscription ends on Dispose or
    /// once the target is collected.
    /// </summary>
    public class MvxWeakEventSubscription<TSource, TArgs> : IDisposable
        where TSource : class
    {
        private readonly WeakReference _targetReference;
        private readonly MethodInfo _method;
        private readonly bool _isStatic;
        private readonly Action<TSource, Delegate> _remove;
        private TSource _source;
        private Delegate _ourHandler;

        public MvxWeakEventSubscription(TSource source, Action<TSource, Delegate> add, Action<TSource, Delegate> remove,
            Delegate targetHandler, Func<Action<object, TArgs>, Delegate> wrap)
        {
            _source = source;
            _remove = remove;
            _method = targetHandler.Method;
            _isStatic = targetHandler.Target == null;
            _targetReference = new WeakReference(targetHandler.Target);
            _ourHandler = wrap(OnSourceEvent);
            add(source, _ourHandler);
        }

        private void OnSourceEvent(object sender, TArgs args)
        {
            var target = _targetReference.Target;
            if (target == null && !_isStatic)
            {
                Dispose();
                return;
            }

            _method.Invoke(target, new object[] { sender, args });
        }

        public void Dispose()
        {
            var source = _source;
            if (source != null && _ourHandler != null)
            {
                _remove(source, _ourHandler);
            }

            _source = null;
            _ourHandler = null;
        }
    }

    public class MvxNotifyPropertyChangedEventSubscription : MvxWeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs>
    {
        public MvxNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler)
            : base(source, (s, d) => s.PropertyChanged += (PropertyChangedEventHandler)d, (s, d) => s.PropertyChanged -= (PropertyChangedEventHandler)d,
                handler, a => new PropertyChangedEventHandler((sender, e) => a(sender, e)))
        {
        }
    }

    public class MvxNotifyCollectionChangedEventSubscription : MvxWeakEventSubscription<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>
    {
        public MvxNotifyCollectionChangedEventSubscription(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> handler)
            : base(source, (s, d) => s.CollectionChanged += (NotifyCollectionChangedEventHandler)d, (s, d) => s.CollectionChanged -= (NotifyCollectionChangedEventHandler)d,
                handler, a => new NotifyCollectionChangedEventHandler((sender, e) => a(sender, e)))
        {
        }
    }

    public static class MvxWeakSubscriptionExtensionMethods
    {
        public static MvxNotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
            => new MvxNotifyPropertyChangedEventSubscription(source, eventHandler);

        public static MvxNotifyCollectionChangedEventSubscription WeakSubscribe(this INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> eventHandler)
            => new MvxNotifyCollectionChangedEventSubscription(source, eventHandler);
    }
}
