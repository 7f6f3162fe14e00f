// Stand-in for MvvmCross 5's Messenger plugin (MvvmCross.Plugins.Messenger): a publish/subscribe hub whose subscriptions live while their token is referenced.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }

    public enum MvxReference
    {
        Weak,
        Strong
    }

    /// <summary>
    /// Returned by Subscribe. Holds the delivery action alive; disposing it unsubscribes.
    /// </summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _disposeMe;
        private readonly object[] _dependentObjects;

        public MvxSubscriptionToken(Guid id, Action disposeMe, params object[] dependentObjects)
        {
            Id = id;
            _disposeMe = disposeMe;
            _dependentObjects = dependentObjects;
        }

        public Guid Id { get; }

        public void Dispose()
        {
            _disposeMe();
        }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage;

        bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage;

        int CountSubscriptionsFor<TMessage>() where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;

        void Publish(MvxMessage message);

        void Publish(MvxMessage message, Type messageType);
    }

    /// <summary>
    /// Delivers a published message to the subscribers of its exact type: Subscribe on the publisher's thread,
    /// SubscribeOnMainThread through the main-thread dispatcher, SubscribeOnThreadPoolThread on the pool. A weak
    /// subscription ends when its token is collected.
    /// </summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private enum Delivery
        {
            Publisher,
            MainThread,
            ThreadPool
        }

        private sealed class Subscription
        {
            private readonly WeakReference _weakAction;
            private readonly Delegate _strongAction;

            public Subscription(Guid id, Delegate action, MvxReference reference, Delivery delivery, string tag)
            {
                Id = id;
                Delivery = delivery;
                Tag = tag;
                if (reference == MvxReference.Strong)
                {
                    _strongAction = action;
                }
                else
                {
                    _weakAction = new WeakReference(action);
                }
            }

            public Guid Id { get; }

            public Delivery Delivery { get; }

            public string Tag { get; }

            public Delegate Action => _strongAction ?? (Delegate)_weakAction.Target;
        }

        private readonly object _lock = new object();
        private readonly Dictionary<Type, Dictionary<Guid, Subscription>> _subscriptions = new Dictionary<Type, Dictionary<Guid, Subscription>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
            => Add(deliveryAction, reference, Delivery.Publisher, tag);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
            => Add(deliveryAction, reference, Delivery.MainThread, tag);

        public MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
            => Add(deliveryAction, reference, Delivery.ThreadPool, tag);

        public void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage
        {
            if (mvxSubscriptionId == null)
            {
                return;
            }

            Remove(typeof(TMessage), mvxSubscriptionId.Id);
        }

        public bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage => CountSubscriptionsFor<TMessage>() > 0;

        public int CountSubscriptionsFor<TMessage>() where TMessage : MvxMessage => Live(typeof(TMessage)).Count;

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage => Publish(message, message?.GetType() ?? typeof(TMessage));

        public void Publish(MvxMessage message) => Publish(message, message.GetType());

        public void Publish(MvxMessage message, Type messageType)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            foreach (var (subscription, action) in Live(messageType))
            {
                switch (subscription.Delivery)
                {
                    case Delivery.MainThread:
                        MvxMainThreadDispatcher.Current.RequestMainThreadAction(() => action.DynamicInvoke(message));
                        break;
                    case Delivery.ThreadPool:
                        Task.Run(() => action.DynamicInvoke(message));
                        break;
                    default:
                        try
                        {
                            action.DynamicInvoke(message);
                        }
                        catch (System.Reflection.TargetInvocationException ex) when (ex.InnerException != null)
                        {
                            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                        }

                        break;
                }
            }
        }

        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, MvxReference reference, Delivery delivery, string tag)
        {
            if (deliveryAction == null)
            {
                throw new ArgumentNullException(nameof(deliveryAction));
            }

            var id = Guid.NewGuid();
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var byId))
                {
                    _subscriptions[typeof(TMessage)] = byId = new Dictionary<Guid, Subscription>();
                }

                byId[id] = new Subscription(id, deliveryAction, reference, delivery, tag);
            }

            return new MvxSubscriptionToken(id, () => Remove(typeof(TMessage), id), deliveryAction);
        }

        private void Remove(Type messageType, Guid id)
        {
            lock (_lock)
            {
                if (_subscriptions.TryGetValue(messageType, out var byId))
                {
                    byId.Remove(id);
                }
            }
        }

        private List<(Subscription, Delegate)> Live(Type messageType)
        {
            lock (_lock)
            {
                var result = new List<(Subscription, Delegate)>();
                if (!_subscriptions.TryGetValue(messageType, out var byId))
                {
                    return result;
                }

                foreach (var subscription in byId.Values.ToList())
                {
                    var action = subscription.Action;
                    if (action == null)
                    {
                        byId.Remove(subscription.Id);
                    }
                    else
                    {
                        result.Add((subscription, action));
                    }
                }

                return result;
            }
        }
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            if (!Mvx.CanResolve<IMvxMessenger>())
            {
                Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            }
        }
    }
}
