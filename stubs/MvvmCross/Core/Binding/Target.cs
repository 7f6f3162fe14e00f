// Stand-in for MvvmCross 5's MvvmCross.Binding.Bindings.Target: target binding bases, and reflection bindings to a property or to an event that runs a command.
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using MvvmCross.Binding.ExtensionMethods;

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value) => Value = value;

        public object Value { get; }
    }

    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetType { get; }

        MvxBindingMode DefaultMode { get; }

        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        void SetValue(object value);

        void SubscribeToEvents();
    }

    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        protected MvxTargetBinding(object target) => Target = target;

        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        public abstract Type TargetType { get; }

        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected object Target { get; }

        public abstract void SetValue(object value);

        public virtual void SubscribeToEvents()
        {
        }

        protected virtual void FireValueChanged(object newValue) => ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool isDisposing)
        {
        }

        // A delegate of any (sender, args) event-handler type that calls handler.
        protected Delegate MakeHandler(Type eventHandlerType, Action handler)
        {
            var parameters = Array.ConvertAll(eventHandlerType.GetMethod("Invoke").GetParameters(), p => Expression.Parameter(p.ParameterType));
            return Expression.Lambda(eventHandlerType, Expression.Invoke(Expression.Constant(handler)), parameters).Compile();
        }
    }

    // Makes the value fit TargetType before SetValueImpl; changes the target reports while being set are not passed on.
    public abstract class MvxConvertingTargetBinding : MvxTargetBinding
    {
        private bool _isUpdatingTarget;

        protected MvxConvertingTargetBinding(object target)
            : base(target)
        {
        }

        public override void SetValue(object value)
        {
            // A null target is skipped silently here, while MvvmCross traces a warning that the
            // weak target is null before skipping the set.
            if (Target == null)
            {
                return;
            }

            _isUpdatingTarget = true;
            try
            {
                SetValueImpl(Target, TargetType.MakeSafeValue(value));
            }
            finally
            {
                _isUpdatingTarget = false;
            }
        }

        /// <summary>
        /// The body is empty here, so a subclass that does not override it sets nothing. In
        /// MvvmCross, SetValueImpl is abstract and each converting binding must supply it.
        /// </summary>
        protected virtual void SetValueImpl(object target, object value)
        {
        }

        protected override void FireValueChanged(object newValue)
        {
            if (!_isUpdatingTarget)
            {
                base.FireValueChanged(newValue);
            }
        }
    }

    // Two-way when the target has an event "<Property>Changed" (or the one named); the value is read back when it fires.
    public class MvxPropertyInfoTargetBinding : MvxConvertingTargetBinding
    {
        private readonly PropertyInfo _property;
        private readonly EventInfo _changed;
        private Delegate _handler;

        public MvxPropertyInfoTargetBinding(object target, PropertyInfo property, string changedEventName = null)
            : base(target)
        {
            _property = property;
            _changed = property.CanRead ? target.GetType().GetEvent(changedEventName ?? property.Name + "Changed") : null;
        }

        public override Type TargetType => _property.PropertyType;

        public override MvxBindingMode DefaultMode => _changed != null ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            if (_property.CanWrite)
            {
                _property.SetValue(target, value);
            }
        }

        public override void SubscribeToEvents()
        {
            if (_changed != null && _handler == null)
            {
                _handler = MakeHandler(_changed.EventHandlerType, () => FireValueChanged(_property.GetValue(Target)));
                _changed.AddEventHandler(Target, _handler);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (_handler != null)
            {
                _changed.RemoveEventHandler(Target, _handler);
                _handler = null;
            }
        }
    }

    // The event runs the bound command when it can execute; CanExecute is mirrored to the target's Enabled property if it has one.
    public class MvxEventInfoTargetBinding : MvxTargetBinding
    {
        private readonly EventInfo _event;
        private readonly PropertyInfo _enabled;
        private readonly Delegate _handler;
        private ICommand _command;

        public MvxEventInfoTargetBinding(object target, EventInfo targetEvent)
            : base(target)
        {
            _event = targetEvent;
            _enabled = target.GetType().GetProperty("Enabled", typeof(bool));
            _handler = MakeHandler(targetEvent.EventHandlerType, () =>
            {
                if (_command?.CanExecute(null) == true)
                {
                    _command.Execute(null);
                }
            });
            targetEvent.AddEventHandler(target, _handler);
        }

        public override Type TargetType => typeof(ICommand);

        public override void SetValue(object value)
        {
            if (_command != null)
            {
                _command.CanExecuteChanged -= OnCanExecuteChanged;
            }

            _command = value as ICommand;
            if (_command != null)
            {
                _command.CanExecuteChanged += OnCanExecuteChanged;
            }

            OnCanExecuteChanged(this, EventArgs.Empty);
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            if (_enabled?.CanWrite == true)
            {
                _enabled.SetValue(Target, _command?.CanExecute(null) ?? true);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            _event.RemoveEventHandler(Target, _handler);
            if (_command != null)
            {
                _command.CanExecuteChanged -= OnCanExecuteChanged;
            }
        }
    }
}
