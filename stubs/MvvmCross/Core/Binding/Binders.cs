// Stand-in for MvvmCross 5's MvvmCross.Binding.Binders and MvxFullBinding: connecting a source step to a target binding, and binding from text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Parse.Binding;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;

namespace MvvmCross.Binding.Bindings
{
    /// <summary>
    /// One binding: the target binding made by the registry for (target, name) and the source step made from the
    /// description. The mode (the description's, else the target's default) decides which way values flow.
    /// </summary>
    public class MvxFullBinding : MvxBinding, IMvxUpdateableBinding
    {
        private readonly MvxBindingDescription _description;
        private readonly MvxBindingMode _mode;
        private IMvxTargetBinding _targetBinding;
        private IMvxSourceStep _sourceStep;
        private object _dataContext;
        private bool _isUpdatingSource;

        public MvxFullBinding(MvxBindingRequest request)
        {
            _description = request.Description;
            var factory = Mvx.TryResolve<IMvxTargetBindingFactory>(out var registered) ? registered : new MvxTargetBindingFactoryRegistry();
            _targetBinding = factory.CreateBinding(request.Target, _description.TargetName);
            _mode = _description.Mode != MvxBindingMode.Default
                ? _description.Mode
                : _targetBinding?.DefaultMode ?? MvxBindingMode.OneWay;
            if (_mode == MvxBindingMode.Default)
            {
                _mode = MvxBindingMode.OneWay;
            }

            if (_targetBinding != null && (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource))
            {
                _targetBinding.SubscribeToEvents();
                _targetBinding.ValueChanged += OnTargetValueChanged;
            }

            var stepFactory = Mvx.TryResolve<IMvxSourceStepFactory>(out var registeredSteps) ? registeredSteps : new MvxSourceStepFactory();
            _sourceStep = stepFactory.Create(_description.Source ?? new MvxPathSourceStepDescription());
            _sourceStep.TargetType = _targetBinding?.TargetType ?? typeof(object);
            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWay)
            {
                _sourceStep.Changed += OnSourceChanged;
            }

            DataContext = request.Source;
        }

        public MvxBindingDescription Description => _description;

        public IMvxTargetBinding TargetBinding => _targetBinding;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                if (_sourceStep == null)
                {
                    return;
                }

                _sourceStep.DataContext = value;
                if (_mode != MvxBindingMode.OneWayToSource)
                {
                    UpdateTargetFromSource();
                }
            }
        }

        private void OnSourceChanged(object sender, EventArgs e)
        {
            if (_isUpdatingSource)
            {
                return;
            }

            UpdateTargetFromSource();
        }

        private void UpdateTargetFromSource()
        {
            var targetBinding = _targetBinding;
            var step = _sourceStep;
            if (targetBinding == null || step == null)
            {
                return;
            }

            MvxMainThreadDispatcher.Current.RequestMainThreadAction(() =>
            {
                if (_targetBinding == null)
                {
                    return;
                }

                try
                {
                    var value = step.GetValue();
                    if (value == MvxBindingConstant.DoNothing)
                    {
                        return;
                    }

                    if (_description.HasCommandParameter && value is ICommand command)
                    {
                        value = new MvxWrappingCommand(command, _description.CommandParameter);
                    }

                    targetBinding.SetValue(value);
                }
                catch (Exception ex)
                {
                    Mvx.Warning("Binding {0} on {1} failed: {2}", _description, targetBinding.GetType().Name, ex);
                }
            });
        }

        private void OnTargetValueChanged(object sender, MvxTargetChangedEventArgs e)
        {
            var step = _sourceStep;
            if (step == null)
            {
                return;
            }

            _isUpdatingSource = true;
            try
            {
                step.SetValue(e.Value);
            }
            catch (Exception ex)
            {
                Mvx.Warning("Updating source of {0} failed: {1}", _description, ex.Message);
            }
            finally
            {
                _isUpdatingSource = false;
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (_targetBinding != null)
                {
                    _targetBinding.ValueChanged -= OnTargetValueChanged;
                    _targetBinding.Dispose();
                    _targetBinding = null;
                }

                if (_sourceStep != null)
                {
                    _sourceStep.Changed -= OnSourceChanged;
                    _sourceStep.Dispose();
                    _sourceStep = null;
                }
            }

            base.Dispose(isDisposing);
        }
    }

    /// <summary>
    /// Runs the wrapped command with a fixed parameter (the binding's CommandParameter).
    /// </summary>
    public class MvxWrappingCommand : ICommand
    {
        private readonly ICommand _wrapped;
        private readonly object _commandParameterOverride;

        public MvxWrappingCommand(ICommand wrapped, object commandParameterOverride)
        {
            _wrapped = wrapped;
            _commandParameterOverride = commandParameterOverride;
        }

        public event EventHandler CanExecuteChanged
        {
            add => _wrapped.CanExecuteChanged += value;
            remove => _wrapped.CanExecuteChanged -= value;
        }

        public bool CanExecute(object parameter) => _wrapped.CanExecute(_commandParameterOverride);

        public void Execute(object parameter) => _wrapped.Execute(_commandParameterOverride);
    }
}

namespace MvvmCross.Binding.Binders
{
    public interface IMvxBinder
    {
        IEnumerable<IMvxUpdateableBinding> Bind(object source, object target, string bindingText);

        IEnumerable<IMvxUpdateableBinding> LanguageBind(object source, object target, string bindingText);

        IEnumerable<IMvxUpdateableBinding> Bind(object source, object target, IEnumerable<MvxBindingDescription> bindingDescriptions);

        IMvxUpdateableBinding BindSingle(MvxBindingRequest bindingRequest);
    }

    public class MvxFromTextBinder : IMvxBinder
    {
        private IMvxBindingDescriptionParser Parser
            => Mvx.TryResolve<IMvxBindingDescriptionParser>(out var parser) ? parser : new MvxBindingDescriptionParser();

        public IEnumerable<IMvxUpdateableBinding> Bind(object source, object target, string bindingText)
            => Bind(source, target, Parser.Parse(bindingText));

        public IEnumerable<IMvxUpdateableBinding> LanguageBind(object source, object target, string bindingText)
            => Bind(source, target, Parser.LanguageParse(bindingText));

        public IEnumerable<IMvxUpdateableBinding> Bind(object source, object target, IEnumerable<MvxBindingDescription> bindingDescriptions)
        {
            if (bindingDescriptions == null)
            {
                return Enumerable.Empty<IMvxUpdateableBinding>();
            }

            return bindingDescriptions.Select(d => BindSingle(new MvxBindingRequest(source, target, d))).Where(b => b != null).ToList();
        }

        public IMvxUpdateableBinding BindSingle(MvxBindingRequest bindingRequest)
        {
            try
            {
                return new MvxFullBinding(bindingRequest);
            }
            catch (Exception ex)
            {
                Mvx.Warning("Binding {0} could not be created: {1}", bindingRequest.Description, ex);
                return null;
            }
        }
    }
}
