// Stand-in for MvvmCross 5's MvvmCross.Platform.WeakSubscription: PropertyChanged/CollectionChanged subscriptions that do not keep the subscriber alive.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;

namespace MvvmCross.Platform.WeakSubscription
{
    public sealed class MvxWeakEventSubscription : IDisposable
    {
        private readonly WeakReference _target;
        private readonly MethodInfo _method;
        private Action _unsubscribe;

        private MvxWeakEventSubscription(Delegate handler)
        {
            _target = new WeakReference(handler.Target);
            _method = handler.Method;
        }

        private void OnEvent(object sender, object args)
        {
            var target = _target.Target;
            if (target == null)
            {
                Dispose();
            }
            else
            {
                _method.Invoke(target, new[] { sender, args });
            }
        }

        public void Dispose()
        {
            _unsubscribe?.Invoke();
            _unsubscribe = null;
        }

        public static MvxWeakEventSubscription WeakSubscribe(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler)
        {
            var subscription = new MvxWeakEventSubscription(handler);
            PropertyChangedEventHandler ours = subscription.OnEvent;
            source.PropertyChanged += ours;
            // This closure holds the source strongly until Dispose. MvvmCross's weak subscriptions
            // keep only a weak reference to the source.
            subscription._unsubscribe = () => source.PropertyChanged -= ours;
            return subscription;
        }

        public static MvxWeakEventSubscription WeakSubscribe(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> handler)
        {
            var subscription = new MvxWeakEventSubscription(handler);
            NotifyCollectionChangedEventHandler ours = subscription.OnEvent;
            source.CollectionChanged += ours;
            subscription._unsubscribe = () => source.CollectionChanged -= ours;
            return subscription;
        }
    }
}
