// Stand-in for MvvmCross 5's MvvmCross.Binding.Droid.Target (MvvmCross.Binding.Droid): the Android target bindings (text, checked, click, visibility).
using System;
using System.Windows.Input;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platform.UI;

namespace MvvmCross.Binding.Droid.Target
{
    /// <summary>
    /// Text, checked, click and visibility target bindings. Each two-way binding subscribes to its
    /// view's change event in SubscribeToEvents and unsubscribes on disposal, as MvvmCross bindings
    /// do. The library's Android target namespace holds many more bindings than these four.
    /// </summary>
    public abstract class MvxAndroidTargetBinding : MvxConvertingTargetBinding
    {
        protected MvxAndroidTargetBinding(object target) : base(target) { }
    }

    public abstract class MvxBaseViewVisibleBinding : MvxAndroidTargetBinding
    {
        protected MvxBaseViewVisibleBinding(object target) : base(target) { }

        protected View View => (View)Target;

        public override Type TargetType => typeof(bool);

        protected override void SetValueImpl(object target, object value) => ((View)target).Visibility = value.ConvertToBoolean() ? ViewStates.Visible : ViewStates.Gone;
    }

    // Visibility: ViewStates, MvxVisibility or a boolean.
    public class MvxViewVisibilityBinding : MvxBaseViewVisibleBinding
    {
        public MvxViewVisibilityBinding(object target) : base(target) { }

        public override Type TargetType => typeof(object);

        protected override void SetValueImpl(object target, object value)
        {
            if (value is ViewStates state)
            {
                ((View)target).Visibility = state;
            }
            else if (value is MvxVisibility visibility)
            {
                ((View)target).Visibility = visibility == MvxVisibility.Visible ? ViewStates.Visible : visibility == MvxVisibility.Hidden ? ViewStates.Invisible : ViewStates.Gone;
            }
            else
            {
                base.SetValueImpl(target, value);
            }
        }
    }

    // Text of a TextView; two-way for edit fields, which report typing through AfterTextChanged.
    public class MvxTextViewTextTargetBinding : MvxAndroidTargetBinding
    {
        private bool _subscribed;

        public MvxTextViewTextTargetBinding(TextView target) : base(target) { }

        protected TextView TextView => (TextView)Target;

        public override Type TargetType => typeof(string);

        public override MvxBindingMode DefaultMode => TextView is EditText ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object toSet)
        {
            var text = toSet?.ToString() ?? string.Empty;
            if ((((TextView)target).Text ?? string.Empty) != text)
            {
                ((TextView)target).Text = text;
            }
        }

        public override void SubscribeToEvents()
        {
            _subscribed = TextView is EditText;
            if (_subscribed)
            {
                TextView.AfterTextChanged += OnAfterTextChanged;
            }
        }

        private void OnAfterTextChanged(object sender, AfterTextChangedEventArgs e) => FireValueChanged(TextView.Text);

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _subscribed && TextView != null)
            {
                TextView.AfterTextChanged -= OnAfterTextChanged;
                _subscribed = false;
            }
            base.Dispose(isDisposing);
        }
    }

    public class MvxCompoundButtonCheckedTargetBinding : MvxAndroidTargetBinding
    {
        private bool _subscribed;

        public MvxCompoundButtonCheckedTargetBinding(CompoundButton target) : base(target) { }

        protected CompoundButton Button => (CompoundButton)Target;

        public override Type TargetType => typeof(bool);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(object target, object value)
        {
            var check = value.ConvertToBoolean();
            if (((CompoundButton)target).Checked != check)
            {
                ((CompoundButton)target).Checked = check;
            }
        }

        public override void SubscribeToEvents()
        {
            Button.CheckedChange += OnCheckedChange;
            _subscribed = true;
        }

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e) => FireValueChanged(Button.Checked);

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _subscribed && Button != null)
            {
                Button.CheckedChange -= OnCheckedChange;
                _subscribed = false;
            }
            base.Dispose(isDisposing);
        }
    }

    // Click to an ICommand; the view is enabled while the command can execute.
    public class MvxViewClickBinding : MvxAndroidTargetBinding
    {
        private ICommand _command;

        public MvxViewClickBinding(View view) : base(view) => view.Click += OnClick;

        protected View View => (View)Target;

        public override Type TargetType => typeof(ICommand);

        private void OnClick(object sender, EventArgs e)
        {
            if (_command != null && _command.CanExecute(null))
            {
                _command.Execute(null);
            }
        }

        protected override void SetValueImpl(object target, object value)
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
            OnCanExecuteChanged(null, EventArgs.Empty);
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            if (View != null)
            {
                View.Enabled = _command == null || _command.CanExecute(null);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (View != null)
                {
                    View.Click -= OnClick;
                }
                if (_command != null)
                {
                    _command.CanExecuteChanged -= OnCanExecuteChanged;
                    _command = null;
                }
            }
            base.Dispose(isDisposing);
        }
    }
}
