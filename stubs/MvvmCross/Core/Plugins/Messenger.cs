// Stand-in for MvvmCross 5's Messenger plugin (MvvmCross.Plugins.Messenger): a publish/subscribe hub; a weak subscription lives while its token is referenced.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender) => Sender = sender ?? throw new ArgumentNullException(nameof(sender));

        public object Sender { get; }
    }

    public enum MvxReference
    {
        Weak,
        Strong
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _dispose;

        public MvxSubscriptionToken(Guid id, Action dispose, object keepAlive)
        {
            Id = id;
            _dispose = dispose;
            KeepAlive = keepAlive;
        }

        public Guid Id { get; }

        private object KeepAlive { get; }

        public void Dispose() => _dispose();
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;

        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;

        void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    // Delivers to the subscribers of the message's exact type: Subscribe on the publisher's thread, SubscribeOnMainThread through the dispatcher.
    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly Dictionary<Guid, (Type Type, object Action, bool MainThread)> _subscriptions = new Dictionary<Guid, (Type, object, bool)>();

        /// <summary>
        /// This stub ignores the tag argument; MvvmCross stores it with the subscription.
        /// </summary>
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
            => Add(deliveryAction, reference, false);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
            => Add(deliveryAction, reference, true);

        public void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage => Remove(token?.Id ?? Guid.Empty);

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<(Delegate Action, bool MainThread)> live;
            lock (_subscriptions)
            {
                foreach (var dead in _subscriptions.Where(s => s.Value.Action is WeakReference w && !w.IsAlive).Select(s => s.Key).ToList())
                {
                    _subscriptions.Remove(dead);
                }

                live = _subscriptions.Values.Where(s => s.Type == message.GetType())
                    .Select(s => ((Delegate)(s.Action is WeakReference w ? w.Target : s.Action), s.MainThread)).Where(s => s.Item1 != null).ToList();
            }

            foreach (var (action, mainThread) in live)
            {
                if (mainThread)
                {
                    MvxMainThreadDispatcher.Current.RequestMainThreadAction(() => action.DynamicInvoke(message));
                }
                else
                {
                    try
                    {
                        action.DynamicInvoke(message);
                    }
                    catch (System.Reflection.TargetInvocationException ex) when (ex.InnerException != null)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    }
                }
            }
        }

        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> action, MvxReference reference, bool mainThread)
        {
            var id = Guid.NewGuid();
            lock (_subscriptions)
            {
                _subscriptions[id] = (typeof(TMessage), reference == MvxReference.Strong ? action : new WeakReference(action), mainThread);
            }

            return new MvxSubscriptionToken(id, () => Remove(id), action);
        }

        private void Remove(Guid id)
        {
            lock (_subscriptions)
            {
                _subscriptions.Remove(id);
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
