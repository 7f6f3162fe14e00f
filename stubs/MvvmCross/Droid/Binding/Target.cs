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
    public abstract class MvxAndroidTargetBinding : MvxConvertingTargetBinding
    {
        protected MvxAndroidTargetBinding(object target)
            : base(target)
        {
        }
    }

    /// <summary>
    /// Visible/Hidden/Visibility: a bool (or MvxVisibility / ViewStates) shows or hides the view.
    /// </summary>
    public abstract class MvxBaseViewVisibleBinding : MvxAndroidTargetBinding
    {
        protected MvxBaseViewVisibleBinding(object target)
            : base(target)
        {
        }

        protected View View => (View)Target;

        public override Type TargetType => typeof(bool);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            ((View)target).Visibility = value.ConvertToBoolean() ? ViewStates.Visible : ViewStates.Gone;
        }
    }

    public class MvxViewVisibleBinding : MvxBaseViewVisibleBinding
    {
        public MvxViewVisibleBinding(object target)
            : base(target)
        {
        }
    }

    public class MvxViewHiddenBinding : MvxBaseViewVisibleBinding
    {
        public MvxViewHiddenBinding(object target)
            : base(target)
        {
        }

        protected override void SetValueImpl(object target, object value)
        {
            ((View)target).Visibility = value.ConvertToBoolean() ? ViewStates.Gone : ViewStates.Visible;
        }
    }

    public class MvxViewVisibilityBinding : MvxBaseViewVisibleBinding
    {
        public MvxViewVisibilityBinding(object target)
            : base(target)
        {
        }

        public override Type TargetType => typeof(object);

        protected override void SetValueImpl(object target, object value)
        {
            var view = (View)target;
            switch (value)
            {
                case ViewStates state:
                    view.Visibility = state;
                    break;
                case MvxVisibility visibility:
                    view.Visibility = visibility == MvxVisibility.Visible ? ViewStates.Visible
                        : visibility == MvxVisibility.Hidden ? ViewStates.Invisible : ViewStates.Gone;
                    break;
                default:
                    base.SetValueImpl(target, value);
                    break;
            }
        }
    }

    /// <summary>
    /// Text of a TextView; two-way for edit fields, which report typing through AfterTextChanged.
    /// </summary>
    public class MvxTextViewTextTargetBinding : MvxAndroidTargetBinding
    {
        private bool _subscribed;

        public MvxTextViewTextTargetBinding(TextView target)
            : base(target)
        {
        }

        protected TextView TextView => (TextView)Target;

        public override Type TargetType => typeof(string);

        public override MvxBindingMode DefaultMode => TextView is EditText ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object toSet)
        {
            var textView = (TextView)target;
            var text = toSet?.ToString() ?? string.Empty;
            if ((textView.Text ?? string.Empty) != text)
            {
                textView.Text = text;
            }
        }

        public override void SubscribeToEvents()
        {
            if (TextView is EditText)
            {
                TextView.AfterTextChanged += OnAfterTextChanged;
                _subscribed = true;
            }
        }

        private void OnAfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            FireValueChanged(TextView.Text);
        }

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

        public MvxCompoundButtonCheckedTargetBinding(CompoundButton target)
            : base(target)
        {
        }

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

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            FireValueChanged(Button.Checked);
        }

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

    /// <summary>
    /// Click / LongClick to an ICommand; the view is enabled while the command can execute.
    /// </summary>
    public class MvxViewClickBinding : MvxAndroidTargetBinding
    {
        private readonly bool _longClick;
        private ICommand _command;

        public MvxViewClickBinding(View view, bool longClick = false)
            : base(view)
        {
            _longClick = longClick;
            if (_longClick)
            {
                view.LongClick += OnLongClick;
            }
            else
            {
                view.Click += OnClick;
            }
        }

        protected View View => (View)Target;

        public override Type TargetType => typeof(ICommand);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        private void OnClick(object sender, EventArgs e)
        {
            Execute();
        }

        private void OnLongClick(object sender, View.LongClickEventArgs e)
        {
            Execute();
        }

        private void Execute()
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

            RefreshEnabled();
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            RefreshEnabled();
        }

        private void RefreshEnabled()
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
                    if (_longClick)
                    {
                        View.LongClick -= OnLongClick;
                    }
                    else
                    {
                        View.Click -= OnClick;
                    }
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
