// Stand-in for MvvmCross 5's MvvmCross.Binding.Bindings.Target: target binding bases and the reflection-based property and event target bindings.
using System;
using System.Reflection;
using System.Windows.Input;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Platform;

namespace MvvmCross.Binding.Bindings
{
    public interface IMvxBinding : IDisposable
    {
    }

    public abstract class MvxBinding : IMvxBinding
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public interface IMvxTargetBinding : IMvxBinding
    {
        Type TargetType { get; }

        MvxBindingMode DefaultMode { get; }

        void SetValue(object value);

        void SubscribeToEvents();

        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    public abstract class MvxTargetBinding : MvxBinding, IMvxTargetBinding
    {
        private readonly object _target;

        protected MvxTargetBinding(object target)
        {
            _target = target;
        }

        protected object Target => _target;

        public abstract Type TargetType { get; }

        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        public virtual void SubscribeToEvents()
        {
        }

        public abstract void SetValue(object value);

        protected virtual void FireValueChanged(object newValue)
        {
            ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));
        }
    }

    /// <summary>
    /// Target binding that makes the value fit <see cref="MvxTargetBinding.TargetType"/> before SetValueImpl, and does
    /// not report target changes caused by its own updates.
    /// </summary>
    public abstract class MvxConvertingTargetBinding : MvxTargetBinding
    {
        private bool _isUpdatingTarget;

        protected MvxConvertingTargetBinding(object target)
            : base(target)
        {
        }

        protected bool IsUpdatingTarget => _isUpdatingTarget;

        public override void SetValue(object value)
        {
            var target = Target;
            if (target == null)
            {
                return;
            }

            var safeValue = MakeSafeValue(value);
            if (ShouldSkipSetValueForViewSpecificReasons(target, safeValue))
            {
                return;
            }

            _isUpdatingTarget = true;
            try
            {
                SetValueImpl(target, safeValue);
            }
            finally
            {
                _isUpdatingTarget = false;
            }
        }

        protected virtual bool ShouldSkipSetValueForViewSpecificReasons(object target, object value) => false;

        protected virtual object MakeSafeValue(object value) => TargetType.MakeSafeValue(value);

        protected virtual void SetValueImpl(object target, object value)
        {
        }

        protected override void FireValueChanged(object newValue)
        {
            if (_isUpdatingTarget)
            {
                return;
            }

            base.FireValueChanged(newValue);
        }
    }

    /// <summary>
    /// Binds a public property of the target by reflection. It is two-way when the target has an event named
    /// "&lt;Property&gt;Changed" (or the event given); the new value is read back from the property when it fires.
    /// </summary>
    public class MvxPropertyInfoTargetBinding : MvxConvertingTargetBinding
    {
        private readonly EventInfo _changedEvent;
        private Delegate _changedHandler;

        public MvxPropertyInfoTargetBinding(object target, PropertyInfo targetPropertyInfo)
            : this(target, targetPropertyInfo, null)
        {
        }

        public MvxPropertyInfoTargetBinding(object target, PropertyInfo targetPropertyInfo, string changedEventName)
            : base(target)
        {
            TargetPropertyInfo = targetPropertyInfo;
            var eventName = changedEventName ?? targetPropertyInfo.Name + "Changed";
            _changedEvent = target?.GetType().GetEvent(eventName, BindingFlags.Public | BindingFlags.Instance);
        }

        protected PropertyInfo TargetPropertyInfo { get; }

        public override Type TargetType => TargetPropertyInfo.PropertyType;

        public override MvxBindingMode DefaultMode => _changedEvent != null && TargetPropertyInfo.CanRead ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            if (TargetPropertyInfo.CanWrite)
            {
                TargetPropertyInfo.SetValue(target, value);
            }
        }

        public override void SubscribeToEvents()
        {
            if (_changedEvent == null || _changedHandler != null || Target == null)
            {
                return;
            }

            _changedHandler = MvxEventDelegateFactory.Create(_changedEvent.EventHandlerType, this, nameof(OnTargetChanged));
            if (_changedHandler != null)
            {
                _changedEvent.AddEventHandler(Target, _changedHandler);
            }
        }

        private void OnTargetChanged(object sender, EventArgs args)
        {
            if (Target != null && TargetPropertyInfo.CanRead)
            {
                FireValueChanged(TargetPropertyInfo.GetValue(Target));
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _changedHandler != null && Target != null)
            {
                _changedEvent.RemoveEventHandler(Target, _changedHandler);
                _changedHandler = null;
            }

            base.Dispose(isDisposing);
        }
    }

    public class MvxPropertyInfoTargetBinding<T> : MvxPropertyInfoTargetBinding
        where T : class
    {
        public MvxPropertyInfoTargetBinding(object target, PropertyInfo targetPropertyInfo)
            : base(target, targetPropertyInfo)
        {
        }

        protected T View => Target as T;
    }

    /// <summary>
    /// Binds an ICommand to an event of the target (Click, LongClick, ...): the event executes the command when it can
    /// execute; CanExecute is mirrored to the target's Enabled property when it has one.
    /// </summary>
    public class MvxEventHandlerEventInfoTargetBinding : MvxTargetBinding
    {
        private readonly EventInfo _targetEventInfo;
        private readonly PropertyInfo _enabledProperty;
        private Delegate _eventHandler;
        private ICommand _currentCommand;

        public MvxEventHandlerEventInfoTargetBinding(object target, EventInfo targetEventInfo)
            : base(target)
        {
            _targetEventInfo = targetEventInfo;
            _enabledProperty = target.GetType().GetProperty("Enabled", BindingFlags.Public | BindingFlags.Instance);
            if (_enabledProperty != null && (_enabledProperty.PropertyType != typeof(bool) || !_enabledProperty.CanWrite))
            {
                _enabledProperty = null;
            }

            _eventHandler = MvxEventDelegateFactory.Create(targetEventInfo.EventHandlerType, this, nameof(OnTargetEvent));
            if (_eventHandler != null)
            {
                targetEventInfo.AddEventHandler(target, _eventHandler);
            }
        }

        public object CommandParameter { get; set; }

        public override Type TargetType => typeof(ICommand);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public override void SetValue(object value)
        {
            if (_currentCommand != null)
            {
                _currentCommand.CanExecuteChanged -= OnCanExecuteChanged;
            }

            _currentCommand = value as ICommand;
            if (_currentCommand != null)
            {
                _currentCommand.CanExecuteChanged += OnCanExecuteChanged;
            }

            RefreshEnabled();
        }

        private void OnTargetEvent(object sender, EventArgs args)
        {
            var command = _currentCommand;
            if (command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
        }

        private void OnCanExecuteChanged(object sender, EventArgs e) => RefreshEnabled();

        private void RefreshEnabled()
        {
            if (_enabledProperty == null || Target == null)
            {
                return;
            }

            var enabled = _currentCommand == null || _currentCommand.CanExecute(CommandParameter);
            try
            {
                _enabledProperty.SetValue(Target, enabled);
            }
            catch (Exception ex)
            {
                Mvx.Warning("Setting Enabled failed: {0}", ex.Message);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (_eventHandler != null && Target != null)
                {
                    _targetEventInfo.RemoveEventHandler(Target, _eventHandler);
                    _eventHandler = null;
                }

                if (_currentCommand != null)
                {
                    _currentCommand.CanExecuteChanged -= OnCanExecuteChanged;
                    _currentCommand = null;
                }
            }

            base.Dispose(isDisposing);
        }
    }

    /// <summary>
    /// Makes a delegate of any event-handler type (sender, args) that calls an instance method taking (object, EventArgs).
    /// </summary>
    public static class MvxEventDelegateFactory
    {
        public static Delegate Create(Type eventHandlerType, object target, string methodName)
        {
            var method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                null, new[] { typeof(object), typeof(EventArgs) }, null);
            if (method == null)
            {
                return null;
            }

            var invoke = eventHandlerType.GetMethod("Invoke");
            var parameters = invoke.GetParameters();
            if (parameters.Length == 2 && !parameters[1].ParameterType.IsValueType && typeof(EventArgs).IsAssignableFrom(parameters[1].ParameterType))
            {
                return Delegate.CreateDelegate(eventHandlerType, target, method, false);
            }

            var lambdaParameters = Array.ConvertAll(parameters, p => System.Linq.Expressions.Expression.Parameter(p.ParameterType, p.Name));
            var body = System.Linq.Expressions.Expression.Call(System.Linq.Expressions.Expression.Constant(target), method,
                System.Linq.Expressions.Expression.Constant(null, typeof(object)), System.Linq.Expressions.Expression.Constant(EventArgs.Empty));
            return System.Linq.Expressions.Expression.Lambda(eventHandlerType, body, lambdaParameters).Compile();
        }
    }
}
